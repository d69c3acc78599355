// Stand-in for the game engine's UI components (see README): they hold their values only.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public float fillAmount { get; set; } = 1f;
    }

    public class Text : Graphic
    {
    }
}
