using UnityEngine;

namespace PelmeLix
{
    /// <summary>A swipe: where it started, where the pointer is, and its direction ("UP", "DOWN", "LEFT", "RIGHT").</summary>
    public struct SwipeData
    {
        /// <summary>
        /// _direction is a string, so comparisons must use the exact upper-case words above.
        /// </summary>
        public Vector2 _startPosition;
        public Vector2 _currentPosition;
        public string _direction;
    }
}
