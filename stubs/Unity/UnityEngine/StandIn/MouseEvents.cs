// Stand-in for Unity's OnMouseDown / OnMouseDrag / OnMouseUp messages (Unity is not rebuilt here): the
// collider under the simulated mouse gets them, as Unity sends them.
namespace UnityEngine.StandIn
{
    public static class MouseEvents
    {
        static GameObject pressed;

        /// <summary>
        /// Only the press, drag and release messages go out; Unity also sends OnMouseEnter,
        /// OnMouseOver and OnMouseExit, which this stub never sends.
        /// </summary>
        internal static void Dispatch()
        {
            var cam = Camera.main;
            if (cam == null) return;
            if (Input.GetMouseButtonDown(0))
            {
                pressed = Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out var hit, 10000f) ? hit.collider.gameObject : null;
                Send(pressed, "OnMouseDown");
            }
            else if (Input.GetMouseButton(0)) Send(pressed, "OnMouseDrag");
            else if (Input.GetMouseButtonUp(0))
            {
                Send(pressed, "OnMouseUp");
                if (pressed != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out var hit, 10000f) && hit.collider.gameObject == pressed)
                    Send(pressed, "OnMouseUpAsButton");
                pressed = null;
            }
        }

        static void Send(GameObject go, string message)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled && Lifecycle.Find(mb.GetType(), message, 0) != null) Lifecycle.CallByName(mb, message, null);
        }
    }
}
