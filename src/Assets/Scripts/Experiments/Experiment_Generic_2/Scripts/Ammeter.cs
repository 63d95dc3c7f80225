/*
 * Shows a number on a child TextMesh and animates it from the last shown value to each value
 * assigned to text. Each assignment stops the running animation first, so the latest value always
 * wins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ammeter : MonoBehaviour 
{
    private TextMesh txt3d_currentDisplay;

    private float previousValue;
    private IEnumerator coroutine_AmmeterText;

    public string text
    {
        get { return txt3d_currentDisplay.text; }
        set 
        {
            if(coroutine_AmmeterText != null)
            {
                StopCoroutine(coroutine_AmmeterText);
            }
            coroutine_AmmeterText = SetAmmterText(value);
            StartCoroutine(coroutine_AmmeterText);
        }
    }

    private void Start()
    {
        // Child index 1 must hold the TextMesh, and text must not be assigned before this has run.
        txt3d_currentDisplay = transform.GetChild(1).GetComponent<TextMesh>();
    }

    /// <summary>
    /// _t reaches 1 after 0.5 seconds. previousValue is both the Lerp start and its result, so the
    /// value eases in and lands exactly on the target. Each step is rounded to one decimal, so a
    /// target of 2.37 shows as 2.4.
    /// </summary>
    private IEnumerator SetAmmterText(string _str_presentValue)
    {
        float _presentValue = float.Parse(_str_presentValue);

        float _t = 0;

        while(_t < 1.0f)
        {
            _t += Time.deltaTime / 0.5f;

            previousValue = Mathf.Lerp(previousValue, _presentValue, _t);
            previousValue = Mathf.RoundToInt(previousValue * 10f) / 10f;
            txt3d_currentDisplay.text = previousValue.ToString();
            yield return null;
        }
    }
}
