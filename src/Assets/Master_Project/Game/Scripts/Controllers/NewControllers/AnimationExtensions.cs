using UnityEngine;

namespace PelmeLix
{
	// Utilities' animation helper called on the Animation itself (anim.GetAnimationLength(...)): hands on to Utilities.
	public static class AnimationExtensions
	{
		public static float GetAnimationLength(this Animation _anim, string _animName) => Utilities.GetAnimationLength(_anim, _animName);
	}
}
