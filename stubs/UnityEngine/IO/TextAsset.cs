// Stand-in for the Unity engine (UnityEngine): TextAsset. Plain replacement holding the bytes of a bundle entry.
using System.Text;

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
        public string text { get { return Encoding.UTF8.GetString(data); } }
    }
}
