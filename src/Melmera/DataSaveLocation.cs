/*
 * Chooses where data is kept. In GameTimer, NONE skips loading and saving, and LOCAL uses
 * PlayerPrefs.
 */
using UnityEngine;

namespace Melmera
{
  public enum DataSaveLocation {

    NONE,
    LOCAL,

  }
}
