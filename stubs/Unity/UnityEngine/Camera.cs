// Stand-in for UnityEngine's Camera and lights (Unity is not rebuilt here): nothing is drawn; the camera turns
// points between world and screen with a real perspective or orthographic projection.
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>Vertical, in degrees.</summary>
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        internal float nearClipPlane = 0.3f;
        internal float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
        /// <summary>The camera draws to the whole screen.</summary>
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);

        /// <summary>The first active, enabled camera whose object is tagged MainCamera.</summary>
        public static Camera main =>
            Engine.AllGameObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
                .SelectMany(g => g.components).OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.enabled);

        // Camera space: x right, y up, z along the view (the transform's forward), in world units.
        Vector3 ToCamera(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        Vector3 FromCamera(Vector3 cam) => transform.position + transform.rotation * cam;
        /// <summary>Half the view's height at distance z along the view.</summary>
        float HalfHeight(float z) => orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>Viewport (0..1 across the view, bottom-left origin) and the distance along the view.</summary>
        internal Vector3 WorldToViewportPoint(Vector3 position)
        {
            var c = ToCamera(position);
            float hh = HalfHeight(c.z), hw = hh * aspect;
            return new Vector3(((hw == 0 ? 0 : c.x / hw) + 1) * 0.5f, ((hh == 0 ? 0 : c.y / hh) + 1) * 0.5f, c.z);
        }
        internal Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeight(position.z), hw = hh * aspect;
            return FromCamera(new Vector3((position.x * 2 - 1) * hw, (position.y * 2 - 1) * hh, position.z));
        }

        /// <summary>Screen pixels (Screen.width × Screen.height, origin bottom-left); z is the distance along the view.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));

        /// <summary>From the near plane, through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class LensFlare : Behaviour
    {
        public float brightness { get; set; } = 1f;
    }
}
