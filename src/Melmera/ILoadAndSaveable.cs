using UnityEngine;

namespace Melmera
{
  /// <summary>
  /// Marks objects that load and save their own data.
  /// </summary>
  public interface ILoadAndSaveable
  {
  }
}
