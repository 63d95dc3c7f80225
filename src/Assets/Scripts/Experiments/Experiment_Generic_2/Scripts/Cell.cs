/*
 * Flips a battery model, the child named "Cell", between two orientations: it lifts, turns for
 * about a second, then drops, optionally running a callback afterwards. The serialized
 * rotateBattery flag picks the starting orientation. isBatteryRotate starts false either way and
 * toggles on each flip, so it records flips since Start rather than the orientation itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class Cell : MonoBehaviour 
{
    private Transform tr_battery;

    [SerializeField]
    private bool rotateBattery;
    private bool isBatteryRotate;

    private void Start()
    {
        tr_battery = transform.Find("Cell");
        if(!rotateBattery)
        {
            // These two Euler orientations are the only ones the flip coroutine alternates
            // between.
            tr_battery.localRotation = Quaternion.Euler(90, -90, -90);
        }
        else
        {
            tr_battery.localRotation = Quaternion.Euler(270, -90, -90);
        }
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    public bool RotateBattery()
    {
        StartCoroutine(RotateBatteryCoroutine(null));
        // Read before the coroutine reaches its toggle, so the negation already reports the state
        // the flip will leave.
        return !isBatteryRotate;
    }

    public bool RotateBattery(Action _function)
    {
        StartCoroutine(RotateBatteryCoroutine(_function));
        return !isBatteryRotate;
    }

    private IEnumerator RotateBatteryCoroutine(Action _function)
    {
        float _liftAmount = 0.35f;

        // Lifts by 0.35 over 0.3 seconds. The wait below matches that duration, so the turn starts
        // once the lift has ended.
        Utilities.MoveTowards(tr_battery, new Vector3(tr_battery.position.x, tr_battery.position.y + _liftAmount, tr_battery.position.z), 0.3f, Ease.Linear);

        yield return new WaitForSeconds(0.3f);

        Quaternion _startRotation = tr_battery.localRotation;
        // Picks whichever of the two orientations is farther from the current rotation, so every
        // call turns to the other one.
        Quaternion _endRotation = Quaternion.Angle(_startRotation, Quaternion.Euler(90, -90, -90)) < Quaternion.Angle(_startRotation, Quaternion.Euler(270, -90, -90))? Quaternion.Euler(270, -90, -90) : Quaternion.Euler(90, -90, -90);

        isBatteryRotate = !isBatteryRotate; //changed here so that we can get the opposite value on calling RotateBattery because of delay in coroutine
        float _t = 0f;
        // _t grows by frame time, so the turn lasts about one second. The last Lerp inside the
        // loop always uses a _t below 1, which is why the assignment after the loop is what
        // reaches the end rotation.
        while(_t < 1.0f)
        {
            tr_battery.localRotation = Quaternion.Lerp(_startRotation, _endRotation, _t);
            _t += Time.deltaTime;
            yield return null;
        }

        tr_battery.localRotation = _endRotation;

        Utilities.MoveTowards(tr_battery, new Vector3(tr_battery.position.x, tr_battery.position.y - _liftAmount, tr_battery.position.z), 0.3f, Ease.Linear);

        // The callback runs 0.3 seconds after the drop starts, once it has finished. Without a
        // callback the coroutine ends without waiting.
        if(_function != null)
        {
            yield return new WaitForSeconds(0.3f);
            _function();
        }
    }

    public void DisableCellRendering()
    {
        transform.GetChild(0).GetComponent<Renderer>().enabled = false;  
        transform.GetChild(1).GetComponent<Renderer>().enabled = false;

        // Children 0 and 1 must have Renderers; a third child is toggled only when present.
        if(transform.childCount > 2)
        {
            transform.GetChild(2).GetComponent<Renderer>().enabled = false;
        }
    }

    public void EnableCellRendering()
    {
        transform.GetChild(0).GetComponent<Renderer>().enabled = true;  
        transform.GetChild(1).GetComponent<Renderer>().enabled = true;

        if(transform.childCount > 2)
        {
            transform.GetChild(2).GetComponent<Renderer>().enabled = true;
        }
    }
}
