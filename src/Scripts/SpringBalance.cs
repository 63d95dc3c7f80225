using System.Collections;
using UnityEngine;
using PelmeLix;

// A spring balance of the scene: SetWeight moves its pointer along the scale, from the zero mark to the
// full-scale mark, over a time (eased out, as a hung weight settles; linear, as a steady pull).
public class SpringBalance : MonoBehaviour
{
    [SerializeField] Transform tr_pointer;
    [SerializeField] float maxWeight = 10f;
    [SerializeField] Vector3 vec_pointerPositionForZero = Vector3.zero;
    [SerializeField] Vector3 vec_pointerPositionForMax = new Vector3(0f, -1f, 0f);

    private float weight;
    private Coroutine setWeightCoroutine;

    public void SetWeight(float _weight, float _time = 0.5f, bool _isLinear = false)
    {
        if (setWeightCoroutine != null)
            StopCoroutine(setWeightCoroutine);

        setWeightCoroutine = StartCoroutine(SetWeightCoroutine(_weight, _time, _isLinear ? Ease.Linear : Ease.Out));
    }

    private IEnumerator SetWeightCoroutine(float _targetWeight, float _time, Ease _ease)
    {
        float _startWeight = weight;
        float _t = 0;

        while (_t < 1)
        {
            float _easeT = _ease == Ease.Out ? Mathf.Sin(_t * Mathf.PI * 0.5f) : _t;
            ShowWeight(Mathf.Lerp(_startWeight, _targetWeight, _easeT));
            _t += Time.deltaTime / _time;
            yield return null;
        }
        ShowWeight(_targetWeight);
    }

    private void ShowWeight(float _weight)
    {
        weight = _weight;
        tr_pointer.localPosition = Vector3.Lerp(vec_pointerPositionForZero, vec_pointerPositionForMax, Mathf.Clamp(_weight, 0f, maxWeight) / maxWeight);
    }
}
