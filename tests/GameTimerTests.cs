/*
 * Checks the timers kept by GameTimerMan: refilling from a saved stamp, changing and saving
 * values, reporting each change, refusing duplicate ids, disabling and re-enabling, and keeping a
 * single manager alive across scene unloads. Saved state lives in PlayerPrefs under the id plus
 * _value and _lostValueStamp, which SeedLostStamp writes before a manager and timer are created so
 * that the timer reads them on its first frame.
 */
using System;
using System.Collections.Generic;
using Melmera;
using Melmera.Game;
using UnityEngine;
using Xunit;

public class GameTimerTests : HostTest
{
    /// <summary>
    /// Reads GameTimerMan.instance from its own Awake, to show the manager can be reached before
    /// its own Awake has run.
    /// </summary>
    public class ManagerFinder : MonoBehaviour
    {
        public static GameTimerMan found;

        void Awake() { found = GameTimerMan.instance; }
    }

    static void SeedLostStamp(string id, int value, double secondsAgo)
    {
        PlayerPrefs.SetInt(id + "_value", value);
        // The stamp is written with DateTime.ToString, the same text a timer is expected to parse
        // back.
        PlayerPrefs.SetString(id + "_lostValueStamp", (DateTime.UtcNow - TimeSpan.FromSeconds(secondsAgo)).ToString());
    }

    [Fact]
    public void ATimerRefillsOneForEachWholeIntervalSinceTheSavedStamp()
    {
        // 650 s at 300 s per refill is two whole intervals, so 1 becomes 3, with roughly 250 s of
        // the third left.
        SeedLostStamp("lives", 1, 650);
        GameTimerMan manager = new GameObject("timers").AddComponent<GameTimerMan>();
        manager.CreateTimer("lives", TimeSpan.FromSeconds(300), 5, false);
        Host.Frame(FRAME);

        GameTimer lives = manager.GetTimer("lives");
        Assert.Equal(3, lives.value);
        Assert.InRange(lives.remainingSpan.TotalSeconds, 248, 249);

        GameObject.Destroy(manager.gameObject);
        Host.Frame(FRAME);
        // 1300 s is four intervals, enough to pass the maximum of 5, so the value stops at 5 and
        // nothing remains to wait for.
        SeedLostStamp("lives", 1, 1300);
        manager = new GameObject("timers").AddComponent<GameTimerMan>();
        manager.CreateTimer("lives", TimeSpan.FromSeconds(300), 5, false);
        Host.Frame(FRAME);

        Assert.Equal(5, manager.GetTimer("lives").value);
        Assert.Equal(TimeSpan.Zero, manager.GetTimer("lives").remainingSpan);

        GameObject.Destroy(manager.gameObject);
        Host.Frame(FRAME);
        PlayerPrefs.SetInt("lives_value", 1);
        // A stamp that does not parse is expected to leave the timer full rather than fail.
        PlayerPrefs.SetString("lives_lostValueStamp", "not a date");
        manager = new GameObject("timers").AddComponent<GameTimerMan>();
        manager.CreateTimer("lives", TimeSpan.FromSeconds(1), 5, false);
        Host.Frame(FRAME);
        Assert.Equal(5, manager.GetTimer("lives").value);
    }

    [Fact]
    public void AddSetAndFillChangeTheValueSaveItAndReportTheChange()
    {
        GameTimerMan manager = new GameObject("timers").AddComponent<GameTimerMan>();
        manager.CreateTimer("energy", TimeSpan.FromSeconds(300), 5, false);
        manager.CreateTimer("capped", TimeSpan.FromSeconds(300), 5, true);
        GameTimer energy = manager.GetTimer("energy");
        GameTimer capped = manager.GetTimer("capped");
        List<int> changes = new List<int>();
        energy.onValueChange += changes.Add;
        Host.Frame(FRAME);
        Assert.Equal(5, energy.value);

        energy.Add(-2);
        Assert.Equal(3, energy.value);
        Assert.Equal(3, PlayerPrefs.GetInt("energy_value", -1));
        Frames(60);
        Assert.InRange(energy.remainingSpan.TotalSeconds, 298, 299);

        energy.Add(5);
        // The capped timer drops to 3, then stops at its maximum of 5 instead of 8.
        capped.Add(-2);
        capped.Add(5);
        Assert.Equal(8, energy.value);
        Assert.Equal(5, capped.value);

        energy.Set(2);
        energy.Fill();
        Assert.Equal(5, energy.value);
        energy.Fill();
        // Each entry is the change, not the new value: -2, +5, then Set(2) from 8 gives -6, Fill
        // from 2 gives +3, and the second Fill at full reports nothing.
        Assert.Equal(new List<int> { -2, 5, -6, 3 }, changes);
        Assert.Equal(5, PlayerPrefs.GetInt("energy_value", -1));
    }

    [Fact]
    public void ALossFromAboveFullStartsTheRefillClock()
    {
        // A saved value of 7 is above the maximum of 5, so the old stamp adds nothing.
        SeedLostStamp("gems", 7, 1000);
        GameTimerMan manager = new GameObject("timers").AddComponent<GameTimerMan>();
        manager.CreateTimer("gems", TimeSpan.FromSeconds(300), 5, false);
        GameTimer gems = manager.GetTimer("gems");
        Host.Frame(FRAME);
        Assert.Equal(7, gems.value);

        gems.Add(-4);
        Frames(60);
        Assert.Equal(3, gems.value);
        // The refill clock starts at the loss, not at the seeded stamp 1000 s ago.
        Assert.InRange(gems.remainingSpan.TotalSeconds, 298, 299);
    }

    [Fact]
    public void TheManagerRefusesDuplicatesAndDisablesOrReenablesTimers()
    {
        DebugU.logLevel = DebugU.LogLevel.ALL;
        GameTimerMan manager = new GameObject("timers").AddComponent<GameTimerMan>();
        manager.CreateTimer("keys", TimeSpan.FromSeconds(60), 3, false);
        GameTimer keys = manager.GetTimer("keys");
        // The second call with the same id is only logged; the first timer and its maximum of 3
        // stay.
        manager.CreateTimer("keys", TimeSpan.FromSeconds(10), 9, true);
        Assert.Contains("GameTimer with id(keys) already exists", console);
        Assert.Same(keys, manager.GetTimer("keys"));
        Assert.Equal(3, keys.maxValue);
        Assert.Null(manager.GetTimer("none"));

        manager.DisableTimer("keys");
        keys.Add(-1);
        Frames(60);
        Assert.False(keys.enabled);
        // A disabled timer reports no time remaining.
        Assert.Equal(TimeSpan.Zero, keys.remainingSpan);
        Assert.Same(keys, manager.GetTimer("keys"));
        // Fetching the timer through GetTimer is expected to turn it back on, and its clock is
        // found running from the loss.
        Assert.True(keys.enabled);
        Assert.InRange(keys.remainingSpan.TotalSeconds, 58, 59);

        GameObject second = new GameObject("more timers");
        second.AddComponent<GameTimerMan>();
        Host.Frame(FRAME);
        // A second manager destroys its own object and leaves the first as instance.
        Assert.True(second == null);
        Assert.Same(manager, GameTimerMan.instance);
    }

    [Fact]
    public void AManagerFoundBeforeItWakesStillOutlivesItsScene()
    {
        Host.AddScene("Game", () => { });
        Host.OpenScene("Game");
        GameObject managers = new GameObject("managers");
        managers.SetActive(false);
        managers.AddComponent<ManagerFinder>();
        GameTimerMan manager = managers.AddComponent<GameTimerMan>();
        managers.SetActive(true);
        Assert.Same(manager, ManagerFinder.found);

        // UnloadScene destroys the scene's objects except those given to DontDestroyOnLoad, so the
        // manager surviving shows it was kept from the scene even though it was found before it
        // woke.
        UnityEngine.SceneManagement.SceneManager.UnloadScene("Game");
        Host.Frame(FRAME);
        Assert.True(manager != null);
    }
}
