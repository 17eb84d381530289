// Stand-in for Unity's TextAsset: text held by an asset, e.g. { "$type": "TextAsset", "text": "..." }.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private string _text = "";

        /// <summary>Settable so assets can give it.</summary>
        public string text { get { return _text; } set { _text = value ?? ""; } }
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(_text); } }
    }
}
