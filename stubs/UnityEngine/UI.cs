// Stand-in of the Unity engine (UnityEngine.UI and RectTransform). Written from what src/ calls; not Unity's code.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }
}

namespace UnityEngine
{
    // Anchors and pivot are taken at the parent's centre, so the anchored position is the local position.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
    }
}
