/*
 * Shows a temperature as a fill gauge, with a colour that shifts with the fill and a rounded
 * number label. The bubble either follows a target transform or sits at a fixed anchored position.
 * Every assignment to the temperature property redraws through SetTemperature. ChangeTemperature
 * animates the value on MasterScript.instance, popping the bubble in first if it is hidden and
 * optionally hiding it a second after arriving. Reset stops that animation, hides the bubble and
 * restores the starting temperature.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TemperatureBubble : PelmeLix.Parameters
{
    /// <summary>
    /// A null tr_followTarget places the bubble at vec3_initialPosition. Otherwise vec3_offset is
    /// handed to FollowTarget.
    /// </summary>
    public class TemperatureBubbleData
    {
        public string nameKey;
        public string tab;
        public Transform tr_followTarget;
        public Vector3 vec3_initialPosition;
        public Vector3 vec3_offset;
        public float minTemperature;
        public float maxTemperature;
        public float initialTemperature;
        public float scaleFactor;

        public TemperatureBubbleData(string _tab, string _nameKey, float _minTemperature, float _maximumTemperature, float _initialTemperature, Vector3 _initialPosition, Transform _followTarget, Vector3 _offset, float _scaleFactor)
        {
            tab = _tab;
            nameKey = _nameKey;
            minTemperature = _minTemperature;
            maxTemperature = _maximumTemperature;
            initialTemperature = _initialTemperature;
            vec3_initialPosition = _initialPosition;
            tr_followTarget = _followTarget;
            vec3_offset = _offset;
            scaleFactor = _scaleFactor;
        }
    }
    private float initialTemperature;
    private float currentTemperature;
    private float minTemperature;
    private float maxTemperature;

    private LocalizedText localizedText;
    private Image img_fluid;
    private float scaleFactor;

    private IEnumerator changeTemperatureCoroutine;

    public TemperatureBubble(TemperatureBubbleData _temperatureBubbleData, Transform _transform)
    {
        transform = _transform;
        nameKey = _temperatureBubbleData.nameKey;
        minTemperature = _temperatureBubbleData.minTemperature;
        maxTemperature = _temperatureBubbleData.maxTemperature;

        // The fill image, label and range are resolved before the first temperature assignment,
        // because that setter draws with them at once.
        localizedText = transform.Find("DisplayText").GetComponent<LocalizedText>();
        img_fluid = transform.Find("Icon/Fluid").GetComponent<Image>();

        temperature = _temperatureBubbleData.initialTemperature;
        initialTemperature = _temperatureBubbleData.initialTemperature;
        scaleFactor = _temperatureBubbleData.scaleFactor;
        transform.localScale = new Vector3(scaleFactor, scaleFactor, 1);


        if (_temperatureBubbleData.tr_followTarget != null)
        {
            transform.GetComponent<FollowTarget>().SetFollowTarget(_temperatureBubbleData.tr_followTarget, _temperatureBubbleData.vec3_offset);
            transform.GetComponent<FollowTarget>().enabled = true;
        }
        else
        {
            transform.GetComponent<RectTransform>().anchoredPosition = _temperatureBubbleData.vec3_initialPosition;
        }
    }

    public float temperature
    {
        get { return currentTemperature; }
        set
        {
            currentTemperature = value;
            SetTemperature();
        }
    }

    public override void SetTextSize(float _fontSize)
    {

    }

    public override void SetColorGroup(PelmeLix.ColorGroups _colorGroup)
    {
    }

    /// <summary>
    /// Only one animation runs at a time: the previous iterator is stopped before the new one is
    /// stored and started.
    /// </summary>
    public void ChangeTemperature(float _targetTemperature, float _time, bool _autoDisable = true)
    {
        if(changeTemperatureCoroutine != null)
        {
            MasterScript.instance.StopCoroutine(changeTemperatureCoroutine);
        }
        changeTemperatureCoroutine = ChangeTemperatureCoroutine(_targetTemperature, _time, _autoDisable);
        MasterScript.instance.StartCoroutine(changeTemperatureCoroutine);
    }

    /// <summary>
    /// The fill comes from GetLinearValue, mapping minTemperature to maxTemperature onto 0 to 1.
    /// The colour is then chosen by fill band: fixed below 0.15, a per-channel blend from 0.15 to
    /// 0.40, and another blend from 0.40 up. Each blend starts at the colour the band below ends
    /// on: (116, 208, 255) at 0.15 and (255, 215, 83) at 0.40.
    /// </summary>
    private void SetTemperature()
    {
        img_fluid.fillAmount = GetLinearValue(minTemperature, maxTemperature, 0, 1, temperature);

        #region Color32.Lerp
        float fillAmount = img_fluid.fillAmount;
        if (img_fluid.fillAmount < 0.15f)
        {
            img_fluid.color = new Color32(116, 208, 255, 255);
        }
        else if (img_fluid.fillAmount >= 0.15f && img_fluid.fillAmount < 0.40f)
        {
            byte valueRed = (byte)GetLinearValue(0.15f, 0.40f, 116, 255, fillAmount);
            byte valueGreen = (byte)GetLinearValue(0.15f, 0.40f, 208, 215, fillAmount);
            byte valueBlue = (byte)GetLinearValue(0.15f, 0.40f, 255, 83, fillAmount);
            img_fluid.color = new Color32(valueRed, valueGreen, valueBlue, 255);
        }
        else if (img_fluid.fillAmount >= 0.40f)
        {
            byte valueRed = (byte)GetLinearValue(0.4f, 1, 255, 252, fillAmount);
            byte valueGreen = (byte)GetLinearValue(0.4f, 1, 215, 46, fillAmount);
            byte valueBlue = (byte)GetLinearValue(0.4f, 1, 83, 0, fillAmount);
            img_fluid.color = new Color32(valueRed, valueGreen, valueBlue, 255);
        }
        #endregion

        // The label shows the temperature rounded to a whole number (36.6 shows as 37), followed
        // by the degree-Celsius suffix.
        localizedText.SetValueWithUnits(Mathf.Round(temperature), " <sup>o</sup>C");
    }

    private void SetTemperature2()
    {
        img_fluid.fillAmount = GetLinearValue(minTemperature, maxTemperature, 0, 1, temperature);
        img_fluid.color = Color32.Lerp(new Color32(4, 232, 255, 255), new Color32(255, 66, 93, 255), img_fluid.fillAmount);

        localizedText.SetValueWithUnits(Mathf.Round(temperature), " <sup>o</sup>C");
    }

    private IEnumerator ChangeTemperatureCoroutine(float _targetTemperature, float _time, bool _autoDisable, PelmeLix.Ease _ease = PelmeLix.Ease.Linear)
    {
        // A hidden bubble is popped in first. The 0.2 s wait matches its three scale steps of 0.1,
        // 0.05 and 0.05 s.
        if (transform.gameObject.activeSelf == false)
        {
            MasterScript.instance.StartCoroutine(EnableTransition());
            yield return new WaitForSeconds(0.2f);
        }

        float _startTemperature = temperature;
        float _t = 0;

        while (_t < 1)
        {
            // In uses 1 - cos(t·π/2) and Out uses sin(t·π/2); at t = 0.5 they give about 0.29 and
            // 0.71. ChangeTemperature passes no ease, so its runs are linear.
            float _easeT = _t;
            if (_ease == PelmeLix.Ease.In)
            {
                _easeT = 1 - Mathf.Cos(_t * Mathf.PI * 0.5f);
            }
            else if (_ease == PelmeLix.Ease.Out)
            {
                _easeT = Mathf.Sin(_t * Mathf.PI * 0.5f);
            }
            else
            {
                _easeT = _t;
            }
            temperature = Mathf.Lerp(_startTemperature, _targetTemperature, _easeT);
            // Progress grows by frame time divided by the duration. A duration of 0 makes the step
            // infinite, so the loop ends after one frame.
            _t += Time.deltaTime / _time;
            yield return null;
        }
        // The loop stops before progress lands exactly on 1, so the target is assigned here.
        temperature = _targetTemperature;

        // With auto-disable, the bubble holds the target for one second and then shrinks away.
        if (_autoDisable)
        {
            yield return new WaitForSeconds(1);
            Disable();
        }
    }

    /// <summary>
    /// The temperature is drawn before the pop-in starts, so the bubble appears showing the new
    /// value.
    /// </summary>
    public void Enable(float _temperature = 0)
    {
        temperature = _temperature;
        MasterScript.instance.StartCoroutine(EnableTransition());
    }

    /// <summary>
    /// Pops to 1.1, 0.9 and then 1 times scaleFactor over 0.1, 0.05 and 0.05 s. For example, a
    /// factor of 0.5 gives 0.55, 0.45 and 0.5.
    /// </summary>
    private IEnumerator EnableTransition()
    {
        transform.gameObject.SetActive(true);

        float _scale = 1.1f * scaleFactor;
        PelmeLix.Utilities.ScaleObject(transform, new Vector3(_scale, _scale, 1), 0.1f);
        yield return new WaitForSeconds(0.1f);

        _scale = 0.9f * scaleFactor;
        PelmeLix.Utilities.ScaleObject(transform, new Vector3(_scale, _scale, 1), 0.05f);
        yield return new WaitForSeconds(0.05f);

        _scale = 1 * scaleFactor;
        PelmeLix.Utilities.ScaleObject(transform, new Vector3(_scale, _scale, 1), 0.05f);
    }

    public void Disable()
    {
        MasterScript.instance.StartCoroutine(DisableTransition());
    }

    private IEnumerator DisableTransition()
    {
        PelmeLix.Utilities.ScaleObject(transform, new Vector3(0, 0, 0), 0.15f);
        yield return new WaitForSeconds(0.15f);

        transform.gameObject.SetActive(false);
    }

    /// <summary>
    /// The running change is stopped first, so it cannot overwrite the restored temperature or show
    /// the bubble again.
    /// </summary>
    public void Reset()
    {
        if (changeTemperatureCoroutine != null)
        {
            MasterScript.instance.StopCoroutine(changeTemperatureCoroutine);
        }

        Disable();
        temperature = initialTemperature;
    }
}
