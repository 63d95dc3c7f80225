/*
 * Shows a number on the TextMesh of child 0 and animates it toward each value assigned to text.
 * When isMilliMeter is set, the value is multiplied by 1000 first. Each assignment stops the
 * running animation and starts a new one from the value last shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DigitalMeter : MonoBehaviour 
{
    private TextMesh txt3d_displayValue;

    private float previousValue;
    private IEnumerator coroutine_MeterText;
    
    public bool isMilliMeter;

    public string text
    {
        get { return txt3d_displayValue.text; }
        set 
        {
            if(coroutine_MeterText != null)
            {
                StopCoroutine(coroutine_MeterText);
            }
            coroutine_MeterText = SetMeterText(value);
            StartCoroutine(coroutine_MeterText);
        }
    }

    private void Awake()
    {
        // Found in Awake, so other objects can assign text from their own Start methods.
        txt3d_displayValue = transform.GetChild(0).GetComponent<TextMesh>();
    }

    private IEnumerator SetMeterText(string _str_presentValue)
    {
        float _presentValue = float.Parse(_str_presentValue);

        if(isMilliMeter)
        {
            // A value of 0.01537 becomes 15.37 and, after rounding to one decimal, shows as 15.4.
            _presentValue *= 1000;
        }

        float _t = 0;

        while(_t < 1.0f)
        {
            // _t reaches 1 after 0.5 seconds, and at that point the Lerp yields the target
            // exactly.
            _t += Time.deltaTime / 0.5f;

            previousValue = Mathf.Lerp(previousValue, _presentValue, _t);
            previousValue = Mathf.RoundToInt(previousValue * 10f) / 10f;
            txt3d_displayValue.text = previousValue.ToString();
            yield return null;
        }
    }
}
