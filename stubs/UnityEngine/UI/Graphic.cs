// Stand-in for Unity (UnityEngine.UI graphics): written for this project; not Unity's code.
// Plain state only: nothing is drawn.
namespace UnityEngine.UI
{
    /// <summary>A UI element drawn on a canvas; GraphicRaycaster hits it when raycastTarget is set.</summary>
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
        public bool raycastTarget { get; set; } = true;
    }

    /// <summary>A UI image.</summary>
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;

        /// <summary>Sizes the rect to the sprite (kept as it is: stand-in sprites have no pixels).</summary>
        public void SetNativeSize() { }
    }

    /// <summary>A UI label.</summary>
    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }
}
