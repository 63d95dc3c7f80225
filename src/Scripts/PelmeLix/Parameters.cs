/*
 * Common base for the UI controls. It holds the controlled transform and name key, requires text
 * size and colour hooks, forwards change notifications to UIManager, and offers straight-line
 * interpolation.
 */
using UnityEngine;

namespace PelmeLix
{
    public abstract class Parameters
    {
        protected Transform transform;
        public string nameKey;

        public abstract void SetTextSize(float _fontSize);

        public abstract void SetColorGroup(ColorGroups _colorGroup);

        public void ParameterChangedTrigger(Parameter _parameter)
        {
            UIManager.UpdateTrigger(_parameter);
        }

        /// <summary>
        /// Line through (0, start) and (1, end): start 10, end 20 and point 0.25 give 12.5; points
        /// outside 0 to 1 extrapolate.
        /// </summary>
        public float GetLinearValue(float _startValue, float _endValue, float _LinearPoint)
        {
            float x1 = 0f;
            float x2 = 1f;
            float slope = (_endValue - _startValue) / (x2 - x1);
            float intercept = _startValue - slope * x1;
            return slope * _LinearPoint + intercept;
        }

        public float GetLinearValue(float _x1, float _x2, float _startValue, float _endValue, float _LinearPoint)
        {
            // Line through (x1, start) and (x2, end); equal x1 and x2 divide by zero.
            float slope = (_endValue - _startValue) / (_x2 - _x1);
            float intercept = _startValue - slope * _x1;
            return slope * _LinearPoint + intercept;
        }
    }
}
