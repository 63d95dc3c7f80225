/*
 * Draws a world-space callout: a dot at a root point, a LineRenderer running to an end point set
 * by length and angle, and a UI Image with localized text placed at that end point's screen
 * projection. Start subscribes to UIManager's tab and show events, then SetRef waits for
 * CameraManager's camera, builds the text and image from a template under "CanvasForLabels", and
 * hides everything. Update runs only for the active tab (or with showInAllTabs) while labels are
 * shown. It moves the root with the follow target, clamps the end point into screen margins,
 * scales the line and dot with orbit radius, pushes overlapping sibling labels apart and fades by
 * camera angle. The Appear and Disappear coroutines fade one shared alpha over about 0.25 s.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using PelmeLix;

public class Label : MonoBehaviour
{
    [Header("Target to follow")]
    public Transform tr_followTarget;
    [Header("Background Color of label and text size")]
    public bool showBackground = true;
    /// <summary>
    /// Set when this label moves itself out of an overlap; another label's CheckForOverlap returns
    /// false without moving when the label it tests has this set.
    /// </summary>
    [HideInInspector] public bool isCollisionActionTaken;
    public bool overrideBackgroundColor;
    /// <summary>
    /// Replaced by a fixed dark color in SetLabelBackgroundColor unless overrideBackgroundColor is
    /// set.
    /// </summary>
    public Color col_background = new Color(0.059f, 0.321f, 0.455f, 1f);
    [Header("Line parameters")]
    public float length;
    public float angle;
    [Header("Offset for label text postion. Changing just the value in z-axis is good")]
    public Vector3 lastPositionOffset = new Vector3(0, 0, 0);
    public Color col_line = new Color(1, 1, 1, 1);

    [Header("Padding on left/right(X), top/bottom(Y) to maintain gap between labels")]
    float paddingX = 1;
    float paddingY = 1;
    [Header("Should the label be hidden when it goes back ?")]
    public bool isHideNeeded;
    [Header("Should the label appear in all tabs ?")]
    public bool showInAllTabs;
    [Header("Key for the label which will be taken from Json file")]
    public string labelKey = "None";
    [Header("After how many seconds should the label be showed when there is a OnSceneChange event triggered?")]
    public float delayOnSceneChange = 1;

    /// <summary>
    /// Width and height hold half the text's preferred size, because the bounds checks measure from
    /// the label's center; fade is the target alpha for Appear and is rewritten by RotationAdjust.
    /// </summary>
    float labelWidth, labelheight, fade = 1;

    Vector3 lastPos, rootPos;
    Transform tr_footer;
    Vector3 modifiedLastPos;
    /// <summary>
    /// isDisappear records that FitInScreen hid the label for leaving the screen, so it fades out
    /// or in once per transition instead of every frame; isVisible turns true only when Appear has
    /// finished fading in.
    /// </summary>
    bool isDisappear, isVisible, isShowLabels, isSceneChanging;

    /// <summary>
    /// siblingIndex is the parent's index among its siblings; it is compared with zero-based tab
    /// ids to decide which labels belong to the active tab.
    /// </summary>
    int currentTabId, tempCurrentTabId, siblingIndex;

    // Reference of Main Camera
    Camera mainCamera;
    Transform tr_mainCamera;

    // Modifications done with the orbit radius. So, these values are not Constant.
    float refMinOrbitRadius = 5;
    float refMaxOrbitRadius = 10;
    [Header("Screen Bounds")]
    float minX;
    float maxX = Screen.width;
    float minY;
    float maxY = Screen.height;
    Canvas refCanvas;

    // Reference of the Arrow Gameobject
    Transform tr_arrow;
    MeshRenderer mr_arrow;
    float refMinArrowScale = 0.03f;
    float refMaxArrowScale = 0.08f;
    float initDotScale;
    string str_emissionColor = "_EmissionColor";

    // Reference of our line Gameobject and its Line renderer
    Transform tr_line;
    LineRenderer lr_line;
    float lineWidth = 1;
    float initLineWidth;
    float refMinLineWidth = 0.008f;
    float refMaxLineWidth = 0.02f;
    float currentLineWidth;
    string str_tintColor = "_TintColor";

    // Reference of color gradient of line
    Gradient grad_line;
    GradientColorKey[] gradCol_line;
    GradientAlphaKey[] gradAlpha_line;

    // Labels position common reference for instantiated text
    Vector3 labelPoint;
    Vector3 offsetPoint;
    /// <summary>
    /// Smoothed end point of the line; it starts at the world origin, so on the first frames the
    /// line end eases out from there.
    /// </summary>
    Vector3 previosLastPos = new Vector3(0, 0, 0);

    // Reference of Image Component with Rectransform for our calculation.
    RectTransform tr_image;
    Image img_label;
    /// <summary>
    /// 40 x 10 canvas units divided by the canvas scale factor, added to the text's sizeDelta to
    /// size the background.
    /// </summary>
    Vector2 vec2_imagePadding; // Image padding is required because Image should have a margin amount from text boundary

    // Reference for Textmeshpro for labels
    RectTransform tr_text;
    TextMeshProUGUI tmpro_label;

    public float textSize = 18;
    #region Monobehaviour Methods

    /// <summary>
    /// Subscribes first, then waits for SetRef, which itself waits for the camera before touching
    /// any reference.
    /// </summary>
    IEnumerator Start()
    {
        OnEnabledOrStart();
        yield return StartCoroutine(SetRef());
    }

    void OnEnabledOrStart()
    {
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnShowLabels += OnShowLabels;
        SetCanvasForLabelsAsLastChild();
    }

    void SetCanvasForLabelsAsLastChild()
    {
        // Moves CanvasForLabels to the end of its siblings so it is drawn after them.
        base.transform.parent.parent.Find("CanvasForLabels").SetAsLastSibling();
    }

    /// <summary>
    /// Tab ids arrive one-based and are decremented to compare with siblingIndex; e.g. switching to
    /// tab 3 gives 2, which shows labels whose parent is the third child. CancelInvoke drops
    /// enables still pending from an earlier quick switch, and isSceneChanging blocks OnShowLabels
    /// until SceneChanged runs after the same delay.
    /// </summary>
    void OnTabChange(int _prev, int _next)
    {
        CancelInvoke();
        isSceneChanging = true;

        _prev--;
        _next--;

        tempCurrentTabId = _next;
        currentTabId = tempCurrentTabId;

        if (showInAllTabs)
        {
            DisappearLabels();
            Invoke("EnableLabelOnTabChange", delayOnSceneChange);
        }
        else if (_prev == siblingIndex)
        {
            DisappearLabels();
        }
        else if (_next == siblingIndex)
        {
            Invoke("EnableLabelOnTabChange", delayOnSceneChange);
        }

        Invoke("SceneChanged", delayOnSceneChange);
    }

    /// <summary>
    /// Runs after the tab-change delay and shows the label only if labels are still switched on and
    /// the target is active.
    /// </summary>
    void EnableLabelOnTabChange()
    {
        if (isShowLabels && IsFollowTargetActive())
        {
            AppearLabels();
        }
    }

    void SceneChanged()
    {
        isSceneChanging = false;
    }

    /// <summary>
    /// The flag is stored before the early returns, so Update and EnableLabelOnTabChange still see
    /// the latest choice when this label is not on the active tab or a tab change is in progress.
    /// </summary>
    void OnShowLabels(bool _isShowLabels)
    {
        isShowLabels = _isShowLabels;

        if (currentTabId != siblingIndex && !showInAllTabs)
        {
            return;
        }

        if (isSceneChanging)
        {
            return;
        }

        if (isShowLabels && IsRootPosWithinScreenBounds() && IsFollowTargetActive())
        {
            AppearLabels();
        }
        else
        {
            DisappearLabels();
        }
    }

    // Getting reference of camera and calculations for Label text positon
    IEnumerator SetRef()
    {
        while (CameraManager.tr_mainCamera == null)
        {
            yield return null;
        }

        // The parent's index is the tab this label belongs to.
        siblingIndex = transform.parent.GetSiblingIndex();
        GetReferences();
        GetScreenBounds();
        SetColorGradientOfLine();
        SetLabelBackgroundColor();
        InstantiateTextGO();
        GetRootAndOffsetPosition();
        GetLabelTextDimensions();
        CalculatePaddingForImage();
        DisableLabel(0);
    }

    void GetReferences()
    {
        mainCamera = CameraManager.tr_mainCamera.GetComponent<Camera>();
        tr_mainCamera = CameraManager.tr_mainCamera;
        refCanvas = GameObject.Find("MasterCanvas").GetComponent<Canvas>();

        // A child named "Dot" is required; the line is either Dot's first child or a sibling named
        // "Line".
        tr_arrow = transform.Find("Dot");

        if (tr_arrow.childCount > 0)
        {
            tr_line = tr_arrow.GetChild(0);
        }
        else
        {
            tr_line = transform.Find("Line");
        }

        mr_arrow = tr_arrow.GetComponent<MeshRenderer>();
        lr_line = tr_line.GetComponent<LineRenderer>();
    }

    void GetScreenBounds()
    {
        // Margins are 20 units left and right, 55 at the bottom and 25 at the top, scaled to
        // pixels; with scaleFactor 2, minX is 40 and minY is 110.
        minX = 20 * refCanvas.scaleFactor;
        maxX = Screen.width - 20 * refCanvas.scaleFactor;
        minY = 55 * refCanvas.scaleFactor;
        maxY = Screen.height - 25 * refCanvas.scaleFactor;
    }

    void SetColorGradientOfLine()
    {
        // White along the whole line, with alpha falling from 1 at the root to 0 at the label end.
        grad_line = new Gradient();
        gradCol_line = new GradientColorKey[2];
        gradAlpha_line = new GradientAlphaKey[2];
        gradCol_line[0].time = 0.0f;
        gradCol_line[0].color = Color.white;
        gradAlpha_line[0].time = 0.0f;
        gradAlpha_line[0].alpha = 1.0f;
        gradCol_line[1].time = 1.0f;
        gradCol_line[1].color = Color.white;
        gradAlpha_line[1].time = 1.0f;
        gradAlpha_line[1].alpha = 0.0f;
        grad_line.SetKeys(gradCol_line, gradAlpha_line); // - create gradient
        lr_line.colorGradient = grad_line;
    }

    void SetLabelBackgroundColor()
    {
        if (!overrideBackgroundColor)
        {
            col_background = new Color32(40, 60, 80, 255);
        }
    }

    void InstantiateTextGO()
    {
        // Clones the first child of CanvasForLabels as the text, creates a background Image object
        // named after this label in the same parent, then moves the text under that image so both
        // move together.
        Transform tr_reference = base.transform.parent.parent.Find("CanvasForLabels").GetChild(0);
        tr_text = Instantiate(tr_reference, tr_reference.parent) as RectTransform;

        GameObject go_image = new GameObject();
        go_image.name = base.transform.name;
        go_image.transform.parent = tr_text.parent;
        go_image.transform.localScale = Vector3.one;
        go_image.AddComponent<RectTransform>();
        tr_image = go_image.GetComponent<RectTransform>();
        tr_image.anchoredPosition = new Vector2(0, 0);

        tr_image.gameObject.AddComponent<Image>();
        img_label = tr_image.GetComponent<Image>();
        img_label.enabled = showBackground;
        img_label.color = col_background;
        img_label.raycastTarget = false;

        tr_text.SetParent(tr_image);

        tr_text.gameObject.SetActive(true);
        tmpro_label = tr_text.GetComponent<TextMeshProUGUI>();
        // The LocalizedText component on the clone receives labelKey to pick its text.
        tr_text.GetComponent<LocalizedText>().key = labelKey;
        tr_text.name = base.transform.name;
        tmpro_label.fontSize = textSize;
    }

    /// <summary>
    /// offsetPoint keeps the starting distance from the follow target, so Update can keep the label
    /// at that offset as the target moves; with no target the root stays where it is.
    /// </summary>
    void GetRootAndOffsetPosition()
    {
        labelPoint = transform.position;
        rootPos = transform.position;
        if (tr_followTarget == null)
        {
            offsetPoint = new Vector3(0, 0, 0);
        }
        else
        {
            offsetPoint = transform.position - tr_followTarget.transform.position;
        }
    }

    void GetLabelTextDimensions()
    {
        labelheight = tmpro_label.preferredHeight / 2;
        labelWidth = tmpro_label.preferredWidth / 2;
    }

    void CalculatePaddingForImage()
    {
        vec2_imagePadding = new Vector2(40, 10) / refCanvas.scaleFactor;
    }

    /// <summary>
    /// Sets every part to the given alpha, then deactivates the dot, line and background.
    /// </summary>
    void DisableLabel(float _alpha)
    {
        //This disables the label on start and the label will re-appear when the parent gameobject becomes visible
        AssignColorWithAlpa(_alpha);
        tr_arrow.gameObject.SetActive(false);
        tr_line.gameObject.SetActive(false);
        tr_image.gameObject.SetActive(false);
    }
    /// <summary>
    /// Applies one alpha to text, background, dot color and emission, and line tint, keeping each
    /// part's own RGB.
    /// </summary>
    void AssignColorWithAlpa(float _alpha)
    {
        Color col = tmpro_label.color; col.a = _alpha; tmpro_label.color = col;
        col = col_background; col.a = _alpha; img_label.color = col;
        col = col_line; col.a = _alpha;
        mr_arrow.material.color = col; mr_arrow.material.SetColor(str_emissionColor, col);
        lr_line.material.SetColor(str_tintColor, col);
    }

    void OnDestroy()
    {
        OnDisableOrDestroy();
    }

    /// <summary>
    /// Stops the fade coroutines and removes both static event handlers, so the UIManager events no
    /// longer call into this destroyed label.
    /// </summary>
    void OnDisableOrDestroy()
    {
        StopAllCoroutines();
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnShowLabels -= OnShowLabels;
    }

    /// <summary>
    /// Order matters: FitInScreen places the line and image, AdjustLineWidth sizes the line,
    /// AdjustLabels may move the image again, and AdjustArrow then aims the dot along this frame's
    /// line. Afterwards alpha is either driven by camera angle or reset to full.
    /// </summary>
    void Update()
    {
        if (currentTabId != siblingIndex && !showInAllTabs)
        {
            return;
        }

        if (!isShowLabels)
        {
            return;
        }

        if (tr_followTarget != null)
        {
            labelPoint = offsetPoint + tr_followTarget.transform.position;
        }

        rootPos = labelPoint;
        transform.position = rootPos;

        FitInScreen();
        AdjustLineWidth();
        AdjustLabels();
        AdjustArrow();

        if (isHideNeeded && IsFollowTargetActive())
        {
            RotationAdjust();
        }
        else if (isVisible && IsFollowTargetActive())
        {
            // The assignment also resets fade, which Appear uses as its target alpha.
            EnableLabel(fade = 1);
        }
    }

    // Calculate endpos of line and check if it goes out of bounds
    void FitInScreen()
    {
        GetScreenBounds();

        lastPos = new Vector3(length * Mathf.Cos(Mathf.Deg2Rad * angle), length * Mathf.Sin(Mathf.Deg2Rad * angle), 0);
        lastPos = rootPos + lastPos + lastPositionOffset;

        if (!isDisappear)
        {
            if (!IsFollowTargetActive() || !IsRootPosWithinScreenBounds())
            {
                DisappearLabels();
                isDisappear = true;
            }
        }

        if (isDisappear && IsFollowTargetActive() && IsRootPosWithinScreenBounds())
        {
            AppearLabels();
            isDisappear = false;
        }

        if (!IsLabelWithinScreenBounds())
        {
            Vector2 tempPos = mainCamera.WorldToScreenPoint(lastPos);
            // Clamps the center so the half-size still fits; e.g. maxX 1900, labelWidth 100 and
            // projected x 1850 give 1800.
            modifiedLastPos = new Vector3(Mathf.Clamp(tempPos.x, minX + labelWidth, maxX - labelWidth), Mathf.Clamp(tempPos.y, minY + labelheight, maxY - labelheight), 0);
            modifiedLastPos = mainCamera.ScreenToWorldPoint(new Vector3(modifiedLastPos.x, modifiedLastPos.y, Vector3.Distance(tr_mainCamera.position, lastPos)));
        }
        else
        {
            modifiedLastPos = lastPos;
        }
        UpdateLinePositionsAndLabelPosition(modifiedLastPos);
    }

    #region Checking for special conditions

    /// <summary>
    /// A label with no follow target counts as active.
    /// </summary>
    bool IsFollowTargetActive()
    {
        if (tr_followTarget != null)
        {
            return tr_followTarget.gameObject.activeInHierarchy;
        }
        else
        {
            return true;
        }
    }
    bool IsRootPosWithinScreenBounds()
    {
        // Only the projected x and y are tested against the margins.
        Vector3 tempPos = mainCamera.WorldToScreenPoint(rootPos);
        return (tempPos.y >= minY && tempPos.y <= maxY && tempPos.x >= minX && tempPos.x <= maxX);
    }
    #endregion

    /// <summary>
    /// Both fades are started and stopped by name so each call can cancel the opposite fade.
    /// </summary>
    void DisappearLabels()
    {
        StopCoroutine("Appear");
        StartCoroutine("Disappear");
    }
    /// <summary>
    /// Starts from the current alpha, so cutting off an Appear fades down from wherever it was. _t
    /// runs past 1 and Mathf.Lerp clamps, so the last step reaches 0 exactly before the parts are
    /// deactivated.
    /// </summary>
    IEnumerator Disappear()
    {
        isVisible = false;
        float _t = 0;
        float _startAlpha = tmpro_label.color.a;
        float _endAlpha = 0;
        while (_t < 1.1f)
        {
            _t += Time.deltaTime / 0.25f;
            AssignColorWithAlpa(Mathf.Lerp(_startAlpha, _endAlpha, _t));
            yield return true;
        }

        tr_arrow.gameObject.SetActive(false);
        tr_line.gameObject.SetActive(false);
        tr_image.gameObject.SetActive(false);
    }

    void AppearLabels()
    {
        StopCoroutine("Disappear");
        StartCoroutine("Appear");
    }
    /// <summary>
    /// Parts are activated first so they can be seen while fading. The background is sized from the
    /// text after one frame and again at the end. isVisible turns true only when the fade is done,
    /// so AdjustLabels and RotationAdjust skip labels still fading in.
    /// </summary>
    IEnumerator Appear()
    {
        tr_arrow.gameObject.SetActive(true);
        tr_line.gameObject.SetActive(true);
        tr_image.gameObject.SetActive(true);

        float _t = 0;
        float _startAlpha = tmpro_label.color.a;
        float _endAlpha = fade;

        yield return null;

        tr_image.sizeDelta = tr_text.sizeDelta + vec2_imagePadding;

        while (_t < 1.1f)
        {
            _t += Time.deltaTime / 0.25f;
            AssignColorWithAlpa(Mathf.Lerp(_startAlpha, _endAlpha, _t));
            yield return true;
        }
        isVisible = true;
        tr_image.sizeDelta = tr_text.sizeDelta + vec2_imagePadding;
    }

    // Check if the label's endpoint is within screen bounds
    bool IsLabelWithinScreenBounds()
    {
        Vector3 tempLastPos = mainCamera.WorldToScreenPoint(lastPos);
        return (
            tempLastPos.y + labelheight <= maxY &&
            tempLastPos.y - labelheight >= minY &&
            tempLastPos.x + labelWidth <= maxX &&
            tempLastPos.x - labelWidth >= minX
            );
    }

    /// <summary>
    /// The line end eases toward the target by a fraction Time.deltaTime * 5 each frame, about 8%
    /// at 60 fps, and the image follows that smoothed point in screen space with z set to 0. When
    /// the line is a child of the dot, its start is moved to the line object's own position instead
    /// of the root.
    /// </summary>
    void UpdateLinePositionsAndLabelPosition(Vector3 _lastPos)
    {
        lr_line.SetPosition(0, rootPos);
        previosLastPos = Vector3.Lerp(previosLastPos, _lastPos, Time.deltaTime * 5);
        lr_line.SetPosition(1, previosLastPos);
        Vector3 tempLastPos = mainCamera.WorldToScreenPoint(previosLastPos);
        tempLastPos.z = 0;
        tr_image.position = tempLastPos;

        if (tr_arrow.childCount > 0)
        {
            lr_line.SetPosition(0, tr_line.position);
        }
    }

    // Logic to adjust width based on camera zoom.
    void AdjustLineWidth()
    {
        float _minWidth = refMinLineWidth / refMinOrbitRadius * CameraManager.orbitRadius.minimum;
        float _maxWidth = refMaxLineWidth / refMaxOrbitRadius * CameraManager.orbitRadius.maximum;
        lineWidth = Mathf.Lerp(_minWidth, _maxWidth, (CameraManager.orbitRadius.current - CameraManager.orbitRadius.minimum) / (CameraManager.orbitRadius.maximum - CameraManager.orbitRadius.minimum));
        lr_line.startWidth = lineWidth;
        lr_line.endWidth = lineWidth;
    }

    // Tpdating label positions (Strings are directly attached to each point,
    // which shall be updated according to camera zoom/orbit)
    void AdjustLabels()
    {
        if (!isVisible)
        {
            return;
        }

        int startIndex, endIndex;
        endIndex = transform.GetSiblingIndex();
        for (startIndex = 0; startIndex < endIndex; startIndex++)
        {
            Label tempLabelScript = transform.parent.GetChild(startIndex).GetComponent<Label>();

            if (tempLabelScript.tr_image == null)
            {
                continue;
            }

            if (tempLabelScript.tmpro_label != null)
            {
                if (tempLabelScript.tmpro_label.color.a == 0)
                {
                    continue;
                }
            }
            if (CheckForOverlap(startIndex))
            {
                continue;
            }
        }

        for (startIndex = endIndex + 1; startIndex < transform.parent.childCount; startIndex++)
        {
            Label tempLabelScript = transform.parent.GetChild(startIndex).GetComponent<Label>();

            if (tempLabelScript.tr_image == null)
            {
                continue;
            }

            if (tempLabelScript.tmpro_label != null)
            {
                if (tempLabelScript.tmpro_label.color.a == 0)
                {
                    continue;
                }
            }

            if (CheckForOverlap(startIndex))
            {
                continue;
            }
        }
    }

    /// <summary>
    /// Each rectangle extends from anchoredPosition by its width and height, padded by
    /// paddingX/paddingY. The four comparisons are the standard axis-aligned overlap test. On
    /// overlap, the push on each axis depends on how the edges sit, plus an 8-unit gap; e.g. mine
    /// 10..60 and theirs 0..50 match the second case, giving width 50 - 10 + 8 = 48. Without
    /// overlap, an unmoved label goes back to the position FitInScreen chose.
    /// </summary>
    bool CheckForOverlap(int _otherIndex)
    {
        Rect thisRect = tr_image.rect;
        RectTransform tr_other = transform.parent.GetChild(_otherIndex).GetComponent<Label>().tr_image;
        Rect otherRect = tr_other.rect;

        float myLeft, myRight, theirLeft, theirRight, myTop, myBottom, theirTop, theirBottom;
        myLeft = tr_image.anchoredPosition.x - paddingX;
        myRight = tr_image.anchoredPosition.x + thisRect.width + paddingX;
        myBottom = tr_image.anchoredPosition.y - paddingY;
        myTop = tr_image.anchoredPosition.y + thisRect.height + paddingY;
        theirLeft = tr_other.anchoredPosition.x - paddingX;
        theirRight = tr_other.anchoredPosition.x + otherRect.width + paddingX;
        theirBottom = tr_other.anchoredPosition.y - paddingY;
        theirTop = tr_other.anchoredPosition.y + otherRect.height + paddingY;

        bool topLeftBool = myLeft < theirRight;
        bool topRightBool = myRight > theirLeft;
        bool bottomLeftBool = myBottom < theirTop;
        bool bottomRightBool = myTop > theirBottom;

        if (transform.parent.GetChild(_otherIndex).GetComponent<Label>().isCollisionActionTaken)
        {
            return false;
        }

        if (topLeftBool && topRightBool && bottomLeftBool && bottomRightBool)
        {
            isCollisionActionTaken = true;
            float width, height;
            int widthMul, heightMul;
            width = 0; height = 0;
            widthMul = 1; heightMul = 1;
            if (myLeft > theirLeft && myLeft < theirRight && myRight > theirLeft && myRight < theirRight)
            {
                width = theirRight - myLeft + 8;
            }
            else if (myLeft > theirLeft && myLeft < theirRight && myRight > theirRight)
            {
                width = theirRight - myLeft + 8;
            }
            else if (myLeft < theirLeft && myRight > theirLeft && myRight < theirRight)
            {
                width = (-myRight + theirLeft) - 8;
            }
            else if (myLeft < theirLeft && myRight > theirRight)
            {
                width = theirRight - myLeft + 8;
            }

            if (myBottom > theirBottom && myBottom < theirTop && myTop > theirBottom && myTop < theirTop)
            {
                height = theirTop - myBottom + 8;
            }
            else if (myBottom > theirBottom && myBottom < theirTop && myTop > theirTop)
            {
                height = theirTop - myBottom + 8;
            }
            else if (myBottom < theirBottom && myTop > theirBottom && myTop < theirTop)
            {
                height = (-myTop + theirBottom) - 8;
            }
            else if (myBottom < theirBottom && myTop > theirTop)
            {
                height = theirTop - myBottom + 8;
            }

            if (tr_image.position.x <= tr_other.transform.position.x)
            {
                widthMul = -1;
            }

            if (tr_image.position.y <= tr_other.transform.position.y)
            {
                heightMul = -1;
            }
            AdjustText(tr_other, width, height, widthMul, heightMul);

            return true;
        }
        else
        {
            if (!isCollisionActionTaken)
            {
                UpdateLinePositionsAndLabelPosition(modifiedLastPos);
            }
            return false;
        }
    }

    /// <summary>
    /// Moves the image by the computed offset in screen space. If the new box would cross a margin,
    /// it moves to the opposite side by the offset's magnitude instead. The result becomes a world
    /// point at the previous end point's camera distance. Because
    /// UpdateLinePositionsAndLabelPosition eases toward it, the image reaches it over several
    /// frames.
    /// </summary>
    void AdjustText(RectTransform _rt_b, float _width, float _height, int _widthMul, int _heightMul)
    {
        Vector3 tempPos = tr_image.position + new Vector3(_width, _height, 0);

        if (tempPos.y + labelheight > maxY)
        {
            tempPos.y = tr_image.position.y - Mathf.Abs(_height);
        }

        if (tempPos.y - labelheight < minY)
        {
            tempPos.y = tr_image.position.y + Mathf.Abs(_height);
        }

        if (tempPos.x + labelWidth > maxX)
        {
            tempPos.x = tr_image.position.x - Mathf.Abs(_width);
        }

        if (tempPos.x - labelWidth < minX)
        {
            tempPos.x = tr_image.position.x + Mathf.Abs(_width);
        }

        tr_image.position = tempPos;

        if (DoesRectsOverlap(tr_image, _rt_b))
        {
            tempPos = tr_image.position + new Vector3(_width, _height, 0);
        }

        modifiedLastPos = mainCamera.ScreenToWorldPoint(new Vector3(tempPos.x, tempPos.y, Vector3.Distance(tr_mainCamera.position, modifiedLastPos)));

        UpdateLinePositionsAndLabelPosition(modifiedLastPos);
    }

    /// <summary>
    /// Builds rectangles from localPosition and size and returns Unity's Rect.Overlaps result.
    /// </summary>
    bool DoesRectsOverlap(RectTransform _rt1, RectTransform _rt2)
    {
        Rect rect1 = new Rect(_rt1.localPosition.x, _rt1.localPosition.y, _rt1.rect.width, _rt1.rect.height);
        Rect rect2 = new Rect(_rt2.localPosition.x, _rt2.localPosition.y, _rt2.rect.width, _rt2.rect.height);
        return rect1.Overlaps(rect2);
    }

    // Logic to adjust arrow scale and rotation based on camera zoom.
    void AdjustArrow()
    {
        float scaleAmt;
        float _minAmt = refMinArrowScale / refMinOrbitRadius * CameraManager.orbitRadius.minimum;
        float _maxAmt = refMaxArrowScale / refMaxOrbitRadius * CameraManager.orbitRadius.maximum;
        scaleAmt = Mathf.Lerp(_minAmt, _maxAmt, (CameraManager.orbitRadius.current - CameraManager.orbitRadius.minimum) / (CameraManager.orbitRadius.maximum - CameraManager.orbitRadius.minimum));

        tr_arrow.localScale = new Vector3(scaleAmt, scaleAmt, scaleAmt);
        tr_arrow.rotation = Quaternion.FromToRotation(Vector3.right, lr_line.GetPosition(0) - lr_line.GetPosition(1));
        tr_arrow.position = rootPos;
    }

    // Fading system depending on camera rotation
    void RotationAdjust()
    {
        if (!isVisible)
        {
            return;
        }

        float xAngle, yAngle, offsetX, offsetY;
        xAngle = tr_mainCamera.eulerAngles.x;
        yAngle = tr_mainCamera.eulerAngles.y;
        offsetX = 60;
        offsetY = 45;

        xAngle = Utilities.ConvertAngleToRange0To360(xAngle);
        yAngle = Utilities.ConvertAngleToRange0To360(yAngle);

        Vector3 tempPos;
        Vector3 up = rootPos;
        up.z = rootPos.z - 1;
        tempPos = lastPos;
        tempPos.x = rootPos.x;
        float angleA = Utilities.GetAngle(rootPos, tempPos, up);

        tempPos = lastPos;
        tempPos.y = rootPos.y;
        float angleB = Utilities.GetAngle(rootPos, tempPos, up);

        if (lastPos.y < rootPos.y)
        {
            angleA = 360 - angleA;
        }
        if (lastPos.x > rootPos.x)
        {
            angleB = 360 - angleB;
        }

        fade = GetFadeForCamera(angleB, offsetX, yAngle);
        float fadeA = GetFadeForCamera(angleA, offsetY, xAngle);
        if (fadeA < fade)
        {
            fade = fadeA;
        }
        AssignColorWithAlpa(fade);
    }

    /// <summary>
    /// The window is centered on the line angle plus 180° and spans ±_offsetAngle, wrapping past
    /// 360. Inside it alpha is 0, except for 10° ramps at the edges; outside it alpha is 1. E.g.
    /// angle 0 with offset 60 gives 120..240, and a camera angle of 125 gives (130 - 125) / 10 =
    /// 0.5.
    /// </summary>
    float GetFadeForCamera(float _angle, float _offsetAngle, float _cameraAngle)
    {
        float fadeAmt = 1;

        _angle += 180;
        _angle = Utilities.ConvertAngleToRange0To360(_angle);
        float desiredAngleMin, desiredAngleMax;

        if (_angle - _offsetAngle < 0)
        {
            desiredAngleMin = 360 - (_offsetAngle - _angle);
        }
        else
        {
            desiredAngleMin = _angle - _offsetAngle;
        }

        if (_angle + _offsetAngle > 360)
        {
            desiredAngleMax = _offsetAngle - (360 - _angle);
        }
        else
        {
            desiredAngleMax = _angle + _offsetAngle;
        }

        if (desiredAngleMin < desiredAngleMax)
        {
            if (_cameraAngle >= desiredAngleMin && _cameraAngle <= desiredAngleMax)
            {
                if (_cameraAngle < desiredAngleMin + 10)
                {
                    fadeAmt = (desiredAngleMin + 10 - _cameraAngle) / 10;
                }
                else if (_cameraAngle > desiredAngleMax - 10)
                {
                    fadeAmt = (_cameraAngle - (desiredAngleMax - 10)) / 10;
                }
                else
                {
                    fadeAmt = 0;
                }
            }
            else
            {
                fadeAmt = 1;
            }
        }
        else
        {
            if (!(_cameraAngle < desiredAngleMin && _cameraAngle > desiredAngleMax))
            {
                if (_cameraAngle < desiredAngleMin + 10 && _cameraAngle >= desiredAngleMin)
                {
                    fadeAmt = Mathf.Lerp(1, 0, (_cameraAngle - desiredAngleMin) / 10);
                }
                else if (_cameraAngle > desiredAngleMax - 10 && _cameraAngle <= desiredAngleMax)
                {
                    fadeAmt = Mathf.Lerp(1, 0, (desiredAngleMax - _cameraAngle) / 10);
                }
                else
                {
                    fadeAmt = 0;
                }
            }
            else
            {
                fadeAmt = 1;
            }
        }

        return fadeAmt;
    }

    void EnableLabel(float _alpha)
    {
        AssignColorWithAlpa(_alpha);
    }
    #endregion
}
