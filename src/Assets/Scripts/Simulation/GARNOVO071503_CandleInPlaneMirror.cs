/*
 * Shows one of two mirror setups depending on the tab: a candle that can be dragged sideways, or a
 * chessboard with a coin that can be dragged across it. InputManager drag events are routed by the
 * pressed object's name. On drag start the offset between the object and the pointer's world point
 * is stored. On each drag the object moves to the pointer plus that offset, constrained to its
 * axis or bounds. The first move in each tab shows tip 1 once.
 */
using TMPro;
using UnityEngine;
using BansheeGz.BGSpline.Curve;
using DG.Tweening;
using InitScriptName;
using UnityEngine.EventSystems;
using PelmeLix;

public class GARNOVO071503_CandleInPlaneMirror : MonoBehaviour
{
    #region Variables
    [Header("Candle")]
    [SerializeField] Transform tr_candleSetup;
    /// <summary>
    /// World-space X limits for the candle, which moves only along X.
    /// </summary>
    [SerializeField] float minPositionOfCandle, maxPositionOfCandle;
    [Header("Chess board")]
    [SerializeField] GameObject go_chessboard;    
    [SerializeField] Transform tr_chessCoin;
    /// <summary>
    /// World-space X and Z limits for the coin on the board plane.
    /// </summary>
    [SerializeField] float minX, maxX, minZ, maxZ;
    
    string str_withCandle = "withCandle";
    string str_withChessboard = "withChessboard";
    ParameterData parameterData;
    GameObject go_candleSetup;
    /// <summary>
    /// Pressed objects are matched by name, so any object carrying this name will drive the candle
    /// drag.
    /// </summary>
    string str_candle;
    Vector3 vec_initialPositionOfCandle;
    Vector3 vec_dragOffsetOfCandle;
    string str_chessCoin;
    Vector3 vec_dragOffsetOfChessCoin;
    GameObject[] go_tabs;
    bool isTab1Tip1Shown, isTab2Tip1Shown;
    #endregion

    #region Start, OnDestroy and Manager Methods
    void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    void CreateUI()
    {
        UIManager.AddTab(str_withCandle);
        UIManager.AddTab(str_withChessboard);
    }
    void SetInitialParameters()
    {
        go_candleSetup = tr_candleSetup.gameObject;
        str_candle = tr_candleSetup.name;
        vec_initialPositionOfCandle = tr_candleSetup.position;

        str_chessCoin = tr_chessCoin.name;
        // Index 0 belongs to tab 1 and index 1 to tab 2; OnTabChange depends on this order.
        go_tabs = new GameObject[2] { go_candleSetup, go_chessboard };

        go_tabs[0].SetActive(true);
        go_tabs[1].SetActive(false);
    }

    void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
        InputManager.OnPrimaryInputDragStarted += OnDragStart;
        InputManager.OnPrimaryInputDrag += OnDrag;
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
        InputManager.OnPrimaryInputDragStarted -= OnDragStart;
        InputManager.OnPrimaryInputDrag -= OnDrag;
    }
    #endregion

    #region Tab Change Methods
    void OnTabChange(int _prevTab, int _currentTab)
    {
        // Tab numbers arrive 1-based; tab 3 leaves the setups unchanged, and tabs 1 and 2 map to
        // go_tabs indices 0 and 1.
        if (_currentTab == 3)
        {
            return;
        }
        // Cancels any pending Invoke on this component before switching setups.
        CancelInvoke();

        _currentTab -= 1;
        go_tabs[_currentTab].SetActive(true);
        // 1 − index picks the other setup: for tab 2 the index is 1, so go_tabs[1] is shown and
        // go_tabs[0] hidden.
        go_tabs[1 - _currentTab].SetActive(false);
    }
    void ShowTab2Tip1()
    {
        UIManager.ShowTip(1);
    }
    #endregion

    #region Candle Methods
    void OnDragStart(PointerData _pointerData)
    {
        if (_pointerData.pressingObject == null) { return; }

        if (_pointerData.pressingObject.name == str_candle)
        {
            Vector3 prsPos = GetDragPosition(_pointerData.screenPosition);
            // The stored offset keeps the candle from jumping so that its pivot sits under the
            // pointer.
            vec_dragOffsetOfCandle = tr_candleSetup.position - prsPos;
        }
        else if (_pointerData.pressingObject.name == str_chessCoin)
        {
            Vector3 prsPos = GetDragPosition(_pointerData.screenPosition);
            vec_dragOffsetOfChessCoin = tr_chessCoin.position - prsPos;
        }
    }

    Vector3 GetDragPosition(Vector3 _screenPos)
    {
        // Both the candle and the coin drags project the pointer at the candle's screen depth.
        _screenPos.z = CameraManager.mainCamera.WorldToScreenPoint(tr_candleSetup.position).z;
        return CameraManager.mainCamera.ScreenToWorldPoint(_screenPos);
    }

    void OnDrag(PointerData _pointerData)
    {
        if (_pointerData.pressingObject == null) { return; }
        
        if (_pointerData.pressingObject.name == str_candle)
        {
            Vector3 prsPos = GetDragPosition(_pointerData.screenPosition);

            prsPos += vec_dragOffsetOfCandle;
            // Y and Z are pinned to the start position, so the drag only slides the candle along X
            // inside the clamp.
            prsPos.y = vec_initialPositionOfCandle.y;
            prsPos.z = vec_initialPositionOfCandle.z;

            prsPos.x = Mathf.Clamp(prsPos.x, minPositionOfCandle, maxPositionOfCandle);

            tr_candleSetup.position = prsPos;

            OnCandleMove();
        }
        else if (_pointerData.pressingObject.name == str_chessCoin)
        {
            Vector3 prsPos = GetDragPosition(_pointerData.screenPosition);

            prsPos += vec_dragOffsetOfChessCoin;
            // The coin keeps its height and is clamped within the X/Z rectangle.
            prsPos.x = Mathf.Clamp(prsPos.x, minX, maxX);
            prsPos.y = tr_chessCoin.position.y;
            prsPos.z = Mathf.Clamp(prsPos.z, minZ, maxZ);

            tr_chessCoin.position = prsPos;

            OnChessCoinMove();
        }
    }

    void OnCandleMove()
    {
        // One-shot flag: the tip appears on the first candle move only, not on every drag frame.
        if (isTab1Tip1Shown == false)
        {
            isTab1Tip1Shown = true;
            UIManager.ShowTip(1);
        }
    }

    void OnChessCoinMove()
    {
        if (isTab2Tip1Shown == false)
        {
            isTab2Tip1Shown = true;
            UIManager.ShowTip(1);
        }
    }
    #endregion
}
