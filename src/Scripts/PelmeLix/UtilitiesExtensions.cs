/*
 * Extension methods that forward each call unchanged to Utilities' static method of the same name,
 * with the receiver as its first argument. The ones that return a Coroutine return Utilities'
 * coroutine, which a caller can later pass to CancelExecution. The Ease type comes from DOTween
 * (DG.Tweening).
 */
using UnityEngine;
using DG.Tweening;

namespace PelmeLix
{
	// Utilities' helpers called on the object they act on (transform.ScaleObject(...)): each hands on to Utilities.
	public static class UtilitiesExtensions
	{
		public static Coroutine ScaleObject(this Transform _tr_toScale, Vector3 _targetScale, float _time) => Utilities.ScaleObject(_tr_toScale, _targetScale, _time);

		/// <summary>
		/// The ease defaults to Ease.Linear here, so a caller that leaves it out gets the same
		/// motion as one that passes Linear.
		/// </summary>
		public static Coroutine LerpLocalPosition(this Transform _transform, Vector3 _targetLocalPos, float _time, Ease _ease = Ease.Linear) => Utilities.LerpLocalPosition(_transform, _targetLocalPos, _time, _ease);

		public static Coroutine MoveTowards(this Transform _transform, Vector3 _targetPos, float _time, Ease _ease = Ease.Linear) => Utilities.MoveTowards(_transform, _targetPos, _time, _ease);

		public static Coroutine ChangeMaterialColor(this Transform _tr_WithMaterial, Color32 _targetColor, float _time) => Utilities.ChangeMaterialColor(_tr_WithMaterial, _targetColor, _time);

		/// <summary>
		/// isChangeBlendMode defaults to true and is passed on as given.
		/// </summary>
		public static Coroutine ChangeMaterialAlpha(this Material _material, float _targetAlpha, float _time, bool isChangeBlendMode = true) => Utilities.ChangeMaterialAlpha(_material, _targetAlpha, _time, isChangeBlendMode);

		public static void ChangeRenderMode(this Material _material, BlendMode _blendMode) => Utilities.ChangeRenderMode(_material, _blendMode);

		public static Coroutine ChangeLiquidLevel(this LiquidVolumeAnimator _liquid, float _finalLevel, float _timeToChange) => Utilities.ChangeLiquidLevel(_liquid, _finalLevel, _timeToChange);

		/// <summary>
		/// Takes the Coroutine returned by the methods above.
		/// </summary>
		public static void CancelExecution(this Coroutine _coroutine) => Utilities.CancelExecution(_coroutine);

		public static void PlayAnimation(this Animation _anim, string _animName, float _speed = 1f) => Utilities.PlayAnimation(_anim, _animName, _speed);

		/// <summary>
		/// The default speed is -1, where PlayAnimation's is 1; either is passed on as given.
		/// </summary>
		public static void PlayAnimationInReverse(this Animation _anim, string _animName, float _speed = -1f) => Utilities.PlayAnimationInReverse(_anim, _animName, _speed);

		public static void SetAnimationSpeed(this Animation _anim, string _animName, float _speed) => Utilities.SetAnimationSpeed(_anim, _animName, _speed);

		/// <summary>
		/// Returns whatever Utilities returns for that clip name.
		/// </summary>
		public static float GetAnimationLength(this Animation _anim, string _animName) => Utilities.GetAnimationLength(_anim, _animName);
	}
}
