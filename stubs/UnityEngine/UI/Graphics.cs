// Stand-in for Unity's UI graphics (UnityEngine.UI Graphic, Image, Text): state only, nothing is drawn.
namespace UnityEngine.UI
{
    /// <summary>
    /// Setters only store values, while Unity's also mark the graphic dirty for redrawing.
    /// </summary>
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private Font m_Font;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }
    }
}
