using System;
using System.Collections;

using UnityEngine;
using Melmera;

/// <summary>
/// OrientationManager is a singleton utility to detect orientation input
/// in non modified values of Unity Screen.orientation.
/// </summary>
[AddComponentMenu("Melmera/Managers/Orientation Manager (God Class)", 500)]
public sealed class OrientationManager : Singleton<OrientationManager>
{
    #region Custom API [ Fields, Properties and Methods ]

    // Frequency of orientation detection per screen
    private float m_frequency = 0.42f;

    /// <summary>Checks if the OrientationManager is active</summary>
    public static bool enabled
    {
        // Verify if there's and instance in scene
        // and get if the gameobject is active
        get
        {
            // Reports the GameObject's own active flag, not the component's enabled state or its
            // parents'.
            if (!hasInstance) return false;
            return m_instance.gameObject.activeSelf;
        }
        // SetActive(false) runs OnDisable and stops polling; SetActive(true) runs OnEnable, which
        // restarts it with a fresh initial report.
        set
        {
            // Active setter
            if (value)
            {
                // Check if there is already an instance
                if (!hasInstance)
                {
                    // Create a manager gameobject and add the component
                    GameObject go = new GameObject("_OrientationManager");
                    // AddComponent runs Awake immediately, and its InitSinglenton(true) already
                    // claims the slot and calls DontDestroyOnLoad, so this stores the same
                    // component.
                    m_instance = go.AddComponent<OrientationManager>();

                    // Make sure the object doesnt destroy on load
                    // cus its supposed to fire events every screen.
                    DontDestroyOnLoad(m_instance.gameObject);
                }
                else
                    m_instance.gameObject.SetActive(value);

            }
            // Disable setter
            else
            {
                // Check if there is an instance
                // And disable the gameobject
                if (hasInstance)
                    m_instance.gameObject.SetActive(value);
            }
        }
    }

    /// <summary>The frequency of the OrientationManager calls</summary>
    public float frequency
    {
        // Read before every wait, so a change applies after the current wait ends.
        get { return m_frequency; }
        set
        {
            m_frequency = value;
        }
    }

    /// <summary>Flags if detect portrait orientation</summary>
    public bool detectPortrait
    {
        get;
        set;
    }

    /// <summary>Flags id detect landscape orientation</summary>
    public bool detectLandscape
    {
        get;
        set;
    }

    /// <summary>Flags of detect face oritation</summary>
    public bool detectFace
    {
        get;
        set;
    }

    #endregion

    // Internal
    private DeviceOrientation m_lastOrientation;
    
    /// <summary>
    /// Event for when a device orientation has change on the active screen
    /// </summary>
    public Action<DeviceOrientation> onOrientationChange;

    protected override void Awake()
    {
        // Passing true keeps the manager across scene loads, so polling continues after every
        // scene change.
        InitSinglenton(true);

        // Defaults follow the rotations allowed for autorotation, and face detection starts off;
        // Setup or the setters override them after Awake.
        detectLandscape = Screen.autorotateToLandscapeLeft || Screen.autorotateToLandscapeRight;
        detectPortrait = Screen.autorotateToPortrait || Screen.autorotateToPortraitUpsideDown;
    }

    void OnEnable()
    {
        // Started by name because StopCoroutine(string) in OnDisable only stops coroutines started
        // by name.
        StartCoroutine("CheckOrientationRoutine");
    }

    void OnDisable()
    {
        StopCoroutine("CheckOrientationRoutine");
    }

    private IEnumerator CheckOrientationRoutine()
    {
        // To make sure orientation is well set 
        // do the first check on end of frame
        yield return new WaitForEndOfFrame();

        // The first pass reports the current screen orientation once, so listeners get a starting
        // value; screen orientations have no face-up or face-down cases.
        switch (Screen.orientation)
        {
            case ScreenOrientation.LandscapeLeft:
                // Check if landscape is allowed
                if (detectLandscape)
                {
                    onOrientationChange.Fire(DeviceOrientation.LandscapeLeft);
                    m_lastOrientation = DeviceOrientation.LandscapeLeft;
                }
                break;
            case ScreenOrientation.LandscapeRight:
                // Check if landscape is allowed
                if (detectLandscape)
                {
                    onOrientationChange.Fire(DeviceOrientation.LandscapeRight);
                    m_lastOrientation = DeviceOrientation.LandscapeRight;
                }
                break;
            case ScreenOrientation.Portrait:
                // Check if portrait is allowed
                if (detectPortrait)
                {
                    onOrientationChange.Fire(DeviceOrientation.Portrait);
                    m_lastOrientation = DeviceOrientation.Portrait;
                }
                break;
            case ScreenOrientation.PortraitUpsideDown:
                // Check if portrait is allowed
                if (detectPortrait)
                {
                    onOrientationChange.Fire(DeviceOrientation.PortraitUpsideDown);
                    m_lastOrientation = DeviceOrientation.PortraitUpsideDown;
                }
                break;
        }

        yield return new WaitForSeconds(frequency);

        while (true) // Start a loop for callback to fire orientation based on its frecuency
        {
            // Unknown and any disabled category leave m_lastOrientation unchanged and fire
            // nothing, so the next allowed value still counts as a change.
            DeviceOrientation current = Input.deviceOrientation;

            // check if orientation has change
            if (m_lastOrientation != current)
            {
                // depending on the current orientation,
                // allowence of detecting throught the inspactor
                // and last detect orientation compare.
                switch (current)
                {
                    // Because m_lastOrientation only changes on allowed values, tilting through an
                    // ignored orientation and back reports nothing.
                    case DeviceOrientation.FaceDown:
                    case DeviceOrientation.FaceUp:
                        // check if we are detecting face
                        if (!detectFace) break;

                        // update last orientation and fire on orientation change
                        m_lastOrientation = current;
                        onOrientationChange.Fire(current);
                        break;
                    case DeviceOrientation.LandscapeRight:
                    case DeviceOrientation.LandscapeLeft:
                        // check if we are detecting landscape
                        if (!detectLandscape) break;

                        // update last orientation and fire on orientation change
                        m_lastOrientation = current;
                        onOrientationChange.Fire(current);
                        break;
                    case DeviceOrientation.PortraitUpsideDown:
                    case DeviceOrientation.Portrait:
                        // Check if we are detecting portrait 
                        if (!detectPortrait) break;

                        // update last orientation and fire on orientation change
                        m_lastOrientation = current;
                        onOrientationChange.Fire(current);
                        break;
                }
            }
            yield return new WaitForSeconds(frequency);
        }
    }

    // Utility for passing values throug code instead of the inspactor
    public void Setup(bool detectPortrait, bool detectLandscape, bool detectFace)
    {
        // Overwrites the defaults set in Awake, so call this after the component exists, e.g.
        // after enabled = true.
        this.detectPortrait = detectPortrait;
        this.detectLandscape = detectLandscape;
        this.detectFace = detectFace;
    }
}
