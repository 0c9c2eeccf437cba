// TextMeshPro stand-in (TMPro): the text component that Benchmark03 fills; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions { Center }

    public class TextMeshPro : Behaviour
    {
        public string text;
        public float fontSize;
        public TextAlignmentOptions alignment;
        public Color32 color;
    }
}
