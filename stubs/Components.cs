// Stand-in for the game engine's plain components (see README): they hold their values and do
// their math; nothing is rendered or simulated beyond what is written here.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera on an active GameObject.</summary>
        public static Camera main { get { return Host.LiveComponents().OfType<Camera>().FirstOrDefault(c => c.enabled); } }

        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;

        /// <summary>Screen width over height through the viewport rect.</summary>
        public float aspect { get { return Screen.width * rect.width / (Screen.height * rect.height); } }
    }

    public class Material : Object
    {
        internal Material() { }

        public Vector2 mainTextureScale { get; set; } = Vector2.one;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; } = new Material();
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
    }

    public class ParticleSystem : Component
    {
        public float time { get; set; }

        /// <summary>Advances the system's time by t, from 0 when restart.</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            if (restart) time = 0f;
            time += t;
        }
    }

    public class Rigidbody : Component
    {
        public void MovePosition(Vector3 position) { transform.position = position; }
    }

    public class BoxCollider2D : Component
    {
        public Vector2 size { get; set; } = Vector2.one;

        /// <summary>Centred on the transform, size scaled by it.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 half = new Vector3(size.x * scale.x / 2f, size.y * scale.y / 2f, 0f);
                return new Bounds(transform.position - half, transform.position + half);
            }
        }
    }

    public class Animator : Behaviour
    {
    }

    public struct AnimatorStateInfo
    {
    }

    /// <summary>Keeps what was drawn, in world space through matrix, for Host.DrawGizmos to return.</summary>
    public static class Gizmos
    {
        internal static readonly List<(string, Vector3, Vector3, float, Color)> s_drawn = new List<(string, Vector3, Vector3, float, Color)>();

        public static Color color { get; set; }

        public static Matrix4x4 matrix { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
            s_drawn.Add(("line", matrix.MultiplyPoint(from), matrix.MultiplyPoint(to), 0f, color));
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
            s_drawn.Add(("sphere", matrix.MultiplyPoint(center), matrix.MultiplyPoint(center), radius, color));
        }
    }
}
