using UnityEngine;

namespace PelmeLix
{
    /// <summary>Utilities' animation helpers, called on the Animation itself.</summary>
    public static class AnimationExtensions
    {
        public static float GetAnimationLength(this Animation _anim, string _animName)
        {
            return Utilities.GetAnimationLength(_anim, _animName);
        }
    }
}
