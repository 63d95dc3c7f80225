/*
 * Highlights parts of a skeleton, one tab per part, with tab 0 showing the whole skeleton. Start
 * groups bone MeshRenderers by tab. A tab change moves the camera at once, then 0.1 s later fades
 * the selected group opaque and the others transparent, and sets that tab's pan. Tip 1 follows one
 * second later.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO060802_TheHumanSkeleton : MonoBehaviour
{
    [Header("Tabs")]
    [SerializeField] private Tab[] tabs;

    /// <summary>
    /// mr_bones[i - 1] holds the renderers for tab i. The last slot holds the whole skeleton's
    /// remaining children, which no part tab covers.
    /// </summary>
    private MeshRenderer[][] mr_bones;

    private int numberOfTabs;
    private short currentTab;
    private short previousTab;

    private string[] str_tabs = { "theHumanSkeleton", "skull", "hand", "ribCage", "backBone", "pelvicBones" };

    private void Start()
    {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void GetReferences()
    {
        int _numberOfTabs = tabs.Length;
        mr_bones = new MeshRenderer[_numberOfTabs][];

        // Starts at 1 because tabs[0] is the whole skeleton; each part object's direct children
        // are its bones.
        for(int _i = 1; _i < _numberOfTabs; _i++)
        {
            Transform _bones = tabs[_i].go.transform;
            int _numberOfBones = _bones.childCount;
            mr_bones[_i - 1] = new MeshRenderer[_numberOfBones];
            for (int _j = 0; _j < _numberOfBones; _j++)
            {
                mr_bones[_i - 1][_j] = _bones.GetChild(_j).GetComponent<MeshRenderer>();
            }
        }

        // The leftover bones are taken as the whole skeleton's children after the last part
        // object's sibling index. For example, with the last part at index 5 and 20 children,
        // children 6 to 19 fill 14 slots.
        int _sibilingIndex = tabs[_numberOfTabs - 1].go.transform.GetSiblingIndex() + 1;
        Transform _wholeSkeleton = tabs[0].go.transform;
        int _numberOfBonesExist = _wholeSkeleton.childCount;

        mr_bones[_numberOfTabs - 1] = new MeshRenderer[_numberOfBonesExist - _sibilingIndex];
        for(int _i = _sibilingIndex; _i < _numberOfBonesExist; _i++)
        {
            mr_bones[_numberOfTabs - 1][_i - _sibilingIndex] = _wholeSkeleton.GetChild(_i).GetComponent<MeshRenderer>();
        }
    }

    private void CreateUI()
    {
        numberOfTabs = str_tabs.Length;
        for (int _i = 0; _i < numberOfTabs; _i++)
        {
            UIManager.AddTab(str_tabs[_i]);
        }
    }

    private void SetInitialParameters()
    {
        // switch tab
        SwitchTab();

        Invoke("ShowTip", 1);
    }

    private void SwitchTab()
    {
        // On tab 0 every group, including the leftover bones, goes opaque.
        if (currentTab == 0)
        {
            for (int _i = 0; _i < mr_bones.Length; _i++)
            {
                Utilities.MakeOpaque(mr_bones[_i], 1, 0.5f);
            }
        }
        else
        {
            for (int _i = 0; _i < mr_bones.Length; _i++)
            {
                // Only group currentTab - 1 stays opaque; every other group, including the
                // leftovers, fades to transparent.
                if(_i == currentTab - 1)
                {
                    Utilities.MakeOpaque(mr_bones[_i], 1, 0.5f);
                }
                else
                {
                    Utilities.MakeTransparent(mr_bones[_i], 0, 0.5f);
                }
            }
        }

        SetCameraProperties();
    }

    private void SetCameraProperties()
    {
        CameraManager.SetCameraPan(tabs[currentTab].vec2_xPan.x, tabs[currentTab].vec2_xPan.y, tabs[currentTab].vec2_yPan.x, tabs[currentTab].vec2_yPan.y);
    }

    private void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    private void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
    }

    private void OnTabChange(int _prevTab, int _currentTab)
    {
        CancelInvoke();
        StopAllCoroutines();

        previousTab = (short)(_prevTab - 1);
        // The tab number is reduced by 1, so tab 3 selects tabs[2] and mr_bones[1].
        currentTab = (short)(_currentTab - 1);

        CameraManager.ChangeCameraTarget(tabs[currentTab].tr_cameraLocation, tabs[currentTab].tr_cameraTarget, 0.5f);

        // The camera move starts immediately, and the fade follows 0.1 s later; CancelInvoke above
        // drops a pending fade from a quick earlier change.
        Invoke(nameof(SwitchTab), 0.1f);

        Invoke("ShowTip", 1f);
    }

    [System.Serializable]
    private struct Tab
    {
        public GameObject go;

        public Transform tr_cameraLocation;
        public Transform tr_cameraTarget;

        public Vector2 vec2_xPan;
        public Vector2 vec2_yPan;
    }
}
