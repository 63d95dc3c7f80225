// Stand-in for the Unity UI Extensions package's UILineRenderer (not rebuilt here): a UI graphic that holds the
// points of the line it draws through, in its RectTransform's space, and the line's thickness.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField] private Vector2[] m_points = new Vector2[0];
        [SerializeField] private float lineThickness = 2f;

        public Vector2[] Points
        {
            get => m_points;
            set { m_points = value; SetVerticesDirty(); }
        }

        public float LineThickness
        {
            get => lineThickness;
            set { lineThickness = value; SetVerticesDirty(); }
        }
    }
}
