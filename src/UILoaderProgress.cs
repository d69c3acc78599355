using System;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This component is design to print the progress of the scene loader print on a 
/// ui element as soon as the scene loader loaded.
/// </summary>
public class UILoaderProgress : MonoBehaviour
{
    /// <summary>
    /// Start is empty, so attaching this component has no effect.
    /// </summary>
    [Obsolete("UILoaderProgress is obsolete, please remove.")]
    void Start()
    {
    }
}
