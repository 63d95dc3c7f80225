using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PelmeLix
{
    /// <summary>What InputManager's pointer events tell their listeners (EventData.GetPointerData makes it).</summary>
    public class PointerData
    {
        // Screen pixels, bottom-left origin
        public Vector2 screenPosition;
        // The object being pressed, and the one the last release let go of
        public GameObject pressingObject;
        public GameObject pressedObject;
    }

    /// <summary>The pointer in the world: its screen position and the collider it presses.</summary>
    public struct WorldPointerData
    {
        public Vector2 screenPosition;
        public Vector2 lastscreenPosition;
        public bool isdragging;

        public GameObject pressingObject;
        public GameObject pressedObject;
        public GameObject lastPressedObject;

        public RaycastHit pointerPressRaycast;
        public RaycastHit[] pointerCurrentRayCastAll;
    }

    /// <summary>The pointer on the UI, copied from the event system's pointer event data.</summary>
    public class UIPointerData
    {
        public Camera pressEventCamera;
        public Camera enterEventCamera;
        public PointerEventData.InputButton button;
        public bool isdragging;

        public Vector2 scrollDelta;
        public int clickCount;
        public float clickTime;
        public Vector2 pressPosition;
        public Vector2 delta;
        public Vector2 screenPosition;
        public Vector2 LastScreenPosition;
        public int pointerId;
        public bool eligibleForClick;

        public RaycastResult pointerPressRaycast;
        public RaycastResult pointerCurrentRaycast;
        public List<RaycastResult> pointerPressRaycastAll = new List<RaycastResult>();

        public GameObject draggedObject;
        public GameObject selectedObject;
        public GameObject enteredObject;

        public GameObject pressingObject;
        public GameObject pressedObject;
        public GameObject lastPressedObject;
    }
}
