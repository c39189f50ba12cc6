// Stand-in for the TextMeshPro text components (TMPro): text, color and font size kept on the component
// for the scripts and the DOTween stand-in to read and change. Written from the project's calls.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Shared base of the UI text and the world-space text: a Graphic, so color and
    /// rectTransform come from there.</summary>
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private float m_fontSize = 36f;

        public string text { get { return m_text; } set { m_text = value; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
    }

    /// <summary>Text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>Text placed in the world.</summary>
    public class TextMeshPro : TMP_Text
    {
    }
}
