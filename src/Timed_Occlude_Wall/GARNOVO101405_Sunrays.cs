using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class GARNOVO101405_Sunrays : MonoBehaviour
{
    #region Variables

    // Public
    public MeshRenderer mr_wall;
    public Material mat_wallOpq, mat_wallFade;

    // Private
    GARNOVO101405_SolarCooker scr_solarCooker;
    Transform tr_cameraSetup;
    Transform tr_cameraLocation, tr_cameraTarget;

    /// <summary>
    /// Reference to sun rays object
    /// </summary>
    public List<LineRenderer> lr_sunrays;

    /// <summary>
    /// Wrapper of list, as nested list not serialized in unity
    /// </summary>
    [System.Serializable]
    public class VectorList
    {
        /// <summary>
        /// List to represent transforms
        /// </summary>
        public List<Transform> points;
    }

    [SerializeField]
    /// <summary>
    /// List of coordinates to form the every sun ray
    /// </summary>
    public List<VectorList> positions;
    int lengthOfLR;

    float chageCameraTargetInSeconds = 1;

    #endregion

    #region Unity callback functions

    void Start()
    {
        scr_solarCooker = transform.parent.parent.GetComponent<GARNOVO101405_SolarCooker>();
        tr_cameraSetup = transform.parent.parent.Find("CameraSetup");
        tr_cameraTarget = tr_cameraSetup.GetChild(2);
        tr_cameraLocation = tr_cameraSetup.GetChild(3);
        // The ray count is taken from lr_sunrays; positions needs at least this many entries.
        lengthOfLR = lr_sunrays.Count;
    }

    #endregion

    void GetSunraysPoints()
    {
        // For each LineRenderer Component
        for (int i = 0; i < lengthOfLR; ++i)
        {
            // Get children count
            int l_length = lr_sunrays[i].transform.childCount;

            // Clear existing points reference list
            positions[i].points.Clear();

            // Retrieve all sun ray point reference transforms
            for (int j = 0; j < l_length; ++j)
            {
                positions[i].points.Add(transform.GetChild(i).GetChild(j));
            }
        }
    }

    public void UpdateSunraysPoints()
    {
        // For each LineRenderer Component
        for (int i = 0; i < lengthOfLR; ++i)
        {
            lr_sunrays[i].positionCount = positions[i].points.Count;

            // Positions vector list
            List<Vector3> _vector3s = new List<Vector3>();

            // Set Line Renderer points
            int l_length = positions[i].points.Count;
            for (int j = 0; j < l_length; ++j)
            {
                _vector3s.Add(positions[i].points[j].localPosition);
            }

            // Set LineRenderer points
            lr_sunrays[i].SetPositions(_vector3s.ToArray());
        }
    }

    public void ShowSunraysAfterSeconds(float _afterSeconds)
    {
        // Started by name so it can take the delay argument; renaming the coroutine breaks this
        // call without warning.
        StartCoroutine("UpdateSunrays", _afterSeconds);
    }

    /// <summary>
    /// Coroutine to fade the wall and draw the sun rays
    /// </summary>
    /// <param name="_afterSeconds"></param>
    /// <returns></returns>
    IEnumerator UpdateSunrays (float _afterSeconds)
    {
        // ----- Initialization -----
        int _i = 0;

        Color32 startColor = new Color32((byte)255, (byte)255, (byte)255, (byte)255);
        Color32 endColor = new Color32((byte)255, (byte)255, (byte)255, (byte)0);

        // This is built once, so every ray step waits for the frame time measured when the
        // coroutine began.
        WaitForSeconds _deltaTimeBetweenRays = new WaitForSeconds(Time.deltaTime);

        // ----- Before Drawing Sun rays -----
        // Get Sun ray details
        GetSunraysPoints();

        // Prepare Line Renderers
        for (int j = 0; j < lengthOfLR; ++j)
        {
            // With _i at 0, each ray shrinks to its first reference point, so every ray needs at
            // least one point.
            lr_sunrays[j].positionCount = _i + 1;
            lr_sunrays[j].SetPosition(0, positions[j].points[_i].localPosition);
        }

        // ----- Wait till the inventory is closed -----
        CameraManager.isPanRequired = false;
        CameraManager.orbitAngle.x.minimum = 60;
        CameraManager.orbitAngle.x.maximum = 120;

        // Wait till completion of inventory closure
        yield return new WaitForSeconds(_afterSeconds);

        // Change camera target
        CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, chageCameraTargetInSeconds, false, true);
        // An extra half second after the camera move before the wall starts fading.
        yield return new WaitForSeconds(chageCameraTargetInSeconds + 0.5f);

        // ----- Occlude the opaque wall -----
        mr_wall.material = mat_wallFade;
        mr_wall.material.color = startColor;

        float _normalizedTimeLapsed = 0.0f;
        float _requiredTime = 0.6f;

        // The fade lasts about 0.6 s; at 0.016 s per frame each step adds about 0.027.
        while (_normalizedTimeLapsed < 1.0f)
        {
            _normalizedTimeLapsed += Time.deltaTime / _requiredTime;
            mr_wall.material.color = Color.Lerp(startColor, endColor, _normalizedTimeLapsed);
            yield return true;
        }

        // ----- Draw the sun rays -----
        for (int j = 0; j < lengthOfLR; ++j)
        {
            int _length = positions[j].points.Count;
            _i = 1;
            while (_i < _length)
            {
                Vector3 _startPos = positions[j].points[_i - 1].localPosition;
                Vector3 _endPos = positions[j].points[_i].localPosition;

                // Adds one point per segment, and that new end point slides from the previous
                // point to the next.
                lr_sunrays[j].positionCount = _i + 1;

                _normalizedTimeLapsed = 0.0f;
                // Duration in seconds equals segment length, so a 2-unit segment takes 2 s; a
                // zero-length one finishes in one step.
                _requiredTime = Vector3.Distance(_startPos, _endPos);

                while (_normalizedTimeLapsed < 1.0f)
                {
                    _normalizedTimeLapsed += Time.deltaTime / _requiredTime;
                    lr_sunrays[j].SetPosition(_i, Vector3.Lerp(_startPos, _endPos, _normalizedTimeLapsed));
                    yield return _deltaTimeBetweenRays;
                }
                _i++;
            }
        }

        // Reached only after every ray is drawn; Reset stopping coroutines prevents it.
        scr_solarCooker.ShowProceedButton();
    }

    #region Reset

    public void Reset()
    {
        // Reset activities
        mr_wall.material = mat_wallOpq;
        mat_wallFade.color = new Color(255, 255, 255, 255);

        // Turn off sun ray positions
        for (int i = 0; i < lengthOfLR; ++i)
        {
            // Zero positions hides every ray until it is drawn again.
            lr_sunrays[i].positionCount = 0;            
        }
        
        // Stop all delayed actions
        StopAllCoroutines();
    }
    #endregion

}
