/*
 * Sets up two tabs. On each tab change it flies the camera over 2 s to the matching child of
 * tr_camLocations and tr_camTargets, and shows the first tip again 1 s later.
 */
using UnityEngine;

public class GARNOVO070103_PitcherPlant : MonoBehaviour {

    public Transform tr_camLocations, tr_camTargets;

    private string str_plant = "pitcherPlant",
        str_pitcher = "pitcher";

    private void Start () {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void CreateUI () {
        PelmeLix.UIManager.AddTab(str_plant);
        PelmeLix.UIManager.AddTab(str_pitcher);
	}

    private void SetInitialParameters () {
        Invoke("ShowTip", 1f);
    }

    private void ShowTip () {
        PelmeLix.UIManager.ShowTip(1);
    }

    private void SubscribeEvents () {
        PelmeLix.UIManager.OnTabChange += OnTabChange;
    }

    private void OnDestroy () {
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents () {
        PelmeLix.UIManager.OnTabChange -= OnTabChange;
    }

    private void OnTabChange (int _prev, int _current) {
        // Cancels any tip still pending from start or an earlier change, so only one fires. The
        // current tab number is treated as starting at 1.
        CancelInvoke();
        CameraManager.ChangeCameraTarget(tr_camLocations.GetChild(_current - 1), tr_camTargets.GetChild(_current - 1), 2f);
        Invoke("ShowTip", 1f);
    }


}
