using UnityEngine;

namespace Melmera
{
	/// <summary>
	/// Base of the components that GameObjectPool hands out; a spawned object is active, a
	/// despawned one waits inactive in its pool.
	/// </summary>
	public abstract class AbsPoolableGO : MonoBehaviour, IPoolable
	{
		/// <summary>
		/// Whether its GameObject is active;
		/// </summary>
		public bool activeSelf
		{
			get{ return gameObject.activeSelf; }
		}

		public void Spawn()
		{
			gameObject.SetActive(true);
			OnSpawn();
		}

		public void Despawn()
		{
			OnDespawn();
			gameObject.SetActive(false);
		}

		public abstract void OnSpawn();

		public abstract void OnDespawn();
	}
}
