/*
 * Plays four staggered particle clips on this object's first four children as a looping flow whose
 * speed the solar cell scene sets. SetAnimationSpeed updates every clip speed and the shared wait
 * time, and starts the loop once. The loop marks each child busy by renaming its GameObject
 * "Used", and AnimateParticle renames it "Free" after its clip time. StopAnimation ends all
 * coroutines and frees every child.
 */
using UnityEngine;

public class GARNOVO101402_SolarCellAnimation : MonoBehaviour
{
	#region PUBLIC_VARS
	public Material[] mat_particles;
	#endregion
	#region PRIVATE_VARS
	private string animationName = "GARNOVO101406_SolarCellParticles";
	private Animation[] anim_solarParticles;
	private float animationSpeed;
	private float waitTime;
	private bool isAnimationPlaying;
	#endregion
	#region UNITY_CALLBACKS
	private void SetInitialParameters()
	{
		anim_solarParticles = new Animation[4];
		for (int i = 0; i < 4; i++)
		{
			anim_solarParticles[i] = transform.GetChild(i).GetComponent<Animation>();
		}
	}
	private void Awake()
	{
		SetInitialParameters();
	}
	private void OnEnable()
	{
		SetAnimationSpeed(1f);
	}
	private void OnDisable()
	{
		StopAnimation();
	}
	#endregion
	#region PRIVATE_FUNCTIONS
	private void PlayAnimation()
	{
		// This guard keeps to a single loop. Later speed changes only update values the running
		// loop reads.
		if (isAnimationPlaying)
		{
			return;
		}
		isAnimationPlaying = true;
		StartCoroutine(PlayAnimationsCoroutine());
	}
	#endregion
	#region PUBLIC_FUNCTIONS
	public void SetAnimationSpeed(float _speed)
	{
		animationSpeed = _speed;
		// waitTime is the first clip's length divided by speed; for example, a 3 s clip at speed 2
		// gives 1.5 s.
		waitTime = anim_solarParticles[0][animationName + 1].length / animationSpeed;
		for (int i = 0; i < 4; i++)
		{
			anim_solarParticles[i][animationName + (i + 1)].speed = animationSpeed;
		}
		PlayAnimation();
	}
	#endregion
	#region HELPER_FUNCTIONS
	#endregion
	#region COROUTINES
	private System.Collections.IEnumerator PlayAnimationsCoroutine()
	{
		while (true)
		{
			for (int i = 0; i < 4; i++)
			{
				if (anim_solarParticles[i].name != "Used")
				{
					anim_solarParticles[i].name = "Used";
					StartCoroutine(AnimateParticle(i));
					// The next free child starts a third of waitTime later, so about three
					// particles run at once.
					float _t = 0f;
					while (_t < waitTime / 3f)
					{
						_t += Time.deltaTime;
						yield return null;
					}
				}
				yield return null;
			}
		}
	}
	private System.Collections.IEnumerator AnimateParticle(int _index)
	{
		anim_solarParticles[_index].Play(animationName + (_index + 1));
		float _t = 0f;
		while (_t < waitTime)
		{
			_t += Time.deltaTime;
			yield return null;
		}
		anim_solarParticles[_index].name = "Free";
	}
	public void StopAnimation()
	{
		StopAllCoroutines();
		for (int i = 0; i < 4; i++)
		{
			anim_solarParticles[i].name = "Free";
		}
		isAnimationPlaying = false;
	}
	#endregion
}
