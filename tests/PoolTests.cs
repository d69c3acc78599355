/*
 * Tests GameObjectPool's static Spawn and Despawn calls with Coin, a poolable component that
 * counts its callbacks. Clones are placed under a holder named after the prefab, inside a
 * "_GameObjectPools" object. A despawned clone is deactivated and handed back, repositioned, by
 * the next Spawn. An object with no poolable component is instantiated plainly, with a logged
 * warning.
 */
using System.Collections.Generic;
using System.Reflection;
using Melmera;
using UnityEngine;
using Xunit;

public class PoolTests : HostTest
{
    /// <summary>
    /// The counters let the tests check that each Spawn and Despawn ran its callback exactly once.
    /// </summary>
    public class Coin : AbsPoolableGO
    {
        public int spawns;
        public int despawns;

        public override void OnSpawn() { spawns++; }

        public override void OnDespawn() { despawns++; }
    }

    [Fact]
    public void SpawnMakesClonesUnderThePoolAndReusesADespawnedOne()
    {
        Coin prefab = new GameObject("Coin").AddComponent<Coin>();
        Coin first = GameObjectPool.Spawn(prefab, new Vector3(1, 0, 0), Quaternion.identity);
        Coin second = GameObjectPool.Spawn(prefab, new Vector3(2, 0, 0), Quaternion.Euler(0, 90, 0));
        Coin third = GameObjectPool.Spawn(prefab.gameObject, new Vector3(3, 0, 0), Quaternion.identity).GetComponent<Coin>();
        Coin fourth = GameObjectPool.Spawn(prefab);

        // Five distinct objects: the prefab itself is not handed out, and with nothing despawned
        // each Spawn makes a new clone.
        Assert.Equal(5, new HashSet<Coin> { prefab, first, second, third, fourth }.Count);
        Assert.Equal(new Vector3(2, 0, 0), second.transform.position);
        Assert.Equal(90f, second.transform.eulerAngles.y, 3);
        Assert.All(new[] { first, second, third }, c => Assert.Equal(1, c.spawns));
        Assert.Equal("Coin", second.transform.parent.name);
        Assert.Equal("_GameObjectPools", second.transform.parent.parent.name);

        // Despawn runs OnDespawn and deactivates the clone.
        GameObjectPool.Despawn(first);
        Assert.Equal(1, first.despawns);
        Assert.False(first.activeSelf);

        // The despawned clone is reused: OnSpawn runs again and it takes the new position, and no
        // extra Coin is created.
        Coin again = GameObjectPool.Spawn(prefab, new Vector3(4, 0, 0), Quaternion.identity);
        Assert.Same(first, again);
        Assert.Equal(new HashSet<Coin> { prefab, first, second, third, fourth }, new HashSet<Coin>(GameObject.FindObjectsOfType<Coin>()));
        Assert.True(again.activeSelf);
        Assert.Equal(2, again.spawns);
        Assert.Equal(new Vector3(4, 0, 0), again.transform.position);
    }

    [Fact]
    public void DespawnAllThenDestroyPoolsLeavesNoCloneAndASpawnBuildsAFreshPool()
    {
        // Clears the private static instance through reflection, so no holder from an earlier test
        // is reused.
        typeof(StaticInstance<GameObjectPool>).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        GameObjectPool.DestroyPools();
        Coin prefab = new GameObject("Coin").AddComponent<Coin>();
        Coin[] clones = { GameObjectPool.Spawn(prefab), GameObjectPool.Spawn(prefab) };

        // DespawnAll deactivates every clone of this prefab. FindObjectsOfType returns only active
        // objects, which leaves the prefab.
        GameObjectPool.DespawnAll(prefab);
        Assert.All(clones, c => Assert.False(c.activeSelf));
        Assert.Equal(new[] { prefab }, GameObject.FindObjectsOfType<Coin>());

        // The destruction takes effect at the end of a frame, hence the frame before the == null
        // checks.
        GameObjectPool.DestroyPools();
        Host.Frame(FRAME);
        Assert.All(clones, c => Assert.True(c == null));

        // A Spawn after DestroyPools builds a new holder hierarchy.
        Coin fresh = GameObjectPool.Spawn(prefab);
        Assert.True(fresh != null && fresh.activeSelf);
        Assert.Equal("_GameObjectPools", fresh.transform.parent.parent.name);
    }

    [Fact]
    public void SpawningAGameObjectThatIsNotPoolableInstantiatesItWithAWarning()
    {
        // Logging is set to ALL so that the warning reaches the captured console.
        DebugU.logLevel = DebugU.LogLevel.ALL;
        GameObject rock = new GameObject("Rock");
        rock.AddComponent<Light>().intensity = 3f;

        // Rock has no poolable component, so it is copied with its components at the given
        // position, with no parent, and a warning is logged.
        GameObject clone = GameObjectPool.Spawn(rock, new Vector3(0, 1, 0), Quaternion.identity);
        Assert.NotSame(rock, clone);
        Assert.Null(clone.transform.parent);
        Assert.Equal(3f, clone.GetComponent<Light>().intensity);
        Assert.Equal(new Vector3(0, 1, 0), clone.transform.position);
        Assert.Contains("non Poolable", console);
    }
}
