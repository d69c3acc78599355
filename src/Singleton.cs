using UnityEngine;

/// <summary>
/// Basic Singleton implementation that uses "Inheritors as Singletons" behavior.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>Reference to T instance</summary>
    protected static T m_instance;

    /// <summary>Check if there's already an instance [nonComponent]</summary>
    public static bool hasInstance
    {
        // Unity's overloaded comparison makes a destroyed instance count as absent here.
        get { return m_instance != null; }
    }

    /// <summary>Checks if there's already an instance of T in scene</summary>
    public static T instance
    {
        // The scene is searched only while the reference is empty, so this can still return null,
        // with a warning only when logging is on.
        get
        {
            // If we havent found our instance yet, try to find it.
            if (m_instance == null)
            {
                // Find and asign the instance
                m_instance = (T)FindObjectOfType(typeof(T));

                // Check if the instance is not found
                if (!hasInstance && Melmera.DebugU.logLevel > Melmera.DebugU.LogLevel.NONE)
                {
                    // log a warning
                    Debug.LogWarning("Singlenton<" + typeof(T) + "> An instance of " + typeof(T) + " is needed in the scene, but there is none.");
                }
            }
            // return the found instance
            return m_instance;
        }
    }

    protected virtual void Awake()
    {
        // Subclasses that override Awake must call InitSinglenton themselves, as
        // OrientationManager and SceneLoader do.
        InitSinglenton();
    }

    /// <summary>Actual intitialization script</summary>
    /// <param name="dontDestroy">Calls the DontdestroyOnload method on <typeparamref name="T"/> instance </param>
    protected void InitSinglenton(bool dontDestroy = false)
    {
        // Check if there's already
        // an instance of this object
        if (!hasInstance)
        {
            // The first instance to get here keeps the slot; any later one destroys its whole
            // GameObject below.
            m_instance = (T)(GetComponent(typeof(T)));
            if (dontDestroy) DontDestroyOnLoad(gameObject);
        }
        else
        {
            // if that's this one, return; it may have been found before its Awake
            if (m_instance == this)
            {
                if (dontDestroy) DontDestroyOnLoad(gameObject);
                return;
            }

            // check for logs
            if (Melmera.DebugU.logLevel > Melmera.DebugU.LogLevel.NONE) Debug.Log("Singlenton<" + typeof(T) + "> An instance of " + typeof(T) + " already exist.");

            // Destroy this self
            Destroy(gameObject);
        }
    }

    /// <summary>Reset static reference to the component</summary>
    protected virtual void OnDestroy()
    {
        // Only the registered instance clears the slot, so destroying a duplicate leaves the
        // original in place.
        if (m_instance == this)
            m_instance = null;
    }
}
