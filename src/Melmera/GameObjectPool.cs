using System.Collections.Generic;
using UnityEngine;

namespace Melmera
{
	/// <summary>
	/// Pools any object with a prefab and handle its memory management, 
	/// using instances to improve memory and performance.
	/// </summary>
    public sealed class GameObjectPool : StaticInstance<GameObjectPool>
	{
		/// <summary>
		/// One pool per prefab. It lives on its own GameObject under the shared container, and it
		/// parents its clones to itself.
		/// </summary>
		private sealed class SimpleObjectPool : MonoBehaviour
		{
			public AbsPoolableGO prefab{ get{ return m_prefab; } }
			private List<AbsPoolableGO> m_pool = new List<AbsPoolableGO>();
			private AbsPoolableGO m_prefab;
			/// <summary>
			/// Mirrors m_pool.Count; only CreateInstance grows the two together. m_index is where
			/// the next search begins.
			/// </summary>
			private int m_len;
			private int m_index;
			
			/// <summary>
			/// Initialize this pooler;
			/// </summary>
			/// <param name="prefab">The prefab to be pooled;</param>
			/// <returns>Self;</returns>
			public SimpleObjectPool Init(AbsPoolableGO prefab)
			{
				m_prefab = prefab;
				return this;
			}

			/// <summary>
			/// This will activate the next idle object in the pool, going round it from the current index;
			/// a new clone is created only when every one is busy;
			/// </summary>
			/// <param name="pos">The position of the object to be spawned;</param>
			/// <param name="rotation">The rotation of the object to be spawned;</param>
			/// <returns>The next object from the pool</returns>
			public AbsPoolableGO NextObject(Vector3 pos, Quaternion rotation)
			{
				AbsPoolableGO next = null;
				// Visits at most m_len slots, starting where the last search stopped, so idle
				// clones are handed out in rotation. With 3 clones and m_index 1, the order is 1,
				// 2, 0.
				for(int i = 0; i < m_len && next == null; i++)
				{
					if(!m_pool[m_index].gameObject.activeSelf)
					{
						next = m_pool[m_index];
						next.transform.position = pos;
						next.transform.rotation = rotation;
					}
					// Advances past the slot just taken as well, so the next call starts after it.
					m_index++;
					if(m_index > m_len - 1)m_index = 0;
				}
				// A new clone is made only when every clone is busy. An empty pool skips the loop
				// and always lands here.
				if(next == null)next = CreateInstance(pos, rotation);
				// Runs for reused and new clones alike.
				next.Spawn();
				return next;
			}

			/// <summary>
			/// Destroy all the clones (OnDespawn will be called);
			/// </summary>
			public void DestroyAll()
			{
				int len = m_pool.Count;
				for(int i = 0; i < len; i++)
				{
					// Idle clones are left alone, and no clone is removed from the list.
					if(m_pool[i].activeSelf)
						m_pool[i].Despawn();
				}
			}

			/// <summary>
			/// Create a prefab clone of prefab using the specified position and rotation.
			/// </summary>
			/// <param name="pos">Position</param>
			/// <param name="rotation">Rotation</param>
			AbsPoolableGO CreateInstance(Vector3 pos, Quaternion rotation)
			{
				AbsPoolableGO clone = Instantiate(m_prefab, pos, rotation) as AbsPoolableGO;
				// Parenting under the pool means destroying the container also removes the clones.
				clone.transform.parent = this.transform;
				m_pool.Add(clone);
				m_len++;
				return clone;
			}
		}
		
		/// <summary>
		/// Keyed by the prefab's AbsPoolableGO. GetPool creates the dictionary together with the
		/// container on first use.
		/// </summary>
		private Dictionary<AbsPoolableGO, SimpleObjectPool> m_pools;
		private Transform m_poolsContainer;
		
		/// <summary>
		/// Spawn a GameObject;
		/// </summary>
		/// <param name="prefab">The prefab to spawn</param>
		/// <returns>The spawned prefab</returns>
		public static GameObject Spawn(GameObject prefab)
		{
			return Spawn(prefab, Vector3.zero, Quaternion.identity);
		}
		
		/// <summary>
		/// Spawn a GameObject;
		/// </summary>
		/// <param name="prefab">The prefab to spawn</param>
		/// <param name="position">The spawn position</param>
		/// <param name="rotation">The spawn rotation</param>
		/// <returns>The spawned prefab</returns>
		public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
		{
			AbsPoolableGO pooled = prefab.GetComponent<AbsPoolableGO>();
			// A prefab without an AbsPoolableGO falls back to a plain Instantiate and is never
			// pooled.
			if(pooled)
			{
				SimpleObjectPool pool = instance.GetPool(pooled);
				return pool.NextObject(position, rotation).gameObject;
			}
			
			if(DebugU.enabled)
				Debug.LogWarning(instance.GetType().Name + " is trying to instantiate a non Poolable game object;\nIf it was intended, use UnityEngine Instantiate() instead;");
			
			GameObject go = Object.Instantiate(prefab, position, rotation) as GameObject;
			
			return go;
		}
		
		/// <summary>
		/// Spawn a pooled object;
		/// </summary>
		/// <param name="prefab">The prefab to be spawned</param>
		/// <typeparam name="T">Any type extending AbsPoolableGO</typeparam>
		/// <returns>The spawned prefab</returns>
		public static T Spawn<T>(T prefab) where T : AbsPoolableGO
		{
			return Spawn(prefab, Vector3.zero, Quaternion.identity);
		}
		
		/// <summary>
		/// Spawn a pooled object;
		/// </summary>
		/// <param name="prefab">The prefab to be spawned</param>
		/// <param name="position">The spawn position</param>
		/// <param name="rotation">The spawn rotation</param>
		/// <typeparam name="T">Any type extending AbsPoolableGO</typeparam>
		/// <returns>The spawned prefab</returns>
		public static T Spawn<T>(T prefab, Vector3 position, Quaternion rotation) where T : AbsPoolableGO
		{
			SimpleObjectPool pool = instance.GetPool(prefab);
			return pool.NextObject(position, rotation) as T;
		}
		
		/// <summary>
		/// Stops and despawn all the prefab clones;
		/// </summary>
		/// <param name="prefab">Prefab</param>
		/// <typeparam name="T">Any type extending AbsPoolableGO</typeparam>
		public static void DespawnAll<T>(T prefab) where T : AbsPoolableGO
		{
			// The check avoids creating an empty pool only to despawn nothing.
			if(instance.HasPool(prefab))
			{
				SimpleObjectPool pool = instance.GetPool(prefab);
				pool.DestroyAll();
			}
		}
		
		/// <summary>
		/// Despawn the specified clone.
		/// </summary>
		/// <param name="clone">The spawned object</param>
		/// <typeparam name="T">Any type extending AbsPoolableGO</typeparam>
		public static void Despawn<T>(T clone) where T : AbsPoolableGO
		{
			clone.Despawn();
		}
		
		/// <summary>
		/// Destroy all the game pools and free memory (all instantiated GameObject by this pooler will be destroyed and consequently set to null);
		/// </summary>
		public static void DestroyPools()
		{
			Dictionary<AbsPoolableGO, SimpleObjectPool> pools = instance.m_pools;
			// Nothing was spawned yet, so there is no pool and no container
			if(pools == null) return;
			// This destroys only the SimpleObjectPool components. Their GameObjects and the clones
			// go with the container below, which parents them.
			foreach(SimpleObjectPool pool in pools.Values)
				Object.Destroy(pool);

			pools.Clear();
			// Only the local is cleared; m_pools stays an empty dictionary until GetPool replaces
			// it.
			pools = null;

			if(instance.m_poolsContainer != null)
				Object.Destroy(instance.m_poolsContainer.gameObject);
			// Destroy is deferred until the end of the frame, so the field is nulled now. That
			// makes the next GetPool build a fresh container and dictionary.
			instance.m_poolsContainer = null;
		}
		
		/// <summary>
		/// Get or create a pool
		/// </summary>
		/// <param name="reference">Prefab reference;</param>
		/// <returns>Pool</returns>
		SimpleObjectPool GetPool(AbsPoolableGO reference)
		{
			// Container and dictionary are created together, so a missing container means the
			// dictionary is rebuilt too.
			if(m_poolsContainer == null)
			{
				m_poolsContainer = new GameObject("_GameObjectPools").transform;
				m_pools = new Dictionary<AbsPoolableGO, SimpleObjectPool>();
			}
			
			SimpleObjectPool pool;
			
			if(HasPool(reference))
			{
				pool = m_pools[reference];
			}
			else
			{
				GameObject go = new GameObject(reference.name);
				pool = go.AddComponent<SimpleObjectPool>().Init(reference);
				pool.transform.parent = m_poolsContainer;
				m_pools.Add(reference, pool);
			}
			
			return pool;
		}
		
		/// <summary>
		/// Has such reference on the pools
		/// </summary>
		/// <param name="reference">Reference;</param>
		/// <returns>True if it exist</returns>
		bool HasPool(AbsPoolableGO reference)
		{
			// m_pools is null until the first spawn.
			return m_pools != null && m_pools.ContainsKey(reference);
		}
	}
}
