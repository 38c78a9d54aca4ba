// Stand-in for the TextMeshPro package (TMPro): no font or mesh; ForceMeshUpdate measures the text as the
// longest line times half the font size wide and the lines times the font size high.
using System.Linq;
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        private Vector2 renderedSize;

        private const float FontSize = 10;
        public string text { get; private set; } = "";

        public void SetText(string sourceText) => text = sourceText;

        public void ForceMeshUpdate()
        {
            var lines = text.Split('\n');
            renderedSize = new Vector2(lines.Max(line => line.Length) * FontSize / 2, lines.Length * FontSize);
        }

        public Vector2 GetRenderedValues() => renderedSize;
    }
}
