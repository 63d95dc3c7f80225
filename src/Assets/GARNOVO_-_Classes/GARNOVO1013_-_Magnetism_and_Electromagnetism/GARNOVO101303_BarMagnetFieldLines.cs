/*
 * Guides the user through tracing field lines with a compass: the children of tr_Markings are
 * marking sets, worked through in order. Each frame, CheckMarkPosition enables the Mark button
 * only while the needle's mark point lies within markingBounds of the set's next point. Each Mark
 * reveals the point after that, colours the current one red and moves the signifier. After a set's
 * last point, the set is renamed "Completed" and coloured yellow, and the compass moves to the
 * next start position. After the final set, the signifier hides and Reset is enabled. The toggle
 * shows the line part whose index matches each completed set.
 */
using UnityEngine;
using UnityEngine.UI;
using PelmeLix;

/// <summary>
/// The user is going to drop a compass around the magnet which will cause the needle to point towards
/// the magnet, forming a magnetic line. The user have to drop the compass in the red marks in each of the magnetic line
/// </summary>
public class GARNOVO101303_BarMagnetFieldLines : MonoBehaviour
{
    public Transform tr_compass, tr_markingStartPosition;
    public Transform tr_compassSignifier, tr_Markings, tr_magneticLineParts;
    /// <summary>
    /// Half-widths of the accepted area: x along world x, y along world z.
    /// </summary>
    public Vector2 markingBounds;

    Transform tr_currentMarkingSet, tr_compassMarkPoint;

    bool isMarkingStarted;
    /// <summary>
    /// markPointIndex is the last confirmed point in the current set; currentMarkSet indexes both
    /// tr_Markings and compassStartPositions.
    /// </summary>
    int markPointIndex, currentMarkSet;

    /// <summary>
    /// One start position per marking set, indexed by currentMarkSet, so there must be at least as
    /// many entries as marking sets.
    /// </summary>
    Vector3[] compassStartPositions = new Vector3[] { new Vector3(-.97f, -.98f, .15f), new Vector3(-.91f, -.98f, .18f),
        new Vector3(-1, -.98f, -.18f), new Vector3(-.92f, -.98f, -.195f)
    };

    bool isLineShown;

    ParameterData parameters;

    string str_tab = "tab1", str_toggleName = "toggle1", str_buttonMark = "Mark", str_buttonReset = "Reset";

    // Start is called before the first frame update
    void Start()
    {
        UIManager.AddTab(str_tab);
        UIManager.AddToggle(str_tab, str_toggleName, false);
        UIManager.AddWorldSpaceButton(str_tab, str_buttonMark, tr_compass, new Vector3(.5f, 0.5f, 0));
        UIManager.AddWorldSpaceButton(str_tab, str_buttonReset, tr_compass, new Vector3(-.75f, 0.25f, 0));

        parameters = UIManager.GetParameterData();
        tr_compassMarkPoint = tr_compass.Find("Needle/MarkPoint");

        UIManager.OnParametersChange += OnParameterChange;

        parameters.toggle[str_toggleName].interactable = false;
        parameters.worldSpaceButton[str_buttonReset].Disable();
        // Reveals the first set's start and first target before any input.
        GetCurrentMarkingSet();
        tr_compassSignifier.gameObject.SetActive(true);
    }

    void OnDestroy()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    // Update is called once per frame
    void Update()
    {
        if (isMarkingStarted)
            CheckMarkPosition(tr_currentMarkingSet, markingBounds); 
    }

    void OnParameterChange(string _name)
    {
        if (_name == str_toggleName)
            ConnectLines(parameters.toggle[_name].isOn);
        else if (_name == str_buttonMark)
            AddMarking(); 
        else if (_name == str_buttonReset)
            Reset();
    }

    /// <summary>
    /// Reset the Experiment by clearing all the Child of the MarkingSets
    /// </summary>
    void Reset()
    {
        parameters.worldSpaceButton[str_buttonReset].Disable();
        // The counters are cleared before the compass is placed, because its position is read from
        // compassStartPositions[currentMarkSet].
        markPointIndex = 0;
        currentMarkSet = 0;
        tr_currentMarkingSet = null;
        ClearAllMarks();
        ClearAllLines();
        isLineShown = false;
        parameters.toggle[str_toggleName].interactable = false;
        parameters.toggle[str_toggleName].isOn = false;
        tr_compass.GetComponent<Compass>().SetPosition(compassStartPositions[currentMarkSet]);
        CameraManager.ChangeCameraTarget(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), .5f);
        isMarkingStarted = false;
        GetCurrentMarkingSet();
        tr_compassSignifier.gameObject.SetActive(true);
        
    }

    void ClearAllMarks()
    {
        for (int parent = 0; parent < tr_Markings.childCount; parent++)
        {
            for (int child = 0; child < tr_Markings.GetChild(parent).childCount; child++)
            {
                tr_Markings.GetChild(parent).GetChild(child).gameObject.SetActive(false);
                tr_Markings.GetChild(parent).GetChild(child).GetComponent<SpriteRenderer>().color = Color.white;
            }
            // Restoring the original name removes the "Completed" tag that ConnectLines looks for.
            tr_Markings.GetChild(parent).name = "Marking" + parent;
        }
    }

    void ClearAllLines()
    {
        for (int i = 0; i < tr_magneticLineParts.childCount; i++)
        {
            tr_magneticLineParts.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Get the current Marking Set based on the current mark set index
    /// </summary>
    void GetCurrentMarkingSet()
    {
        if (currentMarkSet < tr_Markings.childCount)
        {
            tr_currentMarkingSet = tr_Markings.GetChild(currentMarkSet);
            parameters.worldSpaceButton[str_buttonMark].Enable();
            // Children 0 and 1 are the start point and first target, so every set needs at least
            // two children.
            tr_currentMarkingSet.GetChild(0).gameObject.SetActive(true);
            tr_currentMarkingSet.GetChild(1).gameObject.SetActive(true);
            UpdateSignifierPosition();
            isMarkingStarted = true;
        }
    }

    bool isButtonOn;
    /// <summary>
    /// Check the Marking position and the Marking set completed Position
    /// </summary>
    /// <param name="_tr_markingSet"></param>
    /// <param name="_markingBounds"></param>
    bool CheckMarkPosition(Transform _tr_markingSet, Vector2 _markingBounds)
    {
        // Example with a 5-child set: targets are children 1 to 4; after the fourth Mark,
        // markPointIndex is 4, which exceeds 5 - 2 = 3, so the set finishes.
        if ((_tr_markingSet.childCount - 2) < markPointIndex)
        {
            FinishMark();
            return false;
        }

        // The target is always the point after the last confirmed one.
        Vector3 _markTarget = _tr_markingSet.GetChild(markPointIndex + 1).position;

        if (tr_compassMarkPoint.position.x < _markTarget.x + _markingBounds.x)
            if (tr_compassMarkPoint.position.x > _markTarget.x - _markingBounds.x)
                if (tr_compassMarkPoint.position.z < _markTarget.z + _markingBounds.y)
                    if (tr_compassMarkPoint.position.z > _markTarget.z - _markingBounds.y)
                    {
                        // isButtonOn remembers the previous frame's result, so Enable and Disable
                        // are called only when the result changes, not every frame.
                        if (!isButtonOn)
                            parameters.worldSpaceButton[str_buttonMark].Enable();

                        isButtonOn = true;
                        return true;
                    }

        if (isButtonOn)
            parameters.worldSpaceButton[str_buttonMark].Disable();

        isButtonOn = false;

        return false;
    }

    void FinishMark()
    {
        markPointIndex = 0;
        tr_currentMarkingSet.name = "Completed";
        // Restores the label, which AddMarking switched to "End" for the set's last mark.
        parameters.worldSpaceButton[str_buttonMark].ChangeButtonKey("Mark");
        parameters.toggle[str_toggleName].interactable = true;

        for (int i = 0; i < tr_currentMarkingSet.childCount; i++)
            tr_currentMarkingSet.GetChild(i).GetComponent<SpriteRenderer>().color = Color.yellow;

        currentMarkSet++;

        if (currentMarkSet < tr_Markings.childCount)
        {
            tr_compass.GetComponent<Compass>().SetPosition(compassStartPositions[currentMarkSet]);
        }
        else
        {
            tr_compassSignifier.gameObject.SetActive(false);
            parameters.worldSpaceButton[str_buttonReset].Enable();
        }

        // Reapplies the toggle's current state so a set just completed gets its line if lines are
        // already shown.
        ConnectLines(isLineShown);

        isMarkingStarted = false;
        // With all sets done, GetCurrentMarkingSet does nothing and marking stays stopped until
        // Reset.
        GetCurrentMarkingSet();
    }

    void AddMarking()
    {
        parameters.worldSpaceButton[str_buttonMark].Disable();

        // Reveals the point after the next target so the user sees where the line goes; skipped
        // near the set's end.
        if (markPointIndex + 2 < tr_currentMarkingSet.childCount)
            tr_currentMarkingSet.GetChild(markPointIndex + 2).gameObject.SetActive(true);

        tr_currentMarkingSet.GetChild(markPointIndex).GetComponent<SpriteRenderer>().color = Color.red;
        tr_currentMarkingSet.GetChild(markPointIndex).gameObject.SetActive(true);

        markPointIndex++;

        UpdateSignifierPosition();

        // In the 5-child example, after the third Mark markPointIndex is 3, and 3 + 2 is not below
        // 5, so the button reads "End" for the final point.
        if (markPointIndex + 2 < tr_currentMarkingSet.childCount)
            parameters.worldSpaceButton[str_buttonMark].ChangeButtonKey("Mark");
        else parameters.worldSpaceButton[str_buttonMark].ChangeButtonKey("End");
    }

    void Mark()
    {
        GameObject _mark = transform.Find("SetUp/Marks/dot").gameObject;
        GameObject _newMark = Instantiate(_mark, transform.Find("SetUp/Marks"));
        Vector3 _newMarkPosition = tr_compassMarkPoint.position;
        _newMarkPosition.y = _mark.transform.position.y;
        _newMark.transform.position = _newMarkPosition;
    }

    void ConnectLines(bool _show)
    {
        isLineShown = _show;

        // Line part i pairs with marking set i, so tr_magneticLineParts needs at least as many
        // children as tr_Markings.
        for (int i = 0; i < tr_Markings.childCount; i++)
        {
            if (_show)
            {
                if (tr_Markings.GetChild(i).name == "Completed")
                    tr_magneticLineParts.GetChild(i).gameObject.SetActive(true);
            }
            else tr_magneticLineParts.GetChild(i).gameObject.SetActive(false);
        }

        if (_show)
            UIManager.ShowTip(1);
    }

    /// <summary>
    /// Update the signifier position and rotation based on the markpoints
    /// </summary>
    void UpdateSignifierPosition()
    {
        Vector3 _sigPos = tr_currentMarkingSet.GetChild(markPointIndex).position;
        tr_compassSignifier.position = _sigPos;

        if (markPointIndex + 1 < tr_currentMarkingSet.childCount)
        {
            _sigPos = tr_currentMarkingSet.GetChild(markPointIndex + 1).position;
            // Example: if the next point lies straight along +x, Atan2(0, negative) is 180°, plus
            // 90 gives 270, and a y rotation of -270 (that is, 90) turns the signifier's forward
            // from +z to +x, toward that point.
            float _angle = Mathf.Atan2(tr_compassSignifier.position.z - _sigPos.z, tr_compassSignifier.position.x - _sigPos.x) * Mathf.Rad2Deg + 90;
            tr_compassSignifier.rotation = Quaternion.Euler(0, -_angle, 0);
            // The second child gets the same world rotation as its parent.
            tr_compassSignifier.GetChild(1).rotation = Quaternion.Euler(0, -_angle, 0);
        }
    }
}
