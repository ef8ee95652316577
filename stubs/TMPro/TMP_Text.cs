// Stand-in for TextMeshPro (TMPro): the text components. They only hold their text; nothing is rendered.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";

        public string text
        {
            get { return m_text; }
            // Only stores it; TMP also marks the text for rebuild.
            set { m_text = value; }
        }

        public float fontSize { get; set; }
    }

    // World-space text; its sorting values go to its renderer in TMP, here they are only kept.
    public class TextMeshPro : TMP_Text
    {
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
