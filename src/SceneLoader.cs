using System;
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;
using Melmera;

/// <summary>
/// Utility Component used to directly load and unload scenes in the application, 
/// it supports transitions and others.
/// </summary>
[AddComponentMenu("Melmera/Managers/Scene Loader (Singleton)")]
public class SceneLoader : Singleton<SceneLoader>
{
    #region Class Membres and Properties
    // Internal Final
    private const string LOADERLEVEL = "SceneLoader";

    // Statics
    private static string m_lastSceneName;
    /// <summary>
    /// Statics carry the request from the static LoadScene calls to the SceneLoader that wakes
    /// inside the loader scene, which does not exist yet when the request is made.
    /// </summary>
    private static string m_targetSceneName;
    private static int m_targetSceneIndex;
    private static Type m_transitionType;
    /// <summary>
    /// Set by the static call and cleared only when the transition out ends; while it is true,
    /// further load requests are dropped, not queued.
    /// </summary>
    private static bool m_loading;

    // Properties

    /// <summary>Scene name of the loader progress bar to be loaded</summary>
    public static string loaderSceneName
    {
        get { return LOADERLEVEL; }
    }
    /// <summary>Flags if the scene loader is in use by an operation </summary>
    public static bool loading
    {
        get { return m_loading; }
    }

    // Internals
    [SerializeField]
    private bool m_smoothProgress = true;

    [SerializeField]
    private float m_smoothFactor = 4.2f;

    private float m_smoothedProgress;

    private AsyncOperation[] m_operations;
    private int m_operationsCount;
    private Scene m_scene;

    private SceneLoaderTransition m_transition;
    private bool m_startTransitionEnded;

    /// <summary>Property to check or set atifical progress smoothing</summary>
    public bool smoothProgress
    {
        get
        {
            return m_smoothProgress;
        }
        set
        {
            m_smoothProgress = value;
        }
    }

    /// <summary>The factor of smoothing the artifical progress is processed</summary>
    public float smoothFactor
    {
        get
        {
            return m_smoothFactor;
        }
        set
        {
            m_smoothFactor = value;
        }
    }

    /// <summary>Raw progress of the loading operations [ToString("P") to print on screen]</summary>
    public float rawProgress
    {
        get
        {
            float val = 0f;
            for (int i = 0; i < m_operationsCount; i++)
            {
                if (m_operations[i] != null)
                    val += m_operations[i].progress;
            }
            // Average of both slots, an unstarted one counting 0. For example, the unload done
            // (1.0) and the scene load at 0.45 give 0.725.
            return val / m_operationsCount;
        }
    }

    /// <summary>Raw or smoothed progress of the loading operations [ToString("P") to print on screen]</summary>
    public float progress
    {
        get
        {
            if (!m_smoothProgress) return rawProgress;
            else return m_smoothedProgress;
        }
    }

    /// <summary>Flags if the scene loader has a transition reference</summary>
    private bool hasTransition
    {
        get { return m_transition != null; }
    }
    #endregion

    /// <summary>
    /// Event dispatcher that is invoqued on every update of the loader progress
    /// </summary>
    public event Action<float> onUpdateLoader;

    /// <summary>
    /// Event dispatcher that is invoqued when a scene has finished loading and transitioning
    /// meaning that the scene is fully loaded
    /// </summary>
    public event Action onFinishTransitionEnd;

    /// <summary>
    /// Event dispatcher, thats called when the last sccene is unloading.
    /// </summary>
    public event Action<Scene> onWillUnloadLastScene;

    protected override void Awake()
    {
        InitSinglenton();

        // Slot 0 holds the unused-asset unload and slot 1 the scene load, each weighing half of
        // the progress.
        m_operationsCount = 2;
        m_operations = new AsyncOperation[m_operationsCount];

        if (m_transitionType != null)
        {
            // Matched by exact runtime type, so a subclass of the requested type is not picked;
            // the first active match wins.
            var transitions = FindObjectsOfType<SceneLoaderTransition>();
            var len = transitions.Length;
            for (int i = 0; i < len; i++)
            {
                if (m_transitionType == transitions[i].GetType())
                {
                    m_transition = transitions[i];
                    break;
                }
            }
        }

        // Found by name so the loader can make its own scene active and unload it when done.
        m_scene = SceneManager.GetSceneByName(LOADERLEVEL);
    }

    private IEnumerator Start()
    {
        // Start runs as a coroutine, and the wait below means the previous scene's unload is
        // requested before UnloadUnusedAssets runs.
        OnStart();

        // Wait for transition first frame to end
        while (!m_startTransitionEnded) yield return null;

        // Unload resorces
        m_operations[0] = Resources.UnloadUnusedAssets();

        // Wait for unload unused to be done
        while (!m_operations[0].isDone) yield return new WaitForFixedUpdate();

        // Wait one frame
        yield return new WaitForEndOfFrame();

        // Load target scene
        if (string.IsNullOrEmpty(m_targetSceneName))
        {
            // An empty name means the request was made by build index. Loading is additive so the
            // loader scene and its transition stay up meanwhile.
            m_operations[1] = SceneManager.LoadSceneAsync(m_targetSceneIndex, LoadSceneMode.Additive);
        }
        else
        {
            m_operations[1] = SceneManager.LoadSceneAsync(m_targetSceneName, LoadSceneMode.Additive);
        }

        // Wait for the scene to be loaded
        while (!m_operations[1].isDone) yield return new WaitForFixedUpdate();

        // Wait for max progress to begin transition out
        if (m_smoothProgress)
        {
            // With smoothing, the exit waits until UpdateLoader has driven the shown value to 1,
            // so the bar visibly completes.
            while (progress < 1f)
            {
                yield return null;
            }
        }
        else
        {
            yield return new WaitForEndOfFrame();
        }

        // Do the after load operations
        OnLoadFinish();
    }

    private void OnStart()
    {
        // Do transition in if there's a transition
        if (hasTransition)
        {
            // The callback performs the scene swap, so the old scene stays visible until the
            // transition in finishes.
            m_transition.PlayForward(OnStartTransitionFinish);
        }
        else
        {
            OnStartTransitionFinish();
        }

        // Start progression of loader
        StartCoroutine("UpdateLoader");
    }

    private void OnLoadFinish()
    {
        // Change to loaded scene
        SceneManager.SetActiveScene(string.IsNullOrEmpty(m_targetSceneName) ?
            SceneManager.GetSceneByBuildIndex(m_targetSceneIndex) : SceneManager.GetSceneByName(m_targetSceneName));

        // Stop progress update 
        StopCoroutine("UpdateLoader");

        // Do transition out if any
        if (hasTransition)
        {
            // ResetTargets runs right after this call returns, while the transition out may still
            // be playing; m_loading stays true until OnTransisionFinish.
            m_transition.PlayBackward(OnTransisionFinish);
        }
        else
        {
            OnTransisionFinish();
        }

        // Reset loading targets
        ResetTargets();
    }

    /// <summary>
    /// Invoqued by OnStart() method when the transition IN finished
    /// </summary>
    private void OnStartTransitionFinish()
    {
        // Cache the unloading scene
        Scene scene = SceneManager.GetSceneByName(m_lastSceneName);

        // Set this scene as the active one
        SceneManager.SetActiveScene(m_scene);
        // The loader scene is made active first, so the scene being unloaded is not the active
        // one; listeners get it just before the unload.
        onWillUnloadLastScene.Fire(scene);
        SceneManager.UnloadScene(scene.name);
        // Releases the wait at the start of Start.
        m_startTransitionEnded = true;
    }

    /// <summary>
    /// Invoqued when the transition OUT finished, meaning that the scene is completly loaded on screen
    /// </summary>
    private void OnTransisionFinish()
    {
        // Fire Scen finished action
        onFinishTransitionEnd.Fire();

        // Unload this scene
        SceneManager.UnloadScene(m_scene.name);

        // Mark loader as unused
        m_loading = false;

        // Collect all the lost memmory
        GC.Collect();
    }

    /// <summary>
    /// Updates the scene loader progress, if there's any
    /// </summary>
    private IEnumerator UpdateLoader()
    {
        // Runs each frame until OnLoadFinish stops it, firing onUpdateLoader even when the value
        // has not moved.
        while (true)
        {
            // Check for smoothed progress
            if (m_smoothProgress && m_smoothedProgress < rawProgress && m_smoothedProgress < 1f)
            {
                // Moves a fraction of the remaining gap using unscaled time, so it advances even
                // at timeScale 0. For example, gap 0.5, dt 0.016 and factor 4.2 add about 0.034.
                m_smoothedProgress += (rawProgress - m_smoothedProgress) * Time.unscaledDeltaTime * m_smoothFactor;
                // A long frame (dt × factor above 1) would overshoot, so this caps the value at
                // the raw progress.
                if (m_smoothedProgress > rawProgress) m_smoothedProgress = rawProgress;
                // Snapping above 0.99 ends the approach instead of letting it creep toward 1.
                if (m_smoothedProgress > 0.99f) m_smoothedProgress = 1f;
            }

            // Fire update loader progress
            onUpdateLoader.Fire(progress);
            yield return null;
        }
    }

    /// <summary>Reset static scene targets</summary>
    private void ResetTargets()
    {
        // Cleared after each load so a stale target is not reused; -1 and empty both mean no
        // target.
        m_targetSceneIndex = -1;
        m_targetSceneName = "";
    }

    #region Static Methods
    /// <summary>
    /// Method used to load scenes through the scene loader but without transitions by default
    /// </summary>
    /// <param name="sceneName">scene name of the scene to be loaded</param>
    public static void LoadScene(string sceneName)
    {
        // Call extended method with null transition
        LoadScene(sceneName, null);
    }

    /// <summary>
    /// Method used to load scenes through the scene loader but without transitions by default
    /// </summary>
    /// <param name="sceneIndex">build index of the scene to be loaded</param>
    public static void LoadScene(int sceneIndex)
    {
        // Call extended method with null transition
        LoadScene(sceneIndex, null);
    }

    /// <summary>
    /// Method used to load scenes through the scene loader at runtime passing 
    /// name onf the scene and a type of transition as parameters
    /// </summary>
    /// <param name="sceneName">The name of the scene to load</param>
    /// <param name="transitionType">The type of transition to use, (NOTE: call type always by typeof(MyTransitionType))</param>
    public static void LoadScene(string sceneName, Type transitionType)
    {
        // Check for inconsistencies in the scene
        if (sceneName == LOADERLEVEL)
        {
            // Loading the loader scene through itself is refused, since the cycle always loads
            // LOADERLEVEL first.
            if (DebugU.logLevel > DebugU.LogLevel.NONE)
                Debug.LogError("Invalid operation, you can't call the Loader to load the Loader scene;");
            return;
        }

        // Check for remaining null or empty inputs
        if (!string.IsNullOrEmpty(sceneName))
        {
            // An index of -1 marks a load by name.
            LoadScene(-1, sceneName, transitionType);
        }
        else
        {
            Debug.LogError("Scene name to be loaded is null;");
        }
    }

    /// <summary>
    /// Method used to load scenes in runtime by passing the builder index of the
    /// scene and the transition type for this target scene.
    /// </summary>
    /// <param name="sceneIndex"></param>
    /// <param name="transitionType"></param>
    public static void LoadScene(int sceneIndex, Type transitionType)
    {
        // Only the index is range-checked against Build Settings; names are not validated here.
        if (sceneIndex >= 0 && sceneIndex < SceneManager.sceneCountInBuildSettings)
        {
            LoadScene(sceneIndex, null, transitionType);
        }
        else
        {
            if (DebugU.logLevel > DebugU.LogLevel.NONE)
                Debug.LogError("Scene index to be loaded is out of range;");
        }
    }

    /// <summary>
    /// Method that actually loads the scene through the Unity Scene Manager, checks for 
    /// loading operators and asynchroniously loads the scene,
    /// </summary>
    /// <param name="sceneIndex">The building index of the scene to load</param>
    /// <param name="levelName">The scene name of the scene to load</param>
    /// <param name="transitionType">Reference of the type of transition we're going to use</param>
    private static void LoadScene(int sceneIndex, string levelName, Type transitionType)
    {
        // Check if there is an already a load operation
        if (m_loading)
        {
            if (DebugU.logLevel > DebugU.LogLevel.NONE)
            {
                Debug.LogWarning("There is another Loader operation running and another can't be started;");
            }
            return;
        }

        // Cache scene target
        if (!string.IsNullOrEmpty(levelName))
        {
            // Only one of name and index is written, and Start prefers a non-empty name.
            m_targetSceneName = levelName;
        }
        else
        {
            m_targetSceneIndex = sceneIndex;
        }

        // Cache the last scene name
        m_lastSceneName = SceneManager.GetActiveScene().name;

        // Cache the transition type
        m_transitionType = transitionType;

        // Prepare the loader for asyncronus loading
        m_loading = true;

        // Load the Unity Asyncronusly
        SceneManager.LoadSceneAsync(LOADERLEVEL, LoadSceneMode.Additive);

    }

    /// <summary>
    /// Overload ForceSetTarget that set sceneName to null on execution
    /// </summary>
    /// <param name="sceneIndex">The scene buil index of the target</param>
    public static void ForceSetTarget(int sceneIndex)
    {
        // The ForceSetTarget overloads change the stored targets of the current request. A new
        // target counts only if set before the loader's Start issues the scene load, and a
        // transition only before its Awake. Overloads without a transition clear the one set
        // earlier.
        ForceSetTarget(sceneIndex, null, null);
    }

    /// <summary>
    /// Overload ForceSetTarget that set sceneIndex to -1 on execution
    /// </summary>
    /// <param name="sceneName">The scene name of the target</param>
    public static void ForceSetTarget(string sceneName)
    {
        // Setting a name here overrides any index, because Start checks the name first.
        ForceSetTarget(-1, sceneName, null);
    }

    /// <summary>
    /// Overload ForceSetTarget that sets the transition type aswell as the scene index
    /// </summary>
    /// <param name="sceneIndex">The scene buil idnex of the target</param>
    /// <param name="transitionType">The transition type that will be use in on loading</param>
    public static void ForceSetTarget(int sceneIndex, Type transitionType)
    {
        // An index set here is ignored while an earlier non-empty name is still stored.
        ForceSetTarget(sceneIndex, null, transitionType);
    }

    /// <summary>
    /// Overload ForceSetTarget that sets the transition type aswell as the scene name
    /// </summary>
    /// <param name="sceneName">The scene name of the target</param>
    /// <param name="transitionType">The transition type that will be use in on loading</param>
    public static void ForceSetTarget(string sceneName, Type transitionType)
    {
        ForceSetTarget(-1, sceneName, transitionType);
    }

    /// <summary>
    /// Method design in order to override the last stored scene targets, this 
    /// is use for special cases when the manual load of the scene is needed to 
    /// be overiden with any of the scene loader loading methods
    /// </summary>
    /// <param name="sceneIndex">The scene buil index of the scene to load</param>
    /// <param name="sceneName">The scene name of the scene to load</param>
    /// <param name="transitionType">The type of transition to use if any</param>
    private static void ForceSetTarget(int sceneIndex, string sceneName, Type transitionType)
    {
        // Check if sceneName is a valid entry
        if (string.IsNullOrEmpty(sceneName))
        {
            // Set target by index
            m_targetSceneIndex = sceneIndex;
        }
        else
        {
            // set target by name
            m_targetSceneName = sceneName;
        }

        // Set transition if any
        m_transitionType = transitionType;
    }
    #endregion
}
