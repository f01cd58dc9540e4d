// Stand-in for the Unity engine (UnityEngine): TextAsset. Plain replacement holding the bytes of a bundle entry.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(string name, byte[] data)
        {
            this.name = name;
            this.data = data;
        }

        public byte[] bytes { get { return data; } }
    }
}
