/*
 * Chooses whether a target is handled by disabling it or destroying it.
 */
using UnityEngine;

public enum TargetEnabledHandle
{
  Disable,
  Destroy
}
