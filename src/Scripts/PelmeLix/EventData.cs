namespace PelmeLix
{
    /// <summary>Makes the pointer data that InputManager's events carry.</summary>
    public static class EventData
    {
        /// <summary>
        /// The pointer's screen position, and the objects it presses and last pressed: the world's colliders, or,
        /// in a 2D scene, the UI's objects.
        /// </summary>
        public static PointerData GetPointerData()
        {
            WorldPointerData _worldPointerData = InputManager.GetWorldPointerData();
            PointerData _pointerData = new PointerData();
            _pointerData.screenPosition = _worldPointerData.screenPosition;

            if (InputManager.is2DScene)
            {
                UIPointerData _uiPointerData = InputManager.GetUIPointerData();
                _pointerData.pressingObject = _uiPointerData.pressingObject;
                _pointerData.pressedObject = _uiPointerData.pressedObject;
            }
            else
            {
                _pointerData.pressingObject = _worldPointerData.pressingObject;
                _pointerData.pressedObject = _worldPointerData.pressedObject;
            }

            return _pointerData;
        }
    }
}
