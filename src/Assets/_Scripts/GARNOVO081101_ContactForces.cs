using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using PelmeLix;

/// <summary>
/// Three tabs: weight lifting, a bullock cart, and a stone ball pushed along a road.
/// </summary>
public class GARNOVO081101_ContactForces : MonoBehaviour
{
    ParameterData parameter;

    /// <summary>
    /// One-based, as UIManager reports it. Arrays are indexed with currentTab - 1.
    /// </summary>
    int currentTab = 1;

    string[] str_Tabs = { "muscularForceHuman", "muscularForceAnimal", "frictionalForce" };
    string[] str_Toggles = { "showForcesA", "showForcesB", "showForcesC" };

    string[] str_Sliders = { "weightA", "weightB" };
    List<string> str_weights = new List<string>() {"5kg", "10kg", "15kg", "20kg"};//string values for slider
    List<string> str_sackLoads = new List<string>() { "15kg", "30kg", "45kg", "60kg", "75kg" };

    string str_push = "push";
    string str_reset = "reset";

    float load;

    public Transform tr_weight;// visual movement of the weight
    public Transform tr_grip;// added to 'weight' by grip bones in the animation

    public GameObject[] go_weights;

    public Animator anim_liftAnim;//animation for the neck and leg
    public Animator anim_cowAnim;//animation to move bullocks legs

    public GameObject[] go_cartWheels;//wheels of cart
    public GameObject[] go_sacks;

    public Transform tr_ball;//refers the ball in the stone roll animation
    public Transform tr_ballSpawn;//takes existing location of the ball
    public Rigidbody rb_ball;
    
    public GameObject[] go_arrows;

    public GameObject[] go_Scenes;//for visible property of camera and scripts

    public Material mat_road;//materials for changing road texture

    /// <summary>
    /// Orbit radius per tab, in tab order. The three components are passed to CameraManager.Radius.
    /// </summary>
    Vector3[] camRadius = new Vector3[] { 
        new Vector3(10, 25, 15),
        new Vector3(25, 75, 75),
        new Vector3(25, 75, 75)
    };

    float _roadOffset;

    void Start()
    {
        CreateUI();

        SetInitialParameters();

        SubscribeEvents();
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void CreateUI()
    {
        // Loops a fixed 3, so str_Tabs and str_Toggles need at least three entries.
        for (int i = 0; i < 3; i++)
        {
            UIManager.AddTab(str_Tabs[i]);

            UIManager.AddToggle(str_Tabs[i], str_Toggles[i], true);//toggle for the arrows
        }

        // The value is an index 0..3 into str_weights. ChangeWeight shows the go_weights entry
        // equal to it.
        UIManager.AddSlider(str_Tabs[0], str_Sliders[0], "Kg", 0, 3, 0, 0, null, str_weights);//slider for for change of weight
        // The value 1..5 is the number of sacks shown.
        UIManager.AddSlider(str_Tabs[1], str_Sliders[1], "Kg", 1, 5, 1, 0, null, str_sackLoads);//slider for cart
        UIManager.AddWorldSpaceButton(str_Tabs[2], str_push, tr_ball, 10f*Vector3.up);//button to move the stone ball
        UIManager.AddWorldSpaceButton(str_Tabs[2], str_reset, tr_ball, 10f*Vector3.up);//button to reset the stone ball

        parameter = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        parameter.worldSpaceButton[str_reset].Disable();

        Invoke("ShowTip", 1f);
    }

    void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;
    }

    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;
    }

    void OnParameterChange(string _param)
    {
        if (_param == str_push)//when push button is clicked
        {
            StartCoroutine(OnPush());
        }
        else if (_param == str_reset)//when reset button is clicked
        {
            OnReset();
        }
        else if (_param == str_Sliders[1])//when slider for cart is manipulated
        {
            MoveCart(parameter.slider[str_Sliders[1]].value);
        }
        else if (_param == str_Sliders[0])//when slider for weight is manipulated
        {
            ChangeWeight(parameter.slider[str_Sliders[0]].value);
        }
        else if (_param == str_Toggles[currentTab - 1])//when toggle for the arrows is changed
        {
            go_arrows[currentTab-1].SetActive(parameter.toggle[str_Toggles[currentTab - 1]].isOn);
            // Each tab has a second arrow at index tab+2: tab 1 toggles 0 and 3, tab 2 toggles 1
            // and 4, tab 3 toggles 2 and 5. go_arrows needs six entries.
            go_arrows[currentTab + 2].SetActive(parameter.toggle[str_Toggles[currentTab - 1]].isOn);
        }
    }

    void OnTabChange(int _prevTab, int _currentTab)
    {
        CancelInvoke();
        currentTab = _currentTab;

        CameraManager.orbitRadius = new CameraManager.Radius(camRadius[currentTab-1].x, camRadius[currentTab - 1].y, camRadius[currentTab - 1].z);
        CameraManager.ResetCamera();

        // OnReset also stops coroutines, which ends a running OnPush.
        OnReset();//to reset all changes

        //disable/enable scene by comapring the name
        foreach (GameObject item in go_Scenes)
        {
            // A scene object is shown only if its name equals the tab name exactly.
            item.SetActive((item.name.CompareTo(str_Tabs[currentTab - 1]) == 0));
        }

        if(_currentTab == 1 || _currentTab == 2)//if scene is 'A' or 'B' to call for tips after delay
        {
            Invoke("ShowTip", 1f);
        }
    }

    void Update()
    {
        if(currentTab == 2)//if scene is 2 then wheels of the cart rotate and the road is animated
        {
            go_cartWheels[0].transform.Rotate(Vector3.right * anim_cowAnim.speed * Time.deltaTime * 50f);
            go_cartWheels[1].transform.Rotate(Vector3.right * anim_cowAnim.speed * Time.deltaTime * 50f);//speed factor

            // The scroll rate follows the cart's animator speed, so a heavier load scrolls the
            // road more slowly.
            _roadOffset -= Time.fixedDeltaTime * 0.1f * anim_cowAnim.speed;
            mat_road.SetTextureOffset("_MainTex", new Vector2(_roadOffset, 0f)); 
        }
        else if(currentTab == 1)//if scene is 1 then weight moves according to grip bones in animation
        {
            tr_weight.position = tr_grip.position;
            tr_weight.eulerAngles = new Vector3(tr_grip.eulerAngles.x, tr_grip.eulerAngles.y,0);//to give assymetric filp to weight

            if(anim_liftAnim.GetCurrentAnimatorStateInfo(0).IsName("Take 001"))//to better the animation of the arrow
            {
                // Same 0..3 load range, but a larger output range while "Take 001" is the current
                // state.
                go_arrows[0].GetComponent<ArrowController>().ScaleToRange(load, 0f, 3f, 2f, 0.5f);
            }
            else
            {
                go_arrows[0].GetComponent<ArrowController>().ScaleToRange(load, 0f, 3f, 0.75f, 0.2f);//to animate arrow according load
            }
            
        }
    }

    //apply reaction force and show arrows accordingly for the stone animation
    IEnumerator OnPush()
    {
        parameter.worldSpaceButton[str_push].Disable();

        go_arrows[2].transform.Find("Push").gameObject.SetActive(true);
        go_arrows[2].transform.Find("Friction").gameObject.SetActive(true);

        rb_ball.isKinematic = false;

        rb_ball.velocity = Vector3.right * 5f;

        // The ball gets 20 s to roll before the reset button appears. The Push arrow stays on.
        yield return new WaitForSeconds(20f);

        go_arrows[2].transform.Find("Friction").gameObject.SetActive(false);

        parameter.worldSpaceButton[str_reset].Enable();

        ShowTip();
    }

    //reset all parameters
    void OnReset()
    {
        StopAllCoroutines();

        rb_ball.isKinematic = true;

        tr_ball.position = tr_ballSpawn.position;

        parameter.worldSpaceButton[str_reset].Disable();
        parameter.worldSpaceButton[str_push].Enable();

        go_arrows[2].transform.Find("Push").gameObject.SetActive(false);
        go_arrows[2].transform.Find("Friction").gameObject.SetActive(false);
    }

    //function receving value of the slider and active sack according to it
    //arrows also adjust according the slider value
    void MoveCart(float _load)
    {
        // Load 1 gives speed 0.9 and load 5 gives 0.5. Wheels and road use this speed too.
        anim_cowAnim.speed = 1f - _load / 10f;

        for (int i = 0; i < 5; i++)
        {
            // Load 3 shows sacks 0–2.
            go_sacks[i].SetActive((i < _load));
        }

        go_arrows[1].GetComponent<ArrowController>().ScaleToRange(_load, 1f, 5f, 2.5f, 0.5f);//to animate arrow according load
    }

    #region CHANGEWEIGHT
    //cahnges weight similar to the above function
    void ChangeWeight(float _load)
    {
        load = _load;
        // Load 0 keeps speed 1 and load 3 gives 0.25.
        anim_liftAnim.speed = 1f - _load / 4f;

        for (int i = 0; i < 4; i++)
        {
            // Only a whole-number value matches an entry, and then exactly one weight model is
            // visible.
            go_weights[i].SetActive(i == _load);
        }

        go_arrows[3].GetComponent<ArrowController>().ScaleToRange(_load, 0f, 3f, 1f, 0.25f);//to animate arrow according load
    } 
    #endregion
}
