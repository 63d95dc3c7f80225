using PelmeLix;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GARNOVO100601_Stomata : MonoBehaviour
{
    public Transform tr_labels;

    public GameObject go_water;

    /// <summary>
    /// To Toggle the labels on and off
    /// </summary>
    public bool isShowLabel = true;

    /// <summary>
    /// This funtion to load and reset its respective scene.
    /// </summary>
    public void Reset()
    {
        // Reloading the active scene by name discards all runtime state, including label
        // visibility.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// To Toggle the labels to ON/OFF
    /// </summary>
    public void ToggleLabels()
    {
        isShowLabel = !isShowLabel;

        if (isShowLabel == true)
        {
            // Only the first two children of tr_labels are switched, so it must have at least two.
            tr_labels.GetChild(0).gameObject.SetActive(true);             
            tr_labels.GetChild(1).gameObject.SetActive(true);             
        }
        else             {
            tr_labels.GetChild(0).gameObject.SetActive(false);             
            tr_labels.GetChild(1).gameObject.SetActive(false);             
        }
    }

    /// <summary>
    /// This function will check the water is disabled or enabled if disabled labels will be turned off not, it will turn on.
    /// </summary>
    void Update()
    { 
        // Update runs every frame and overrides ToggleLabels. Labels show only while go_water is
        // active and isShowLabel is true.
        if (go_water.activeSelf && isShowLabel == true)         {
            tr_labels.GetChild(0).gameObject.SetActive(true);             
            tr_labels.GetChild(1).gameObject.SetActive(true);             
        }
        else             {
            tr_labels.GetChild(0).gameObject.SetActive(false);             
            tr_labels.GetChild(1).gameObject.SetActive(false);             
        }
    }
}
