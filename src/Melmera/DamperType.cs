/*
 * Names the damping curve shapes that callers can choose between.
 */
using UnityEngine;

namespace Melmera
{
  public enum DamperType
  {
    Linear,
    EasyIn,
    EasyOut,
    EasyInOut,
    SmootherInOut,
    HalfOut
  }
}
