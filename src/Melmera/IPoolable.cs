/*
 * Hooks that a pool calls when an instance is spawned or despawned.
 */
using UnityEngine;

namespace Melmera
{
  public interface IPoolable 
  {
    void OnSpawn ();
    void OnDespawn ();
  }
}
