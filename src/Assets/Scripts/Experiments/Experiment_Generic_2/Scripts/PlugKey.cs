/*
 * Raises and lowers the child named "Key" by keyLiftAmount to show a plug key being inserted or
 * removed, with an optional callback once the motion ends. Each move is relative to the current
 * height. isPluggedIn changes only after the 0.3-second motion has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class PlugKey : MonoBehaviour 
{
    private bool isPluggedIn;
    private Transform tr_key;
    public float keyLiftAmount = 0.25f;

    public bool isDefaultOn;

    private void Awake()
    {
        tr_key = transform.Find("Key");

        // A default-on key keeps its scene height, and any other is lifted at once. isPluggedIn
        // starts false in both cases.
        if(isDefaultOn)
        {
           tr_key.position = new Vector3(tr_key.position.x, tr_key.position.y, tr_key.position.z); 
        }
        else
        {
            tr_key.position = new Vector3(tr_key.position.x, tr_key.position.y + keyLiftAmount, tr_key.position.z);
        }
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Each call lowers the key from its current height, so two calls without RemoveKey in between
    /// lower it twice.
    /// </summary>
    public void PlaceKey()
    {
        StartCoroutine(PlaceKeyCoroutine(null));
    }

    public void PlaceKey(Action _function)
    {
        StartCoroutine(PlaceKeyCoroutine(_function));
    }

    private IEnumerator PlaceKeyCoroutine(Action _function)
    {
        Utilities.MoveTowards(tr_key, new Vector3(tr_key.position.x, tr_key.position.y - keyLiftAmount, tr_key.position.z), 0.3f, Ease.Linear);

        // Matches the 0.3-second move, so the flag and the callback both follow the end of the
        // motion.
        yield return new WaitForSeconds(0.3f);

        isPluggedIn = true;

        if(_function != null)
        {
            _function();
        }
    }

    public void RemoveKey()
    {
        StartCoroutine(RemoveKeyCoroutine(null));
    }

    public void RemoveKey(Action _function)
    {
        StartCoroutine(RemoveKeyCoroutine(_function));
    }

    private IEnumerator RemoveKeyCoroutine(Action _function)
    {
        Utilities.MoveTowards(tr_key, new Vector3(tr_key.position.x, tr_key.position.y + keyLiftAmount, tr_key.position.z), 0.3f, Ease.Linear);

        yield return new WaitForSeconds(0.3f);

        isPluggedIn = false;

        if(_function != null)
        {
            _function();
        }
    }

    public void ResetKey()
    {
        if(isPluggedIn)
        {
            // Snaps up instantly without animation, and only after a finished placement, undoing
            // exactly one lowering.
            tr_key.position = new Vector3(tr_key.position.x, tr_key.position.y + keyLiftAmount, tr_key.position.z);
        }
        isPluggedIn = false;
    }
}
