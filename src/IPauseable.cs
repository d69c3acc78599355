/*
 * Contract for objects that can be paused or resumed through one flag.
 */
using UnityEngine;

public interface IPauseable 
{
  void SetPaused (bool value);
}
