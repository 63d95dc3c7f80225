using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace PelmeLix
{
	/// <summary>
	/// Static helpers. Every coroutine here is started on MasterScript.instance, so that instance
	/// must exist. The coroutines stop if its object is disabled or destroyed. A returned Coroutine
	/// can be passed to CancelExecution.
	/// </summary>
	public class Utilities
	{
		#region Variables
		//main game gameobject
		public static GameObject go_mainGameobject;
		//static string to store Log content that can be displayed on screen
		public static string debugText = string.Empty;


		/// <summary>
		/// Property ids filled by GetShaderIds. The liquid, transparent and opaque helpers read
		/// them, so SetUtilities must run before any of those.
		/// </summary>
		private static int shaderId_color;
		private static int shaderId_sColor;
		private static int shaderId_surfaceFade;
		private static int shaderId_volumeFade;
		private static int shaderId_emissionScalar;

		#endregion
		//initialize the main gameobject once the game has started
		public static void SetUtilities ()
		{
			
			// GameObject.Find only sees active objects. With no active MasterCanvas it returns
			// null and this line throws.
			go_mainGameobject = GameObject.Find("MasterCanvas").gameObject;
			debugText = string.Empty;

			GetShaderIds ();
		}

		static void GetShaderIds ()
		{
			shaderId_color = Shader.PropertyToID ("_Color");
			shaderId_sColor = Shader.PropertyToID ("_SColor");
			shaderId_surfaceFade = Shader.PropertyToID ("_SurfaceFade");
			shaderId_volumeFade = Shader.PropertyToID ("_VolumeFade");
			shaderId_emissionScalar = Shader.PropertyToID ("_EmissionScalar");
		}

		#region Logging
		//Used to print texts on screen
		public static void Log(string Message)
		{
			// Rebinds the shared target to MasterScript's object on every call. The colored
			// overload and the FPS helpers use whatever object it was last set to.
			go_mainGameobject = MasterScript.instance.gameObject;
			if(go_mainGameobject.GetComponent<Log> ()) {
				// The newest message goes first, so cutting to the first 5000 characters drops the
				// oldest lines.
				debugText = Message + System.Environment.NewLine + debugText;
				if (debugText.Length > 5000){
					debugText = debugText.Substring(0, 5000);
				}
			}else{
				go_mainGameobject.AddComponent<Log> ();
				debugText = Message + System.Environment.NewLine + debugText;
				if (debugText.Length > 5000){
					debugText = debugText.Substring(0, 5000);
				}
			}
		}
		public static void Log(string Message,Color32 color)
		{
			if (!go_mainGameobject.GetComponent<Log> ()) {
				go_mainGameobject.AddComponent<Log> ();
			}
			// Sets the Log component's textColor, which stays until the next colored call.
			go_mainGameobject.GetComponent<Log> ().textColor = color;
			debugText = Message + System.Environment.NewLine + debugText;
			if (debugText.Length > 5000){
				debugText = debugText.Substring(0, 5000);
			}
			// Unlike the single-argument overload, this one also writes to the Unity console.
			Debug.Log (Message);
		}
		#endregion


		#region FPS

		public static void ShowFps()
		{
			if (go_mainGameobject.GetComponent<Fps> () == null) {
				go_mainGameobject.AddComponent<Fps> ();
			}
		}
		public static void ShowFps(Color32 color)
		{
			if (go_mainGameobject.GetComponent<Fps> () == null) {
				// The color is applied only when the component is first added; an existing Fps
				// keeps its color.
				go_mainGameobject.AddComponent<Fps> ();
				go_mainGameobject.GetComponent<Fps> ().textColor = color;
			}
		}
		public static void HideFps()
		{
			if (go_mainGameobject.GetComponent<Fps> ()) {
				GameObject.Destroy (go_mainGameobject.GetComponent<Fps> ());
			}
		}
		#endregion


		#region UISignifer
		public static void SignifierTouch (bool _setActive, Vector3 _screenPos, float _scale = 1.53f)
		{
			UISignifiers_Old.Touch (_setActive, _screenPos, _scale);
		}
			
		public static void SignifierTouch(bool _setActive)
		{
			UISignifiers_Old.Touch (_setActive);
		}
		#endregion

		#region Animation Related Functions


		public static Coroutine Rotate (Transform _obj, Vector3 _targetRotation, float _time = 0.5f) {
			return MasterScript.instance.StartCoroutine (RotateObjTo (_obj, _targetRotation, _time));
		}

		private static IEnumerator RotateObjTo (Transform _tr_ToRotate, Vector3 _targetEuler, float _time = 0.5f) {
			Quaternion _startRotation = _tr_ToRotate.rotation;
			Quaternion _targetRotation = Quaternion.Euler (_targetEuler);
			float _t = 0;
			// Shared pattern: _t grows by deltaTime/_time each frame. For example, _time 0.5 at 60
			// fps adds about 0.033, so the change takes about 30 frames. A _time of 0 makes the
			// step infinite: one frame at the start value, then the snap below.
			while (_t < 1) {
				_tr_ToRotate.rotation = Quaternion.Lerp (_startRotation, _targetRotation, _t);
				_t += Time.deltaTime / _time;
				yield return null;
			}
			// The last frame inside the loop has _t below 1, so this snap is what lands exactly on
			// the target.
			_tr_ToRotate.rotation = _targetRotation;
		}
		// Move the object from its current position to the specified position.
		public static Coroutine MoveTowards (Transform _transform, Vector3 _targetPos, float _time, Ease _ease = Ease.Linear) {
			return MasterScript.instance.StartCoroutine (LerpPositionCoroutine (_transform, _targetPos, _time, _ease));
		}

		private static IEnumerator LerpPositionCoroutine (Transform _transform, Vector3 _final, float _time, Ease _ease) {
			Vector3 _startPos = _transform.position;
			float _t = 0;
			while (_t < 1) {
				float _easeT = 0;
				// InNOutC2 is 1 - cos(t·π/2), which starts slow; t 0.5 gives about 0.29. Out is
				// sin(t·π/2), which starts fast; t 0.5 gives about 0.71. Any other Ease value is
				// linear.
				if (_ease == Ease.InNOutC2) {
					_easeT = 1 - Mathf.Cos (_t * Mathf.PI * 0.5f);
				}else if (_ease == Ease.Out) {
					_easeT = Mathf.Sin (_t * Mathf.PI * 0.5f);
				} else {
					_easeT = _t;
				}

				_transform.position = Vector3.Lerp (_startPos, _final, _easeT);
				_t += Time.deltaTime / _time;
				yield return null;
			}
			_transform.position = _final;
		}

		// Move the object from its current local position to the specified local position in the given time
		public static Coroutine LerpLocalPosition (Transform _transform, Vector3 _targetLocalPos, float _time, Ease _ease = Ease.Linear) {
			return MasterScript.instance.StartCoroutine (LerpLocalPositionCoroutine (_transform, _targetLocalPos, _time, _ease));
		}

		private static IEnumerator LerpLocalPositionCoroutine (Transform _transform, Vector3 _final, float _time, Ease _ease) {
			Vector3 _startPos = _transform.localPosition;
			float _t = 0;
			while (_t < 1) {
				
				float _easeT = 0;
				if (_ease == Ease.InNOutC2) {
					_easeT = 1 - Mathf.Cos (_t * Mathf.PI * 0.5f);
				}else if (_ease == Ease.Out) {
					_easeT = Mathf.Sin (_t * Mathf.PI * 0.5f);
				} else {
					_easeT = _t;
				}

				_transform.localPosition = Vector3.Lerp (_startPos, _final, _easeT);
				_t += Time.deltaTime / _time;
				yield return null;
			}
			_transform.localPosition = _final;
		}

		public static Coroutine LerpAnchoredPosition (Transform _tr_ToLerp, Vector2 _targetAnchoredPosition, float _time = 0.5f, Ease _ease = Ease.Linear)
		{
				return MasterScript.instance.StartCoroutine (LerpAnchoredPositionCoroutine (_tr_ToLerp, _targetAnchoredPosition, _time, _ease));
		}

		private static IEnumerator LerpAnchoredPositionCoroutine (Transform _tr_ToLerp, Vector2 _targetAnchoredPosition, float _time, Ease _ease)
		{
			// _tr_ToLerp must carry a RectTransform; otherwise GetComponent gives null and the
			// next line throws.
			RectTransform _rectTransform = _tr_ToLerp.GetComponent<RectTransform> ();
			Vector2 _startPos = _rectTransform.anchoredPosition;
			float _t = 0;
			while (_t < 1)
			{
				float _easeT = 0;
				if (_ease == Ease.InNOutC2) {
					_easeT = 1 - Mathf.Cos (_t * Mathf.PI * 0.5f);
				}else if (_ease == Ease.Out) {
					_easeT = Mathf.Sin (_t * Mathf.PI * 0.5f);
				} else {
					_easeT = _t;
				}

				_rectTransform.anchoredPosition = Vector2.Lerp (_startPos, _targetAnchoredPosition, _easeT);
				_t += Time.deltaTime / _time;
				yield return null;
			}
			_rectTransform.anchoredPosition = _targetAnchoredPosition;
		}


		public static Coroutine ExecuteFunction (System.Action _function, float _time)
		{
			return MasterScript.instance.StartCoroutine (ExecuteFunctionCoroutine (_function, _time));
		}
		private static IEnumerator ExecuteFunctionCoroutine (System.Action _function, float _time)
		{
			float _t = 0;
			while (_t < 1)
			{
				// Runs _function on every frame for about _time seconds, starting with the current
				// frame. This is a repeat, not a delay; with _time 0 it runs exactly once.
				_function ();
				_t += Time.deltaTime / _time;
				yield return null;
			}
		}

		//This is coroutine which can be stored into the variable for some operation
		public static IEnumerator ExecuteFunctionAfterDelay (System.Action _function, float _time)
		{
			// Returns the very IEnumerator that was started, because StopCoroutine stops it only
			// when given that same instance. Keep it for CancelExecution.
			IEnumerator ie = ExecuteAfterDelay (_function, _time);
			MasterScript.instance.StartCoroutine (ie);
			return ie;
		}
		static IEnumerator ExecuteAfterDelay (System.Action _function, float _time)
		{
			// If cancelled before the wait ends, _function never runs.
			yield return new WaitForSeconds (_time);
			_function ();
		}
		//stop the execution of ExecuteFunctionAfterDelay coroutine given in it as argument.
		public static void CancelExecution (IEnumerator _ie)
		{
			// Null is accepted so a caller can cancel a handle that was never started.
			if (_ie == null)
				return;
			MasterScript.instance.StopCoroutine (_ie);
		}
		public static void CancelExecution(Coroutine _ie)
		{
			if (_ie == null)
				return;
			MasterScript.instance.StopCoroutine (_ie);
		}
		#endregion

		#region MathAvailableFunctionsInUtilities
		//get linear value on the basis of start and end point along with given input.
		public static float GetLinearValue (float _startValue, float _endValue, float _LinearPoint)
		{
			float startOfLinear = 0;
			float endOfLinear = 1;
			// The input range is fixed to 0..1 and the result is not clamped. For example, (10,
			// 20, 0.5) gives 15 and (10, 20, 1.5) gives 25.
			float slope = (_endValue - _startValue) / (endOfLinear - startOfLinear);
			float constantValue = _startValue - slope * startOfLinear;
			return (slope * _LinearPoint + constantValue);
		}
		//get linear value on the basis of start and end point along with given input.
		public static float GetLinearValue (float a, float b, float x, float y, float t)
		{
			// Line through (a, x) and (b, y), evaluated at t; a 0, b 10, x 100, y 200, t 5 gives
			// 150. When a equals b, float division gives infinity or NaN, not an exception.
			float slope = (y - x) / (b - a);
			float constantValue = x - slope * a;
			return slope * t + constantValue;
		}
		#endregion

		#region MaterialChanges

		public static Coroutine ChangeMaterialColor(Material _tr_Material, Color32 _targetColor, float _time) {
			return MasterScript.instance.StartCoroutine (ChangeMaterialColorProcess (_tr_Material, _targetColor, _time));
		}

		public static Coroutine ChangeMaterialColor (Transform _tr_WithMaterial, Color32 _targetColor, float _time) {
			// The transform must carry a MeshRenderer. Renderer.material gives this renderer its
			// own material instance, so other objects sharing the asset keep their color.
			return MasterScript.instance.StartCoroutine (ChangeMaterialColorProcess (_tr_WithMaterial.GetComponent<MeshRenderer>().material, _targetColor, _time));
		}

		static IEnumerator ChangeMaterialColorProcess (Material _matToChange, Color32 _targetColor, float _time) {

			// Color32 stores channels as bytes, so intermediate colors step in units of 1/255.
			Color32 _startColor = _matToChange.color;
			float _t = 0;
			while (_t < 1) {
				_matToChange.color = Color32.Lerp (_startColor, _targetColor, _t);
				_t += Time.deltaTime / _time;
				yield return null;
			}
			_matToChange.color = _targetColor;
		}

		//function to change the alpha of all materials under the object and optionally their rendering type
		public static Coroutine ChangeMaterialsAlpha(Transform _tr_Parent, float _targetAlpha, float _time, bool isChangeBlendMode = true) {
			// Inactive children are skipped, since includeInactive is not passed.
			MeshRenderer[] _meshRenderers = _tr_Parent.GetComponentsInChildren<MeshRenderer>();
			Material[] _materials = new Material[_meshRenderers.Length];
			for(int i = 0 ; i < _meshRenderers.Length ; i++) {
				_materials[i] = _meshRenderers[i].material;
			}
			return MasterScript.instance.StartCoroutine(ChangeMaterialsAlphaProcess(_materials, _targetAlpha, _time, isChangeBlendMode));
		}

		public static Coroutine ChangeMaterialsAlpha(MeshRenderer[] _mr, float _targetAlpha, float _time, bool isChangeBlendMode = true) {
			Material[] _materials = new Material[_mr.Length];
			for(int i = 0 ; i < _mr.Length ; i++) {
				_materials[i] = _mr[i].material;
			}
			return MasterScript.instance.StartCoroutine(ChangeMaterialsAlphaProcess(_materials, _targetAlpha, _time, isChangeBlendMode));
		}

		public static Coroutine ChangeMaterialAlpha(Material _material, float _targetAlpha, float _time, bool isChangeBlendMode = true) {
			return MasterScript.instance.StartCoroutine(ChangeMaterialsAlphaProcess(new Material[] { _material }, _targetAlpha, _time, isChangeBlendMode));
		}

		public static Coroutine ChangeMaterialAlpha(Material[] _materials, float _targetAlpha, float _time, bool isChangeBlendMode = true) {
			return MasterScript.instance.StartCoroutine(ChangeMaterialsAlphaProcess(_materials, _targetAlpha, _time, isChangeBlendMode));
		}

		public static Coroutine ChangeMaterialAlpha(MeshRenderer[] _meshRenderers, float _targetAlpha, float _time, bool isChangeBlendMode = true) {
			int _length = _meshRenderers.Length;

			Material[] _materials = new Material[_length];
			for(int i = 0 ; i < _length ; i++) {
				_materials[i] = _meshRenderers[i].material;
			}
			return MasterScript.instance.StartCoroutine(ChangeMaterialsAlphaProcess(_materials, _targetAlpha, _time, isChangeBlendMode));
		}

		static IEnumerator ChangeMaterialsAlphaProcess(Material[] _materials, float _targetAlpha, float _time, bool isChangeBlendMode) {
			// Only a target of exactly 0 switches to Fade before the fade, and only exactly 1
			// switches back to Opaque after it. Any other target keeps the current render mode.
			if(_targetAlpha == 0 && isChangeBlendMode) {
				for(int i = 0 ; i < _materials.Length ; i++) {
					ChangeRenderMode (_materials [i], BlendMode.Fade);
				}
			}

			Color[] _startColor = new Color[_materials.Length];
			for(int i = 0 ; i < _materials.Length ; i++) {
				_startColor[i] = _materials[i].color;
			}
			float _t = 0;
			while(_t < 1) {
				for(int i = 0 ; i < _materials.Length ; i++) {
					// Only alpha moves; red, green and blue stay at each material's start values.
					_materials[i].color = Color.Lerp(_startColor[i], new Color(_startColor[i].r, _startColor[i].g, _startColor[i].b, _targetAlpha), _t);
				}
				_t += Time.deltaTime / _time;
				yield return null;
			}
			for(int i = 0 ; i < _materials.Length ; i++) {
				_materials[i].color = new Color(_startColor[i].r, _startColor[i].g, _startColor[i].b, _targetAlpha);
			}
			if (_targetAlpha == 1 && isChangeBlendMode) {
				for(int i = 0 ; i < _materials.Length ; i++) {
					ChangeRenderMode (_materials [i], BlendMode.Opaque);
				}
			}
		}

		/// <summary>
		/// Sets the blend factors, depth write, keywords and queue the Standard shader uses for
		/// each render mode. A material on another shader may ignore these properties.
		/// </summary>
		public static void ChangeRenderMode (Material _material, BlendMode blendMode) {
			switch (blendMode) {
			case BlendMode.Opaque:
				_material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
				_material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
				_material.SetInt("_ZWrite", 1);
				_material.DisableKeyword("_ALPHATEST_ON");
				_material.DisableKeyword("_ALPHABLEND_ON");
				_material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
				// -1 makes the material use its shader's own queue; 2450 below is the AlphaTest
				// queue and 3000 the Transparent queue.
				_material.renderQueue = -1;
				break;
			case BlendMode.Cutout:
				_material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
				_material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
				_material.SetInt("_ZWrite", 1);
				_material.EnableKeyword("_ALPHATEST_ON");
				_material.DisableKeyword("_ALPHABLEND_ON");
				_material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
				_material.renderQueue = 2450;
				break;
			case BlendMode.Fade:
				_material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
				_material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
				_material.SetInt("_ZWrite", 0);
				_material.DisableKeyword("_ALPHATEST_ON");
				_material.EnableKeyword("_ALPHABLEND_ON");
				_material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
				_material.renderQueue = 3000;
				break;
			case BlendMode.Transparent:
				// One with OneMinusSrcAlpha is premultiplied blending, matched by
				// _ALPHAPREMULTIPLY_ON.
				_material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
				_material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
				_material.SetInt("_ZWrite", 0);
				_material.DisableKeyword("_ALPHATEST_ON");
				_material.DisableKeyword("_ALPHABLEND_ON");
				_material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
				_material.renderQueue = 3000;
				break;
			}
		}
		#endregion

		#region Transform
		public static Coroutine ScaleObject(Transform _tr_toScale, Vector3 _targetScale, float _time) {
			return MasterScript.instance.StartCoroutine(ScaleObjectCoroutine(_tr_toScale, _targetScale, _time));
		}

		private static IEnumerator ScaleObjectCoroutine(Transform _obj, Vector3 _targetScale, float _time) {
			Vector3 _startScale = _obj.localScale;
			float _t = 0;
			while (_t < 1) {
				_obj.localScale = Vector3.Lerp (_startScale, _targetScale, _t);
				_t += Time.deltaTime / _time;
				yield return null;
			}
			_obj.localScale = _targetScale;
		}
		#endregion

		#region Liquid
		public static Coroutine ChangeLiquidLevel (LiquidVolumeAnimator _liquid,float _finalLelel, float _timeToChange) {
			return MasterScript.instance.StartCoroutine (ChangeLiquidLevelCoroutine (_liquid, _finalLelel, _timeToChange));
		}

		// Changes the liquid level over half a second, as a dropper's draw does
		public static Coroutine ChangeLiquidLevel (LiquidVolumeAnimator _liquid,float _finalLevel) {
			return ChangeLiquidLevel (_liquid, _finalLevel, 0.5f);
		}

		static IEnumerator ChangeLiquidLevelCoroutine (LiquidVolumeAnimator _liquid,float _finalLevel, float _timeToChange) {
			float _startLevel = _liquid.level;
			float _t = 0;
			while (_t < 1) {
				// Here _t advances before the write, so the first frame already moves. Because
				// Mathf.Lerp clamps _t, the final frame lands on the target without a snap. The
				// same holds for the color, canvas, transparent and opaque helpers below.
				_t += Time.deltaTime / _timeToChange;
				_liquid.level = Mathf.Lerp (_startLevel, _finalLevel, _t);
				yield return true;
			}
		}

		public static Coroutine ChangeLiquidColor (Material _liquidMaterial, Color _finalColor, float _timeToChange = 1f) {
			return MasterScript.instance.StartCoroutine (ChangeLiquidColorCoroutine (_liquidMaterial, _finalColor, _timeToChange));
		}

		static IEnumerator ChangeLiquidColorCoroutine (Material _liquidMaterial, Color _finalColor, float _timeToChange) {
			Color _startColor = _liquidMaterial.GetColor (shaderId_color);
			float _t = 0;
			while (_t < 1) {
				_t += Time.deltaTime / _timeToChange;
				Color _tempColor = Color.Lerp (_startColor, _finalColor, _t);
				_liquidMaterial.SetColor (shaderId_color, _tempColor);
				// _Color and _SColor get the same value, so both liquid colors change together.
				_liquidMaterial.SetColor (shaderId_sColor, _tempColor);

				yield return null;
			}
		}
		#endregion

		#region Alpha
		public static Coroutine MakeTransparent (MeshRenderer[] _mr, float _finalAlpha, float _timeToChange = 1f) {
			return MasterScript.instance.StartCoroutine (MakeTransparentCoroutine (_mr, _finalAlpha, _timeToChange));
		}
		static IEnumerator MakeTransparentCoroutine (MeshRenderer[] _mr, float _finalAlpha, float _timeToChange) {
			int _lengthOfMR = _mr.Length;
			Color[][] _startColor = new Color[_lengthOfMR][];
			Color[][] _endColor = new Color[_lengthOfMR][];

			for (int i = 0; i < _lengthOfMR; i++)
			{
				int _lengthOfMat = _mr[i].materials.Length;
				_startColor [i] = new Color[_lengthOfMat];
				_endColor [i] = new Color[_lengthOfMat];
				for (int j = 0; j < _lengthOfMat; j++)
				{
					_startColor [i][j] = _mr [i].materials [j].color;
					_endColor [i] [j] = _startColor [i] [j];
					_endColor [i] [j].a = _finalAlpha;
					// The blend state is set before the fade starts, so every intermediate alpha
					// is drawn blended.
					_mr [i].materials [j].SetFloat ("_Mode", 3);
					_mr [i].materials [j].SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
					_mr [i].materials [j].SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
					_mr [i].materials [j].SetInt ("_ZWrite", 0);
					_mr [i].materials [j].DisableKeyword ("_ALPHATEST_ON");
					_mr [i].materials [j].EnableKeyword ("_ALPHABLEND_ON");
					_mr [i].materials [j].DisableKeyword ("_ALPHAPREMULTIPLY_ON");
					_mr [i].materials [j].renderQueue = 3000;
				}
			}
	
			float _t = 0;
			while (_t < 1)
			{
				_t += Time.deltaTime / _timeToChange;
				for (int i = 0; i < _lengthOfMR; i++)
				{
					int _lengthOfMat = _mr [i].materials.Length;
					for (int j = 0; j < _lengthOfMat; j++)
					{
						// Color32.Lerp quantizes each step to 1/255 before SetColor converts it
						// back to Color.
						_mr [i].materials [j].SetColor (shaderId_color, Color32.Lerp (_startColor [i] [j], _endColor [i] [j], _t));
					}
				}
				yield return true;
			}
		}

		public static Coroutine MakeTransparent (Material[] _mat, float _finalAlpha, float _timeToChange = 1f) {
			return MasterScript.instance.StartCoroutine (MakeTransparentCoroutine (_mat, _finalAlpha, _timeToChange));
		}
		static IEnumerator MakeTransparentCoroutine (Material[] _mat, float _finalAlpha, float _timeToChange) {
			int _length = _mat.Length;
			Color[] _startColor = new Color[_length];
			Color[] _endColor = new Color[_length];

			for (int i = 0; i < _length; i++)
			{
				_startColor [i] = _mat [i].color;
				_endColor [i] = _startColor [i];
				_endColor [i].a = _finalAlpha;
				_mat [i].SetFloat ("_Mode", 3);
				_mat [i].SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
				_mat [i].SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
				_mat [i].SetInt ("_ZWrite", 0);
				_mat [i].DisableKeyword ("_ALPHATEST_ON");
				_mat [i].EnableKeyword ("_ALPHABLEND_ON");
				_mat [i].DisableKeyword ("_ALPHAPREMULTIPLY_ON");
				_mat [i].renderQueue = 3000;
			}
	
			float _t = 0;
			while (_t < 1)
			{
				_t += Time.deltaTime / _timeToChange;
				for (int i = 0; i < _length; i++)
				{
					_mat [i].SetColor (shaderId_color, Color32.Lerp (_startColor [i], _endColor [i],_t));
				}
				yield return true;
			}
		}
		public static void SetMaterialAlpha (Material _mat, float _alpha, string _property = "_Color") {
			// _property must exist on the material's shader; the default is _Color.
			Color _tempColor = _mat.GetColor (_property);
			_tempColor.a = _alpha;
			_mat.SetColor (_property, _tempColor);
			
		}
		//This function make it Opaque but if there is texture with the material so it might look bad.
		public static Coroutine MakeOpaque (MeshRenderer[] _mr, float _finalAlpha, float _timeToChange = 1f) {
			return MasterScript.instance.StartCoroutine (MakeOpaqueCoroutine (_mr, _finalAlpha, _timeToChange));
		}
		static IEnumerator MakeOpaqueCoroutine (MeshRenderer[] _mr, float _finalAlpha, float _timeToChange) {
			int _lengthOfMR = _mr.Length;
			Color[][] _startColor = new Color[_lengthOfMR][];
			Color[][] _endColor = new Color[_lengthOfMR][];

			for (int i = 0; i < _lengthOfMR; i++)
			{
				int _lengthOfMat = _mr[i].materials.Length;
				_startColor [i] = new Color[_lengthOfMat];
				_endColor [i] = new Color[_lengthOfMat];
				for (int j = 0; j < _lengthOfMat; j++)
				{
					_startColor [i][j] = _mr [i].materials [j].color;
					_endColor [i] [j] = _startColor [i] [j];
					_endColor [i] [j].a = _finalAlpha;
				}
			}
	
			float _t = 0;
			while (_t < 1)
			{
				_t += Time.deltaTime / _timeToChange;
				for (int i = 0; i < _lengthOfMR; i++)
				{
					int _lengthOfMat = _mr [i].materials.Length;
					for (int j = 0; j < _lengthOfMat; j++)
					{
						_mr [i].materials [j].SetColor (shaderId_color, Color32.Lerp (_startColor [i] [j], _endColor [i] [j], _t));
					}
				}
				yield return true;
			}
			for (int i = 0; i < _lengthOfMR; i++)
			{
				int _lengthOfMat = _mr [i].materials.Length;
				for (int j = 0; j < _lengthOfMat; j++)
				{
					// The blend state switches only after the fade ends, so the whole fade draws
					// in the material's current mode.
					_mr [i].materials [j].SetFloat ("_Mode", 0);
					_mr [i].materials [j].SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
					_mr [i].materials [j].SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
					_mr [i].materials [j].SetInt ("_ZWrite", 1);
					_mr [i].materials [j].DisableKeyword ("_ALPHABLEND_ON");
					_mr [i].materials [j].EnableKeyword ("_ALPHATEST_ON");
					_mr [i].materials [j].EnableKeyword ("_ALPHAPREMULTIPLY_ON");
					_mr [i].materials [j].renderQueue = 2000;
				}
			}
		}
		public static Coroutine MakeOpaque (Material[] _mat, float _finalAlpha, float _timeToChange = 1f) {
			return MasterScript.instance.StartCoroutine (MakeOpaqueCoroutine (_mat, _finalAlpha, _timeToChange));
		}
		static IEnumerator MakeOpaqueCoroutine (Material[] _mat, float _finalAlpha, float _timeToChange) {
			int _length = _mat.Length;
			Color[] _startColor = new Color[_length];
			Color[] _endColor = new Color[_length];

			for (int i = 0; i < _length; i++)
			{
				_startColor [i] = _mat [i].color;
				_endColor [i] = _startColor [i];
				_endColor [i].a = _finalAlpha;
			}
	
			float _t = 0;
			while (_t < 1)
			{
				_t += Time.deltaTime / _timeToChange;
				for (int i = 0; i < _length; i++)
				{
					_mat [i].SetColor (shaderId_color, Color32.Lerp (_startColor [i], _endColor [i],_t));
				}
				yield return true;
			}
			for (int i = 0; i < _length; i++)
			{
				_mat [i].SetFloat ("_Mode", 0);
				_mat [i].SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
				_mat [i].SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
				_mat [i].SetInt ("_ZWrite", 1);
				_mat [i].DisableKeyword ("_ALPHABLEND_ON");
				_mat [i].EnableKeyword ("_ALPHATEST_ON");
				_mat [i].EnableKeyword ("_ALPHAPREMULTIPLY_ON");
				_mat [i].renderQueue = 2000;
			}
		}
		#endregion
		public static Coroutine ChangeCanvasGroupAlpha (CanvasGroup _cg, float _targetAlpha, float _timetoChange) {
			return MasterScript.instance.StartCoroutine (ChangeCanvasGroupAlphaCoroutine (_cg, _targetAlpha, _timetoChange));
		}

		static IEnumerator ChangeCanvasGroupAlphaCoroutine (CanvasGroup _cg, float _targetAlpha, float _timetoChange) {
			float _startAlpha = _cg.alpha;
			float _t = 0;
			while (_t < 1) {
				_t += Time.deltaTime / _timetoChange;
				// Mathf.Lerp clamps _t, so the final frame sets exactly _targetAlpha.
				_cg.alpha = Mathf.Lerp (_startAlpha, _targetAlpha, _t);
				yield return null;
			}
		}
		#region Liqudmat
		//this function is to change the liquid's material properties.
		public static Coroutine ChangeLiqudMaterialProperties (MeshRenderer _targetMeshRenderer, Material _finalMaterial, float _timeToChange)
		{
			return MasterScript.instance.StartCoroutine (ChangeLiquidMaterialPropertiesCoroutine (_targetMeshRenderer, _finalMaterial, _timeToChange));
		}

		static IEnumerator ChangeLiquidMaterialPropertiesCoroutine (MeshRenderer _mr, Material _mat, float _timeToChange)
		{
			// Start values come from the renderer's own material instance and targets from _mat.
			// _mat is only read; the renderer keeps its material.
			Color _startColor = _mr.material.GetColor (shaderId_color);
			Color _endColor = _mat.GetColor (shaderId_color);
			Color _startSColor = _mr.material.GetColor (shaderId_sColor);
			Color _endSColor = _mat.GetColor (shaderId_sColor);
			float _startSurfaceFade = _mr.material.GetFloat (shaderId_surfaceFade);
			float _endSurfaceFade = _mat.GetFloat (shaderId_surfaceFade);
			float _startVolumeFade = _mr.material.GetFloat (shaderId_volumeFade);
			float _endVolumeFade = _mat.GetFloat (shaderId_volumeFade);
			float _startEmissionScalar = _mr.material.GetFloat (shaderId_emissionScalar);
			float _endEmissionScalar = _mat.GetFloat (shaderId_emissionScalar);
			float _t = 0;
			while (_t < 1)
			{
				_t += Time.deltaTime / _timeToChange;
				Color _tempColor = Color.Lerp (_startColor,_endColor,_t);
				Color _tempSColor = Color.Lerp (_startSColor,_endSColor,_t);
				float _tempSurfaceFade = Mathf.Lerp (_startSurfaceFade, _endSurfaceFade, _t);
				float _tempVolumeFade = Mathf.Lerp (_startVolumeFade, _endVolumeFade, _t);
				float _tempEmissionScalar = Mathf.Lerp (_startEmissionScalar, _endEmissionScalar, _t);

				_mr.material.SetColor (shaderId_color, _tempColor);
				_mr.material.SetColor (shaderId_sColor, _tempSColor);
				_mr.material.SetFloat (shaderId_surfaceFade, _tempSurfaceFade);
				_mr.material.SetFloat (shaderId_volumeFade, _tempVolumeFade);
				_mr.material.SetFloat (shaderId_emissionScalar, _tempEmissionScalar);

				yield return null;
			}
		}

		/// <summary>
		/// Instant form of ChangeLiqudMaterialProperties: copies the same five properties without
		/// swapping the material.
		/// </summary>
		public static void SetLiquidMaterialProperties (MeshRenderer _targetMeshRenderer, Material _finalMaterial) {
			_targetMeshRenderer.material.SetColor (shaderId_color, _finalMaterial.GetColor(shaderId_color));
			_targetMeshRenderer.material.SetColor (shaderId_sColor, _finalMaterial.GetColor(shaderId_sColor));
			_targetMeshRenderer.material.SetFloat (shaderId_surfaceFade, _finalMaterial.GetFloat(shaderId_surfaceFade));
			_targetMeshRenderer.material.SetFloat (shaderId_volumeFade, _finalMaterial.GetFloat(shaderId_volumeFade));
			_targetMeshRenderer.material.SetFloat (shaderId_emissionScalar, _finalMaterial.GetFloat(shaderId_emissionScalar));
		}
		#endregion


		/// <summary>
		/// Each axis is clamped on its own; expects _min no greater than _max on every axis.
		/// </summary>
		public static Vector3 Vector3Clamp (Vector3 _value, Vector3 _min, Vector3 _max) {
			_value.x = Mathf.Clamp (_value.x, _min.x, _max.x);
			_value.y = Mathf.Clamp (_value.y, _min.y, _max.y);
			_value.z = Mathf.Clamp (_value.z, _min.z, _max.z);
			return _value;
		}

		#region Animation
		public static void PauseAnimation (Animation _anim, string _animationName) {
			// Speed 0 freezes the state at its current time without stopping the clip.
			_anim [_animationName].speed = 0;
		}

		public static void ResumeAnimation (Animation _anim, string _animationName, float _speed = 1f) {
			_anim [_animationName].speed = _speed;
		}

		public static void PlayAnimation (Animation _anim, string _animName, float _speed = 1f) {
			// Rewinds to 0 so a clip that already ran plays again from the start.
			_anim [_animName].time = 0;
			_anim [_animName].speed = _speed;
			_anim.Play (_animName);
		}
		public static void PlayAnimationInReverse (Animation _anim, string _animName, float _speed = -1f) {
			_anim [_animName].speed = _speed;
			// Starts at the clip's end so the negative speed plays it backward toward 0.
			_anim [_animName].time = _anim [_animName].length;
			_anim.Play (_animName);
		}

		public static float GetAnimationLength (Animation _anim, string _animName) {
			return _anim [_animName].length;
		}

		public static void SetAnimationSpeed (Animation _anim, string _animName, float _speed) {
			_anim [_animName].speed = _speed;
		}
		#endregion

		#region Angles
		public static float GetAngle (Vector3 _point0, Vector3 _point1, Vector3 _point2)
		{
			// Angle at _point0 between the directions to _point1 and _point2, in degrees from 0 to
			// 180, never signed.
			return Vector3.Angle (_point0 - _point1, _point0 - _point2);
		}
		public static float ConvertAngleToRange0To360 (float _angle)
		{
			// C# % keeps the dividend's sign: -30 stays -30 here and then becomes 330, while 450
			// becomes 90. Results fall in [0, 360).
			_angle %= 360;
			if (_angle < 0)
			{
				_angle = 360 + _angle;
			}
			else if (_angle > 360)
				_angle -= 360;
			return _angle;

		}
		public static float GetRoundedTo(float _number, int _numberOfDecimalPlaces) 
		{
			// For example, 3.14159 with 2 places becomes 314.159, then 314, then 3.14 (the nearest
			// float). Mathf.RoundToInt rounds halves to even, so 0.125 gives 0.12. Zero or
			// negative places give a whole number.
			float _multiplier = 1f;
			for(int i = 0 ; i < _numberOfDecimalPlaces ; i++) {
				_multiplier *= 10;
			}
			_number *= _multiplier;
			_number = Mathf.RoundToInt (_number);
			_number /= _multiplier;
			return _number;
		}
		#endregion

		public static void ReloadScene () {
			// Reloads the active scene by name; static fields in this class keep their values
			// across the load.
			SceneManager.LoadScene (SceneManager.GetActiveScene ().name);
		}
	}
}
