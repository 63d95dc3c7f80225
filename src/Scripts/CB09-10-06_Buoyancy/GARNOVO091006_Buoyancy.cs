/*
 * Runs a buoyancy demo that shows one of several objects at a time and drops it into a liquid.
 * Start first collects each object's Animation, Rigidbody and floating-object components into
 * arrays that run parallel to tr_objects and go_objectLabels. It then builds a simulation tab with
 * an object toggle group and "drop" and "next" world-space buttons, and listens for UIManager
 * parameter changes. Choosing an object swaps the active object and its label and re-arms the
 * liquid. Drop plays the placing animation and then releases the object on a chain of timed Invoke
 * calls, while Next writes the following index into the toggle selection.
 */
using PelmeLix;
using UnityEngine;
using System.Collections.Generic;

public class GARNOVO091006_Buoyancy : MonoBehaviour
{
    #region UI

    [Header("UI")]

    [SerializeField]
    private Transform tr_dropButtonRef;

    #endregion

    #region Tumbler

    [Header("Tumbler")]

    [SerializeField]
    private Transform tr_tumbler;

    [SerializeField]
    private GARNOVO091006_Liquid scr_liquid;

    #endregion

    #region Objects

    [Header("Objects")]

    [SerializeField]
    private Transform[] tr_objects;

    [SerializeField]
    private GameObject[] go_objectLabels;

    #endregion

    #region Private Varaiables

    private string str_simulation = "simulation";
    private string str_drop = "drop";
    private string str_next = "next";
    private string str_object = "object";

    /// <summary>
    /// The toggle's selected index is used directly as an index into tr_objects and the other
    /// arrays, so this order must match the inspector order of the objects.
    /// </summary>
    private List<string> ls_objects = new List<string> { "iron", "cork", "bottle" };
    private ParameterData parameterData;

    private Animation[] anim_placeObjects;
    private Rigidbody[] rb_objects;
    private GARNOVO091006_FloatingObject[] scr_floatingObjects;

    /// <summary>
    /// Shared index into every per-object array; it starts at 0, which matches
    /// DisableAllObjectsExceptFirst leaving only element 0 active.
    /// </summary>
    private short currentObject;

    #endregion

    #region Unity Functions

    private void Start()
    {
        GetReferences();

        CreateUI();

        SetInitialParameters();

        SubscribeEvents();
    }

    /// <summary>
    /// All three arrays are sized from tr_objects, and an object lacking one of the components
    /// leaves a null entry at its index.
    /// </summary>
    private void GetReferences()
    {
        int _numberOfObjects = tr_objects.Length;
        anim_placeObjects = new Animation[_numberOfObjects];
        rb_objects = new Rigidbody[_numberOfObjects];
        scr_floatingObjects = new GARNOVO091006_FloatingObject[_numberOfObjects];

        for (int i = 0; i < _numberOfObjects; i++)
        {
            anim_placeObjects[i] = tr_objects[i].GetComponent<Animation>();
            rb_objects[i] = tr_objects[i].GetComponent<Rigidbody>();
            scr_floatingObjects[i] = tr_objects[i].GetComponent<GARNOVO091006_FloatingObject>();
        }
    }

    private void CreateUI()
    {
        UIManager.AddTab(str_simulation);
        UIManager.AddToggleGroup(str_simulation, str_object, ls_objects);
        UIManager.AddWorldSpaceButton(str_simulation, str_drop, tr_dropButtonRef, new Vector3(0.4f, 0.6f, 0.0f), null);
        UIManager.AddWorldSpaceButton(str_simulation, str_next, tr_tumbler, new Vector3(0.0f, 1.0f, 0.0f), null);

        // Read after the controls are added; the later lookups by str_drop, str_next and
        // str_object all go through this object.
        parameterData = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        HideButton(str_next);
        DisableAllObjectsExceptFirst();
        // The first object starts out not draggable, and EnableDragging turns dragging on only
        // after a drop.
        scr_floatingObjects[currentObject].SetDraggingTo(false);
    }

    /// <summary>
    /// Expects go_objectLabels to have at least as many entries as tr_objects.
    /// </summary>
    private void DisableAllObjectsExceptFirst()
    {
        int _objectCount = tr_objects.Length;

        tr_objects[0].gameObject.SetActive(true);
        go_objectLabels[0].gameObject.SetActive(true);

        for (int i = 1; i < _objectCount; i++)
        {
            tr_objects[i].gameObject.SetActive(false);
            go_objectLabels[i].SetActive(false);
        }
    }

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    #endregion

    #region UI Event Handling

    private void OnParameterChange(string _parameter)
    {
        if (_parameter == str_object)
        {
            OnObjectChange();
        }
        else if (_parameter == str_drop)
        {
            OnDrop();
        }
        else if (_parameter == str_next)
        {
            OnNext();
        }
    }

    private void OnObjectChange()
    {
        // Cancels any pending DropObject, ShowTip, EnableDragging or ShowNextButton from an
        // earlier drop, because they read currentObject when they run and would otherwise act on
        // the newly chosen object.
        CancelInvoke();
        HideButton(str_next);

        anim_placeObjects[currentObject].Stop();

        tr_objects[currentObject].gameObject.SetActive(false);
        go_objectLabels[currentObject].SetActive(false);

        // Re-enabling the new object makes its floating-object script restore its starting pose in
        // OnEnable.
        currentObject = (short)parameterData.toggleGroup[str_object].selected;

        tr_objects[currentObject].gameObject.SetActive(true);
        go_objectLabels[currentObject].SetActive(true);

        // Clears the liquid's played flag so the splash can fire again for this object.
        scr_liquid.Reset();
        ShowButton(str_drop);
    }

    private void OnDrop()
    {
        HideButton(str_drop);
        go_objectLabels[currentObject].SetActive(false);
        anim_placeObjects[currentObject].Play();
        // Invoke looks the method up by its name string, so renaming DropObject silently breaks
        // the sequence. The drop happens 1.5 s after the animation starts.
        Invoke("DropObject", 1.5f);
    }

    private void DropObject()
    {
        // Turning off isKinematic hands the object to physics, and the floating-object Update then
        // applies buoyancy each frame.
        rb_objects[currentObject].isKinematic = false;
        // These delays count from the release: the tip appears at +1 s, dragging at +1.2 s and the
        // Next button at +2 s, which is 2.5, 2.7 and 3.5 s after the Drop click.
        Invoke("ShowTip", 1f);
        Invoke("EnableDragging", 1.2f);
        Invoke("ShowNextButton", 2f);
    }

    private void ShowTip()
    {
        // Tips are numbered from 1, so object index 0 shows tip 1.
        UIManager.ShowTip(currentObject + 1);
    }

    private void EnableDragging()
    {
        scr_floatingObjects[currentObject].SetDraggingTo(true);
    }

    private void ShowNextButton()
    {
        ShowButton(str_next);
    }

    private void OnNext()
    {
        HideButton(str_next);
        // Wraps to the first object. With 3 objects and currentObject 2, the result is 3 % 3 = 0.
        short _selected = (short)(currentObject + 1);
        _selected %= (short)tr_objects.Length;
        parameterData.toggleGroup[str_object].selected = _selected;
    }

    #endregion

    #region Utility Functions

    private void ShowButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

    private void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }

    #endregion
}
