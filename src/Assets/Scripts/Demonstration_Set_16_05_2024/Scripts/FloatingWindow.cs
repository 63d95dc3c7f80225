/*
 * Shows a sprite as a draggable, resizable window, driving the RectTransform, Image and
 * EventTrigger of an existing UI object described by a FloatingWindowData. The constructor fits
 * the sprite to a small starting size, saves that size and the position for Reset, and hooks up
 * pointer events. A press decides the mode for the whole gesture. Pressing inside the first child,
 * the resize handle, makes drags grow or shrink the window in fixed steps; pressing elsewhere
 * makes drags move it. CameraManager.isManualRotationNeeded is cleared from press to release, and
 * Enable and Disable play scale animations.
 */
using PelmeLix;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UIController;

public class FloatingWindow : Parameters
{
    /// <summary>
    /// Ratio of screen width to 800, used to turn the window's sizeDelta into screen pixels when a
    /// move is clamped; a 1600-pixel-wide screen gives 2.
    /// </summary>
    private float screenMultiplyer;
    private RectTransform tr_mainImage;
    private RectTransform tr_resizeButton;
    /// <summary>
    /// Pointer position at the press, then after each resize drag event, so the next event's
    /// direction is measured from the previous one.
    /// </summary>
    private Vector2 initialPointerPosition;
    /// <summary>
    /// Offset from the pointer to the window position, taken at the press and added back while
    /// moving, so the window keeps its grip point instead of jumping to the pointer.
    /// </summary>
    private Vector2 pointerPositionDifference;
    private Vector2 imageSize;
    /// <summary>
    /// One resize step per drag event, 2.5% of the fitted size, so width and height change in the
    /// same proportion.
    /// </summary>
    private Vector2 imageResizeRate;
    /// <summary>
    /// True only between a press on the resize handle and the next release; it picks resize over
    /// move in OnDrag and keeps the handle shown on pointer exit.
    /// </summary>
    private bool resizeImage;

    private Vector2 backupPosition;
    private Vector2 backupSize;

    public FloatingWindow(FloatingWindowData _floatingWindowData, Transform _transform)
    {
        this.nameKey = _floatingWindowData.nameKey;
        this.transform = _transform;
        transform.gameObject.SetActive(_floatingWindowData.isEnabled);
        screenMultiplyer = Screen.width / 800f;
        tr_mainImage = transform.GetComponent<RectTransform>();
        // The first child is taken as the resize handle, so it must stay at index 0 under the
        // window object.
        tr_resizeButton = transform.GetChild(0).GetComponent<RectTransform>();
        SetInitialImage(_floatingWindowData.displayImage);
        SetupEvents();
    }

    private void SetInitialImage(Sprite _image)
    {
        transform.GetComponent<Image>().sprite = _image;
        Vector2 size = new Vector2(transform.GetComponent<Image>().preferredWidth, transform.GetComponent<Image>().preferredHeight);
        // Scales by 0.75 until the height is at most 100, keeping the aspect ratio; a 400 by 300
        // sprite takes four steps to about 126.6 by 94.9. A zero height skips the loop.
        while (size.y > 100f)
        {
            size *= 0.75f;
        }
        tr_mainImage.sizeDelta = size;
        imageSize = size;
        imageResizeRate = size * 0.025f;

        // Saved every time the initial fit runs; Reset returns to these values.
        backupPosition = transform.position;
        backupSize = imageSize;
    }

    public void SetImage(Sprite _image)
    {
        // A window whose fitted width is still zero, such as one created without a sprite, gets
        // the full initial fit instead of the aspect match below.
        if (imageSize.x <= 0f)
        {
            SetInitialImage(_image);
            return;
        }
        transform.GetComponent<Image>().sprite = _image;
        Vector2 size = new Vector2(transform.GetComponent<Image>().preferredWidth, transform.GetComponent<Image>().preferredHeight);

        // Keeps the current width and takes the height from the new sprite's aspect ratio: a width
        // of 150 and a 200 by 100 sprite give 150 by 75. The resize step and the Reset values are
        // left as they were.
        float ratio = (size.y / size.x) * imageSize.x;
        size.x = imageSize.x;
        size.y = ratio;

        tr_mainImage.sizeDelta = size;
        imageSize = size;
    }

    private void SetupEvents()
    {
        //Drag Event Trigger
        EventTrigger.Entry eventTrigger_PointerDrag = new EventTrigger.Entry();
        eventTrigger_PointerDrag.eventID = EventTriggerType.Drag;
        eventTrigger_PointerDrag.callback.AddListener((eventdata) => { OnDrag(); });
        // Each entry goes into the EventTrigger on the window object, which must exist; calling
        // this a second time would register every handler twice.
        transform.GetComponent<EventTrigger>().triggers.Add(eventTrigger_PointerDrag);

        //OnPointerDown Event Trigger
        EventTrigger.Entry eventTrigger_PointerDown = new EventTrigger.Entry();
        eventTrigger_PointerDown.eventID = EventTriggerType.PointerDown;
        eventTrigger_PointerDown.callback.AddListener((eventdata) => { OnPointerDown(); });
        transform.GetComponent<EventTrigger>().triggers.Add(eventTrigger_PointerDown);

        //OnPointerUp Event Trigger
        EventTrigger.Entry eventTrigger_PointerUp = new EventTrigger.Entry();
        eventTrigger_PointerUp.eventID = EventTriggerType.PointerUp;
        eventTrigger_PointerUp.callback.AddListener((eventdata) => { OnPointerUp(); });
        transform.GetComponent<EventTrigger>().triggers.Add(eventTrigger_PointerUp);

        //OnPointerEnter Event Trigger
        EventTrigger.Entry eventTrigger_PointerEnter = new EventTrigger.Entry();
        eventTrigger_PointerEnter.eventID = EventTriggerType.PointerEnter;
        eventTrigger_PointerEnter.callback.AddListener((eventdata) => { OnPointerEnter(); });
        transform.GetComponent<EventTrigger>().triggers.Add(eventTrigger_PointerEnter);

        //OnPointerExit Event Trigger
        EventTrigger.Entry eventTrigger_PointerExit = new EventTrigger.Entry();
        eventTrigger_PointerExit.eventID = EventTriggerType.PointerExit;
        eventTrigger_PointerExit.callback.AddListener((eventdata) => { OnPointerExit(); });
        transform.GetComponent<EventTrigger>().triggers.Add(eventTrigger_PointerExit);
    }

    private void OnPointerEnter()
    {
        // Hovering over the window shows the resize handle.
        tr_resizeButton.gameObject.SetActive(true);
    }

    private void OnPointerExit()
    {
        // During a resize gesture the handle stays shown even when the pointer leaves the window.
        if (!resizeImage)
        {
            tr_resizeButton.gameObject.SetActive(false);
        }
    }

    private void OnPointerDown()
    {
        // Cleared here and set back in OnPointerUp, so it covers the whole gesture.
        CameraManager.isManualRotationNeeded = false;
        initialPointerPosition = Input.mousePosition;
        pointerPositionDifference = new Vector2(transform.position.x - initialPointerPosition.x, transform.position.y - initialPointerPosition.y);

        // Hit test against the handle as a box centred on its position, extending half its
        // sizeDelta each way; the strict comparisons make a press exactly on the edge count as a
        // move.
        if ((initialPointerPosition.x < (((Vector2)tr_resizeButton.position).x + (tr_resizeButton.sizeDelta.x / 2))) &&
            (initialPointerPosition.x > (((Vector2)tr_resizeButton.position).x - (tr_resizeButton.sizeDelta.x / 2))) &&
            (initialPointerPosition.y < (((Vector2)tr_resizeButton.position).y + (tr_resizeButton.sizeDelta.y / 2))) &&
            (initialPointerPosition.y > (((Vector2)tr_resizeButton.position).y - (tr_resizeButton.sizeDelta.y / 2))))
        {
            resizeImage = true;
            // Tints and enlarges the handle while resizing; OnPointerUp restores white and scale
            // 1.
            tr_resizeButton.GetComponent<Image>().color = new Color(0.9f, 0.9f, 0.9f);
            tr_resizeButton.localScale = new Vector3(1.15f, 1.15f, 1f);
        }
    }

    private void OnDrag()
    {
        if (resizeImage)
        {
            // Only a move up and to the right since the last event grows the window, and only a
            // move down and to the left shrinks it; other directions leave the size as it is. Each
            // event changes the size by one step, whatever the distance.
            if ((Input.mousePosition.y > initialPointerPosition.y) && (Input.mousePosition.x > initialPointerPosition.x))
            {
                // The limits are checked before the step is applied, so the width can end up to
                // one step past 400 or below 100, e.g. 398 plus a 3.2 step gives 401.2.
                if (tr_mainImage.sizeDelta.x >= 400)
                {
                    return;
                }
                tr_mainImage.sizeDelta = new Vector2(tr_mainImage.sizeDelta.x + imageResizeRate.x, tr_mainImage.sizeDelta.y + imageResizeRate.y);
            }
            else if ((Input.mousePosition.y < initialPointerPosition.y) && (Input.mousePosition.x < initialPointerPosition.x))
            {
                if (tr_mainImage.sizeDelta.x <= 100)
                {
                    return;
                }
                tr_mainImage.sizeDelta = new Vector2(tr_mainImage.sizeDelta.x - imageResizeRate.x, tr_mainImage.sizeDelta.y - imageResizeRate.y);
            }

            imageSize = tr_mainImage.sizeDelta;
            initialPointerPosition = Input.mousePosition;
        }
        else
        {
            Vector2 pos = new Vector2(Input.mousePosition.x + pointerPositionDifference.x, Input.mousePosition.y + pointerPositionDifference.y);
            // Keeps the position between 0 and the screen size minus the scaled window size; on a
            // 1600-wide screen with multiplier 2 and width 126.56 the largest x is about 1346.9.
            pos.x = Mathf.Clamp(pos.x, 0f, Screen.width - imageSize.x * screenMultiplyer);
            pos.y = Mathf.Clamp(pos.y, 0f, Screen.height - imageSize.y * screenMultiplyer);

            transform.position = pos;
        }
    }

    private void OnPointerUp()
    {
        // Ends the gesture in either mode: rotation flag back on, resize mode off, handle look
        // restored. The handle stays visible until the next pointer exit.
        CameraManager.isManualRotationNeeded = true;
        resizeImage = false;
        tr_resizeButton.GetComponent<Image>().color = Color.white;
        tr_resizeButton.localScale = new Vector3(1f, 1f, 1f);
    }

    public override void SetTextSize(float _fontSize)
    {
        
    }

    public override void SetColorGroup(ColorGroups _colorGroup)
    {
        
    }

    public void Enable()
    {
        // This class is not a MonoBehaviour, so the animation coroutine runs on
        // MasterScript.instance.
        MasterScript.instance.StartCoroutine(EnableTransition());
    }

    private IEnumerator EnableTransition()
    {
        // Activated first so the object is visible while it grows. It overshoots to 1.1, dips to
        // 0.9 and settles at 1 over 0.2 seconds, with each wait matching that step's duration.
        transform.gameObject.SetActive(true);

        float scale = 1.1f;
        Utilities.ScaleObject(transform, new Vector3(scale, scale, 1f), 0.1f);

        yield return new WaitForSeconds(0.1f);

        scale = 0.9f;
        Utilities.ScaleObject(transform, new Vector3(scale, scale, 1f), 0.05f);

        yield return new WaitForSeconds(0.05f);

        scale = 1f;
        Utilities.ScaleObject(transform, new Vector3(scale, scale, 1f), 0.05f);

        yield return new WaitForSeconds(0.05f);
    }

    public void Disable()
    {
        MasterScript.instance.StartCoroutine(DisableTransition());
    }

    private IEnumerator DisableTransition()
    {
        // Shrinks to zero over 0.15 s and only then deactivates, leaving scale zero for
        // EnableTransition to grow back from.
        Utilities.ScaleObject(transform, new Vector3(0f, 0f, 0f), 0.15f);

        yield return new WaitForSeconds(0.15f);

        transform.gameObject.SetActive(false);
    }

    public void Reset()
    {
        // Restores the position and size saved by the last initial fit.
        transform.position = backupPosition;
        imageSize = backupSize;
        tr_mainImage.sizeDelta = backupSize;
    }

    public class FloatingWindowData
    {
        public string tabName;
        public string nameKey;
        public bool isEnabled;
        public Sprite displayImage;

        public FloatingWindowData(string _tabName, string _nameKey, Sprite _displayImage, bool _enabled)
        {
            tabName = _tabName;
            nameKey = _nameKey;
            isEnabled = _enabled;
            displayImage = _displayImage;
        }

        /// <summary>
        /// Leaves displayImage null, so the constructor assigns no sprite and the zero-width branch
        /// in SetImage handles the first sprite.
        /// </summary>
        public FloatingWindowData(string _tabName, string _nameKey, bool _enabled)
        {
            tabName = _tabName;
            nameKey = _nameKey;
            isEnabled = _enabled;
        }
    }
}
