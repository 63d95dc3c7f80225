/*
 * Both Touch overloads get the hand through GetTouch, which finds it by path under MasterCanvas
 * and caches it; the first overload also places it at the screen point, with z zeroed, and scales
 * x and y alike.
 */
using UnityEngine;

namespace PelmeLix
{
    /// <summary>The older touch signifier (Utilities.SignifierTouch): the canvas's touch hand, shown at a screen point or hidden.</summary>
    public static class UISignifiers_Old
    {
        private static Transform tr_touch;

        public static void Touch(bool _setActive, Vector3 _screenPos, float _scale = 1.53f)
        {
            Transform _tr_touch = GetTouch();
            _tr_touch.position = new Vector3(_screenPos.x, _screenPos.y, 0f);
            _tr_touch.localScale = new Vector3(_scale, _scale, 1f);
            _tr_touch.gameObject.SetActive(_setActive);
        }

        public static void Touch(bool _setActive)
        {
            GetTouch().gameObject.SetActive(_setActive);
        }

        private static Transform GetTouch()
        {
            // Under Unity's equality, a destroyed cached hand equals null, so a newly loaded
            // scene's hand is found again.
            if (tr_touch == null)
                tr_touch = GameObject.Find("MasterCanvas/Signifiers").transform.Find("Touch");
            return tr_touch;
        }
    }
}
