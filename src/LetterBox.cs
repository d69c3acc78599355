using UnityEngine;

/// <summary>
/// LetterBox allow you to resize the viewport by fixing its aspect ratio.
/// </summary>
[AddComponentMenu("Melmera/Camera/Letter Box")]
public class LetterBox : MonoBehaviour
{
    /// <summary>Orientation of the view port</summary>
    [SerializeField]
    private Orientation m_orientation;

    [SerializeField]
    private AspectRatio m_aspectRation;

    // Aspect of the fixed aspect ratio
    private float m_aspect;

    // Target Camera of the view port
    private Camera m_targetCamera;

    /// <summary>Unity overload Awake Implementation</summary>
    void Awake()
    {
        // Camera search order: the one on this GameObject first, then Camera.main.
        if (!m_targetCamera)
            m_targetCamera = GetComponent<Camera>();

        if (!m_targetCamera)
            m_targetCamera = Camera.main;

        if (!m_targetCamera)
        {
            // Debug log an error, destroy component
            if (Melmera.DebugU.logLevel > Melmera.DebugU.LogLevel.NONE)
            {
                // For more log level
                Debug.LogWarning("No camare has been found.");
            }

            Destroy(this);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Landscape uses 16:10, 16:9 or otherwise 3:2; any other orientation uses the inverse. For
        // example, a 4:3 screen (1.333) with 16:9 (1.778) trims 0.25, giving a viewport at y 0.125
        // with height 0.75. A screen wider than the ratio gets bars at the sides instead: a 2:1 screen
        // with 3:2 gives a viewport at x 0.125 with width 0.75.
        m_aspect = m_orientation == Orientation.Landscape ?
                        m_aspectRation == AspectRatio.Aspect16by10 ? 16f / 10f :
                        m_aspectRation == AspectRatio.Aspect16by9 ? 16f / 9f :
                        3f / 2f :
                     m_aspectRation == AspectRatio.Aspect16by10 ? 10f / 16f :
                        m_aspectRation == AspectRatio.Aspect16by9 ? 9f / 16f :
                        2f / 3f;

        // Get the current screen aspect
        float currentScreenAspect = (float)Screen.width / Screen.height;
        // Calculate the letterbox size
        float letterBoxSize = 1.0f - currentScreenAspect / m_aspect;

        // Apply the letterbox aspect fix to the viewport
        if (letterBoxSize < 0)
            m_targetCamera.rect = new Rect((1 - m_aspect / currentScreenAspect) / 2, 0, m_aspect / currentScreenAspect, 1);
        else
            m_targetCamera.rect = new Rect(0, letterBoxSize / 2, 1, 1 - letterBoxSize);
    }
}
