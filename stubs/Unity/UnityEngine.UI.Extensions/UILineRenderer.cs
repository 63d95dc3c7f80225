// Stand-in for the Unity UI Extensions package's UILineRenderer (not rebuilt here): a UI graphic that holds the
// points of the line it draws through, in its RectTransform's space, and the line's thickness.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        // A scene's line holds its points, as many as a scene's array holds (the stand-in's scene rule).
        [SerializeField] private Vector2[] m_points = new Vector2[StandIn.SceneFill.ArrayLength];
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
