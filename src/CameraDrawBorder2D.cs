using UnityEngine;

/// <summary>
/// CameraDrawBorder2D allow you to visualize the limits of the viewport in editor.
/// </summary>
[AddComponentMenu("Melmera/Camera/Draw Border 2D"), ExecuteInEditMode]
public class CameraDrawBorder2D : MonoBehaviour
{
    /// <summary>Color of the lines that represent the view port limits</summary>
    [SerializeField]
    private Color m_borderColor = new Color(0.8f, 0.5f, 0.2f);
 
    /// <summary>Target camera</summary>
    [SerializeField]
    private Camera m_targetCamera;

    /// <summary>
    /// Position and orthographic size from the last Cache; a difference in either triggers a
    /// recache.
    /// </summary>
    private Vector3 m_cachedPos; // Cache the last camera position
    private float m_cachedSize; // Cache the last camera size

    // 4 vectors Gizmos.drawlLine values
    private Vector3 topLeft, bottomLeft;
    private Vector3 topRight, bottomRight;

    /// <summary>Unity overload implementation to draw custom borders</summary>
    void OnDrawGizmos()
    {
        // Check if there's a reference to the camera
        if (m_targetCamera == null)
        {
            // Cache picks this object's Camera, else Camera.main; if neither exists, nothing is
            // drawn this pass.
            Cache();
            return;
        }

        // We only need to use this in ortographic camera
        if (!m_targetCamera.orthographic) return;

        // Check if there has been any change in
        // the orthographic size or cam reference
        if (m_targetCamera != (m_targetCamera == null ? Camera.main : m_targetCamera) ||
            m_cachedPos != transform.position ||
            m_cachedSize != m_targetCamera.orthographicSize)
        {
            Cache();
        }

        // Resize the borders lines
        Resize();

        // Set matrix to object position
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);

        // draw border lines
        Gizmos.color = m_borderColor;
        // Corners are local to this transform through Gizmos.matrix, so the rectangle moves,
        // rotates and scales with it.
        Gizmos.DrawLine(topLeft, bottomLeft);
        Gizmos.DrawLine(bottomLeft, bottomRight);
        Gizmos.DrawLine(bottomRight, topRight);
        Gizmos.DrawLine(topRight, topLeft);
    }

    // Caching methods for generating borders
    private void Cache()
    {
        if (m_targetCamera == null)
            m_targetCamera = GetComponent<Camera>() == null ? Camera.main : GetComponent<Camera>();

        if (m_targetCamera == null) return;

        m_cachedPos = transform.position;
        m_cachedSize = m_targetCamera.orthographicSize;

        Resize();
    }

    private void Resize()
    {
        // Orthographic size is half the view height. For example, size 5 at aspect 1.6 gives a 10
        // by 16 rectangle centred on the origin.
        float verticalDist = 2f * m_targetCamera.orthographicSize;
        float horizontalDist = verticalDist * m_targetCamera.aspect;

        topLeft = new Vector3(horizontalDist / 2, verticalDist / 2, 0);
        bottomLeft = new Vector3(horizontalDist / 2, -verticalDist / 2, 0);

        topRight = new Vector3(-horizontalDist / 2, verticalDist / 2, 0);
        bottomRight = new Vector3(-horizontalDist / 2, -verticalDist / 2, 0);
    }
}
