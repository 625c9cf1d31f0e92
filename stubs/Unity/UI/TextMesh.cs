// Stand-in for UnityEngine.TextMesh (Unity's 3D text component).
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }
}
