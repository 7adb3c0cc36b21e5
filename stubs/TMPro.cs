// Stand-in for TextMesh Pro (TMPro): texts, the input field, and TextMeshPro's rendered size measured
// plainly from its characters and lines (a character is half the font size wide, a line one font size high).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = "";
        public float fontSize = 36f;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text
    {
        public void ForceMeshUpdate() { }

        public Vector2 GetRenderedValues(bool onlyVisibleCharacters)
        {
            string[] lines = (text ?? "").Split('\n');
            return new Vector2(lines.Max(l => l.Length) * fontSize * 0.5f, text == "" ? 0 : lines.Length * fontSize);
        }

        /// <summary>The text's bounds in local space, centred on the object.</summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, GetRenderedValues(false)); } }
    }

    public class TMP_InputField : Selectable
    {
        public string text = "";
    }
}
