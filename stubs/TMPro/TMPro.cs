// Stand-in for TextMesh Pro (TMPro): TMP_Text/TextMeshProUGUI/TextMeshPro as plain text data and TMP_InputField (its typed text, as the UI stand-in's InputField); nothing is rendered.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] protected string m_text = "";
        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : InputFieldBase { }
}
