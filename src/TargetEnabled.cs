/*
 * At Awake, disables or destroys its GameObject unless the running platform's flag is ticked.
 * Windows and macOS players share the Standalone flag, and platforms with no case below are left
 * untouched. When the Debug flag is set, the same action also runs whenever DebugU.enabled is
 * false.
 */
using UnityEngine;
using Melmera;

[AddComponentMenu("Melmera/Tools/Target Enabled")]
public class TargetEnabled : MonoBehaviour {
    [SerializeField]
    private TargetEnabledHandle m_handle = TargetEnabledHandle.Disable;
    [SerializeField]
    private bool m_iOS = false;
    [SerializeField]
    private bool m_Android = false;
    [SerializeField]
    private bool m_Standalone = false;
    [SerializeField]
    private bool m_Web = false;

    [SerializeField]
    private bool m_Debug = false;

    public TargetEnabledHandle action {
        get { return m_handle; }
        set { m_handle = value; }
    }
        
    public bool iOS {
        get { return m_iOS; }
        set { m_iOS = value; }
    }
        
    public bool Android {
        get { return m_Android; }
        set { m_Android = value; }
    }
        
    public bool Standalone {
        get { return m_Standalone; }
        set { m_Standalone = value; }
    }
        
    public bool Web {
        get { return m_Web; }
        set { m_Web = value; }
    }

    public bool Debug {
        get { return m_Debug; }
        set { m_Debug = value; }
    }

    private void Awake() {
        System.Action actionToDo = null;

        // The action is chosen once here, so each check below only has to invoke it.
        switch (m_handle)
        {   case TargetEnabledHandle.Disable:
                actionToDo = (delegate()
                {
                    this.gameObject.SetActive(false);
                });
                break;

            case TargetEnabledHandle.Destroy:
                actionToDo = (delegate()
                {
                    Destroy(this.gameObject);
                });
                break;
        }

        // Only the listed player platforms are checked; any other platform, including the editor,
        // falls through without running the action.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                if (!m_Android)
                    actionToDo();
                break;

            case RuntimePlatform.IPhonePlayer:
                if (!m_iOS)
                    actionToDo();
                break;

            case RuntimePlatform.WindowsPlayer:
                if (!m_Standalone)
                    actionToDo();
                break;

            case RuntimePlatform.OSXPlayer:
                if (!m_Standalone)
                    actionToDo();
                break;

            case RuntimePlatform.WebGLPlayer:
                if (!m_Web)
                    actionToDo();
                break;
        }

        // This check is independent of the platform switch, so both can run the action in the same
        // Awake.
        if (m_Debug)
            if (!DebugU.enabled)
                actionToDo();        
    }
}
