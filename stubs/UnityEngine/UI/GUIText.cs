// Stand-in for the Unity engine (UnityEngine): GUIText. Plain replacement: keeps its values, draws nothing.
namespace UnityEngine
{
    public class GUIText : Behaviour
    {
        public string text { get; set; }
        public int fontSize { get; set; }
        public Vector2 pixelOffset { get; set; }
    }
}
