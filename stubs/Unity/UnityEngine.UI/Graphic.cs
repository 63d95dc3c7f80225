// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Image, mesh effects and GraphicRaycaster (Unity is
// not rebuilt here): nothing is drawn; graphics hold their colour, sprite and fill, an image's preferred size is
// its sprite's, and the raycaster hits the graphics whose rect holds the point.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [SerializeField] protected Material m_Material;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material material { get => m_Material; set => m_Material = value; }
        /// <summary>
        /// Null in this stub; Unity's Graphic gives its default white texture here, and Image gives
        /// its sprite's texture (Image does not override it here).
        /// </summary>
        public virtual Texture mainTexture => null;
        public RectTransform rectTransform => transform as RectTransform;
        /// <summary>
        /// Always -1 in this stub, since nothing is drawn; in Unity this is the canvas renderer's
        /// absolute depth, which is -1 only for a graphic not yet drawn.
        /// </summary>
        public int depth => -1;

        /// <summary>The nearest enabled Canvas at or above this graphic.</summary>
        public Canvas canvas
        {
            get
            {
                for (var t = transform; t != null; t = t.parentTransform)
                    foreach (var c in t.gameObject.components.OfType<Canvas>()) if (!c.destroyed && c.enabled) return c;
                return null;
            }
        }
        public CanvasRenderer canvasRenderer =>
            (CanvasRenderer)gameObject.GetComponentNoAdd(typeof(CanvasRenderer)) ?? gameObject.AddComponent<CanvasRenderer>();

        /// <summary>
        /// Does nothing in this stub; Unity marks the graphic so its mesh is rebuilt before the
        /// canvas is next drawn.
        /// </summary>
        public virtual void SetVerticesDirty() { }

        // Unity fades the canvas renderer's colour (not the graphic's); nothing is drawn, so it takes it at once.
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);

        /// <summary>Whether a raycast at the point may hit this graphic: no CanvasGroup above blocks raycasts.</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return false;
            // Only CanvasGroups are asked on the way up here; in Unity every enabled raycast
            // filter on the way (a Mask, a RectMask2D, an Image with an alpha threshold) may
            // refuse the point, and a canvas that overrides sorting ends the walk.
            for (var t = transform; t != null; t = t.parentTransform)
            {
                bool stop = false;
                foreach (var cg in t.gameObject.components.OfType<CanvasGroup>())
                {
                    if (cg.destroyed || !cg.enabled) continue;
                    if (!cg.IsRaycastLocationValid(sp, eventCamera)) return false;
                    if (cg.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        Sprite m_OverrideSprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set => m_OverrideSprite = value; }
        public Type type { get; set; } = Type.Simple;
        /// <summary>Clamped into [0, 1], as Unity does.</summary>
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        /// <summary>Sprite pixels per canvas unit: the sprite's pixels per unit over the canvas's reference.</summary>
        public float pixelsPerUnit
        {
            get
            {
                float spritePpu = overrideSprite != null ? overrideSprite.pixelsPerUnit : 100f;
                var c = canvas;
                float refPpu = c != null ? c.referencePixelsPerUnit : 100f;
                return refPpu == 0 ? spritePpu / 100f : spritePpu / refPpu;
            }
        }
        /// <summary>
        /// The image type is ignored here; for a Sliced or Tiled image Unity gives the sprite's
        /// border size over pixelsPerUnit, not its whole rect.
        /// </summary>
        public virtual float preferredWidth => overrideSprite == null || pixelsPerUnit == 0 ? 0 : overrideSprite.rect.width / pixelsPerUnit;
        public virtual float preferredHeight => overrideSprite == null || pixelsPerUnit == 0 ? 0 : overrideSprite.rect.height / pixelsPerUnit;
        public virtual float minWidth => 0;
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic => (Graphic)gameObject.GetComponentNoAdd(typeof(Graphic));
    }

    public class Shadow : BaseMeshEffect
    {
        Vector2 distance = new Vector2(1f, -1f);
        /// <summary>Each axis clamped into [-600, 600], as Unity does.</summary>
        public Vector2 effectDistance
        {
            get => distance;
            set => distance = new Vector2(Mathf.Clamp(value.x, -600f, 600f), Mathf.Clamp(value.y, -600f, 600f));
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public bool ignoreReversedGraphics { get; set; } = true;

        Canvas canvas => (Canvas)gameObject.GetComponentNoAdd(typeof(Canvas));

        public override Camera eventCamera
        {
            get
            {
                var c = canvas;
                if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null)) return null;
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }
        public override int sortOrderPriority => canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.sortingOrder : base.sortOrderPriority;

        /// <summary>Adds the canvas's raycast-target graphics whose rect holds the pointer, the last drawn (deepest in
        /// the hierarchy's order) first.</summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var c = canvas;
            if (c == null || !c.enabled) return;
            var cam = eventCamera;
            var pos = eventData.position;
            var hits = new List<(Graphic g, int order)>();
            int order = 0;
            foreach (var t in c.transform.SelfAndDescendants())
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (var g in t.gameObject.components.OfType<Graphic>())
                {
                    // Unity orders hits by each graphic's drawn depth and skips those with depth
                    // -1; here the place in this hierarchy walk stands for depth, and no graphic
                    // is skipped for it.
                    order++;
                    if (g.destroyed || !g.raycastTarget || !g.isActiveAndEnabled || g.canvas != c) continue;
                    if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, pos, cam)) continue;
                    if (cam != null && ignoreReversedGraphics && Vector3.Dot(cam.transform.forward, g.transform.forward) <= 0) continue;
                    if (!g.Raycast(pos, cam)) continue;
                    hits.Add((g, order));
                }
            }
            foreach (var (g, depth) in hits.OrderByDescending(h => h.order))
            {
                float distance = 0;
                Vector3 world = pos;
                if (cam != null && RectTransformUtility.ScreenPointToWorldPointInRectangle(g.rectTransform, pos, cam, out world))
                    distance = Vector3.Distance(cam.transform.position, world);
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, distance = distance, index = resultAppendList.Count,
                    depth = depth, sortingLayer = c.sortingLayerID, sortingOrder = c.sortingOrder,
                    worldPosition = world, worldNormal = -g.transform.forward, screenPosition = pos
                });
            }
        }
    }
}
