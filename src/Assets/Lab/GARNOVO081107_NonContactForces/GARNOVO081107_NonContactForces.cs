using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using PelmeLix;

public class GARNOVO081107_NonContactForces : MonoBehaviour
{
  //UI variables
  // Parameter variables to store all the created UI
  ParameterData parameter;

  // To store current tab as per current inspection
  int currentTab = 1;

  // Stores all scene for each tab
  public GameObject[] go_scenes;

  // Array to store camera default position for each scene
  public Transform[] tr_camPositions;

  // Array to store transform to focus for each scene
  public Transform[] tr_camTargets;

  // Magnetic tab UI varriables
  string str_tabMagnetic = "magneticForce";

  string str_reverse = "reverse";    // To flip over the magnet

  string str_reset1 = "reset1";     // To reset to initial position
  string str_magStrength = "magneticStrength"; // Magnetic strength of magnet
  List<string> str_magSliderText = new List<string>{"low", "medium", "high"};
  string str_showForces1 = "showForces1"; // To show force



  // 3D object varriables of magnetic scene
  public Collider col_magnet1;    // First magnet
  public Collider col_magnet2;    // Second magnet
  public Collider col_pencil1;    // First pencil
  public Collider col_pencil2;    // Second pencil
  public Collider col_pencil3;    // Third pencil
  public Transform tr_mag1Spawn;  // To store initial transform of magnet1
  public Transform tr_mag2Spawn;  // To store initial transform of magnet2
  public Transform tr_pen1Spawn;  // To store initial transform of pencil1
  public Transform tr_pen2Spawn;  // To store initial transform of pencil2
  public Transform tr_pen3Spawn;  // To store initial transform of pencil3

  // Local variables of magnetic scene
  float magForce = -2f;      // To store magnetitude of the force
  bool isDragging = false;      // To check whether the manget is beign dragged
  bool isFallen = false;      // To check whether the manget is fallen

  // Tween variables
  Tween tw_magnet1Reverse;      // Tween to flip the magnet

  // Vector value for storing mouse offset while dragging
  Vector3 vec_dragOffsetForMagnet2;

  // All arrows in magnetic scene
  public ArrowController[] arr_tab1Forces;



  // Electrostatic tab UI varriables
  string str_tabElectro = "electrostaticForce";

  string str_rub1 = "rub1";       // To rub the first body
  string str_test1 = "test1";      // To test the first body
  string str_rub2 = "rub2";       // To rub the second body
  string str_test2 = "test2";      // To test the second body
  string str_reset2 = "reset2";     // To reset to initial poistion
  string str_toggleObject2 = "chooseSubstance";  // To choose the z axis body
  List<string> str_objectList2 = new List<string>{"straw", "glassRod", "spoon"};
  string str_showForces2 = "showForces2"; // To show force



  // 3D object varriables of electrostatic scene
  public Transform tr_body1;      // First body
  public Transform tr_body2;      // Second body
  public Transform tr_thread;      // Thread holded by the first body
  public Transform tr_body1Landing;    // To store landing position of the first body
  public Transform tr_body1Spawn;    // To store initial transform of the first body
  public Transform tr_body2Spawn;    // To store initial transform of the second body
  public GameObject[] go_body2Set;    // To store all the choosable meterials of second body

  // Tween variables
  Tween tw_body2Init;        // Tween to move the body from its spawn
  Tween tw_body2Rub;        // Tween to rub the body in a loop
  Tween tw_body2Lift;        // Tween to lift the body
  Tween tw_body2Rot;        // Tween to rotate the body
  Tween tw_body2Retract;      // Tween to retract the body to its spawn
  Tween tw_body1Attract;      // Tween to attract the body towards the body
  Tween tw_body1Move;        // Tween to move the body to its landing position
  Tween tw_body1Rot;        // Tween to rotate the body
  Tween tw_body1Rub;        // Tween to rub the body in a loop
  Tween tw_body1Repel;      // Tween to repel the body from the body

  // All arrows in electro scene
  public ArrowController[] arr_tab2Attract;  // All attract arrows
  public ArrowController[] arr_tab2Repel;   // All repel arrows



  // Gravity tab UI varriables
  string str_tabGravity = "gravitationalForce";

  string str_drop = "drop";      // To drop the body
  string str_reset3 = "reset3";     // To reset to initial position
  string str_toggleObject3 = "chooseObject";   // To choose the body
  List<string> str_objectList3 = new List<string>{"stone", "coin", "spoon"};
  string str_gravForce = "gravitationalForce2"; // Gravitational constant

  // Gravitational constant text of planets
  List<string> str_gravForceText = new List<string>{"spaceship", "moon", "earth"};
  string str_showForces3 = "showForces3";     // To show force



  // 3D objects variables of gravity scene
  public Rigidbody[] rb_bodies;    // All objects to drop
  public Transform tr_clampLeft;    // Left clamp
  public Transform tr_clampRight;    // Right clamp
  /// <summary>
  /// Indexed by the selected gravity object, in the order stone, coin, spoon.
  /// </summary>
  float[] clampRotations = new float[]{35f,5f,8f};  // Rotation values of clamps
  public Transform[] tr_bodySpawn;  // Spawn transform for all the bodies

  // Arrows in gravity scene
  public ArrowController arr_tab3Force;  // Arrow controller for force



  // Common variables
  public Transform tr_dragSignifier;  // To store dragging signifier object
  public Transform tr_dragSignifierEndPos;  // To store end position of dragging signifier
  Color color_dragStart = new Color(0,0,0,1);    // Start alpha of signifier
  Color color_dragEnd = new Color(0,0,0,1);    // End alpha of signifier
  bool isShowSignifier = true;    // To check whether to activate signifier


  //================================================
  //		Event subscriptions and unsubscriptions
  //================================================

  void Start()
  {
    //Create UI
    CreateUI();
    //Set the initial values for the parameter on UI Manager
    SetInitialParameters();
    // Subscribe to the events, 
    SubscribeEvents();
  }

  /// <summary>
  /// Removes the handlers from UIManager's events so they stop calling this component once it is
  /// destroyed.
  /// </summary>
  void OnDestroy()
  {
    UnsubscribeEvents();
  }

  //Creates A UI -> Tabs, Panels, Buttons, Sliders ect..... Using the UIManager
  void CreateUI()
  {
    //Create tabs
    UIManager.AddTab(str_tabMagnetic);
    // To reverse the magnet
    UIManager.AddWorldSpaceButton(str_tabMagnetic, str_reverse, col_magnet1.transform, Vector3.up * 0.5f);
    // To reset magnet
    UIManager.AddWorldSpaceButton(str_tabMagnetic, str_reset1, col_magnet1.transform, Vector3.up * 0.5f);
    // Slider to control magnetic force
    UIManager.AddSlider(str_tabMagnetic, str_magStrength, string.Empty, 1f, 3f, 2f, 1, null, str_magSliderText);
    // To show arrow
    UIManager.AddToggle(str_tabMagnetic, str_showForces1);



    // Create tabs
    UIManager.AddTab(str_tabElectro);
    // To rub body1
    UIManager.AddWorldSpaceButton(str_tabElectro, str_rub1, tr_body2, new Vector3(-0.5f,0.5f));
    // To test body 1
    UIManager.AddWorldSpaceButton(str_tabElectro, str_test1, tr_body2, new Vector3(-0.5f,0.5f));
    // To rub body 2
    UIManager.AddWorldSpaceButton(str_tabElectro, str_rub2, tr_body1, new Vector3(0.5f,-0.5f));
    // To test body 2
    UIManager.AddWorldSpaceButton(str_tabElectro, str_test2, tr_body2, new Vector3(-0.5f,0.5f));
    // To reset
    UIManager.AddWorldSpaceButton(str_tabElectro, str_reset2, tr_body2, new Vector3(-0.5f,0.5f));
    // To toggle body 2
    UIManager.AddToggleGroup(str_tabElectro, str_toggleObject2, str_objectList2);
    // To show arrow
    UIManager.AddToggle(str_tabElectro, str_showForces2);



    // Create tabs
    UIManager.AddTab(str_tabGravity);
    // To drop body
    UIManager.AddWorldSpaceButton(str_tabGravity, str_drop, tr_clampLeft, new Vector3(0.5f,-0.5f));
    // To reset
    UIManager.AddWorldSpaceButton(str_tabGravity, str_reset3, tr_clampLeft, Vector3.up * -1f);
    // Slider to set gravitation constant
    UIManager.AddSlider(str_tabGravity, str_gravForce, string.Empty, 0f, 1f, 1f, 1, null, str_gravForceText);
    // To toggle the object to drop
    UIManager.AddToggleGroup(str_tabGravity, str_toggleObject3, str_objectList3);
    // To show arrow
    UIManager.AddToggle(str_tabGravity, str_showForces3);


    //Get a reference of parameter that stores all the UI elements: maintain consisttency throughout the experiment with reference to main function calls -> only one call to get data and pass to necessary functions.
    parameter = UIManager.GetParameterData();
  }



  // Method to set initial parameters such as
  //- Initializing the variables and  Tweens
  void SetInitialParameters()
  {
    // Initialize first reset button to disable
    parameter.worldSpaceButton[str_reset1].Disable();

    // First magnet tween to flip the magnet
    tw_magnet1Reverse = col_magnet1.transform.
                DORotate(new Vector3(-90f, 180f), 1f, RotateMode.Fast);

    // Initialize rub, test and reset buttons statuses
    parameter.worldSpaceButton[str_rub1].Enable();
    parameter.worldSpaceButton[str_test1].Disable();
    parameter.worldSpaceButton[str_rub2].Disable();
    parameter.worldSpaceButton[str_test2].Disable();
    parameter.worldSpaceButton[str_reset2].Disable();

    // Body moves to fixed landing position
    tw_body2Init = tr_body2.
                DOMove(tr_body1Landing.position + new Vector3(0f,0f,-0.5f), 0.5f);

    // Body 2 rubs in a loop
    tw_body2Rub = tr_body2.
                DOMoveZ(0.5f, 0.25f).SetLoops(6, LoopType.Yoyo);

    // Body lifts above
    tw_body2Lift = tr_body2.
                DOMove(new Vector3(0.31f, 1.1f), 1f);

    // Body 2 rotates
    tw_body2Rot = tr_body2.
                DORotate(new Vector3(10f,270f), 1f, RotateMode.Fast);

    // Body 1 attracts
    tw_body1Attract = tr_thread.
                DOLocalRotate(new Vector3(-5f,0f, -40f), 1f, RotateMode.Fast);

    // Body 1 rub in a loop
    tw_body1Rub = tr_body1.
                DOMoveZ(0.5f, 0.25f).SetLoops(6, LoopType.Yoyo);
    
    // Body 1 moves
    tw_body1Move = tr_body1.
                DOMove(tr_body1Landing.position, 1f);
                    
    // Body 1 rotates
    tw_body1Rot = tr_body1.
                DORotate(tr_body1Landing.eulerAngles, 1f, RotateMode.Fast);

    // Body 1 repels
    tw_body1Repel = tr_thread.
                DOLocalRotate(new Vector3(5f,0f, -40f), 1f, RotateMode.Fast);

    // Initialize drop and reset buttons statuses
    parameter.worldSpaceButton[str_drop].Enable();
    parameter.worldSpaceButton[str_reset3].Disable();

    // Initialize both drag signifier colors
    color_dragStart = new Color(0,0,0,1);
    color_dragEnd = new Color(0,0,0,1);

    // Store mouse small drag signifier object
    tr_dragSignifier = GameObject.Find("MasterCanvas").transform.Find("Signifiers/Drag");

    // Activate drag signifier
    tr_dragSignifier.gameObject.SetActive(true);

    // Start Coroutine to animate drag signifier
    StartCoroutine("ShowSignifier");
  } // SetInitialParameters ends


  // Method to create the subscription for all events happening in the program.
  void SubscribeEvents()
  {
    UIManager.OnParametersChange += OnParameterChange;
    UIManager.OnTabChange += OnTabChange;
  }


  // Method to clear all subscriptions.
  void UnsubscribeEvents()
  {
    UIManager.OnParametersChange -= OnParameterChange;
    UIManager.OnTabChange -= OnTabChange;
  }



  void OnTabChange(int _prevTab, int _currentTab)
  {
    currentTab = _currentTab;
    // Tabs are numbered from 1, so every per-tab array is indexed with currentTab-1.
    CameraManager.ChangeCameraWindow(tr_camPositions[currentTab-1], tr_camTargets[currentTab-1]);
    // The scene swap and reset run 0.15 s after the camera change is requested, not in the same
    // frame.
    Invoke("ResetTab",0.15f);
  }
  void ResetTab()
  {
    // Assumes exactly three scenes. Only the current tab's scene stays active.
    for(int i=0; i<3; i++)
    {
      go_scenes[i].SetActive(i==currentTab-1);
    }
    switch(currentTab)
    {
      case 1:
        Reset1();
        break;

      case 2:
        Reset2();
        break;

      case 3:
        Reset3();
        break;
    }
    // The drag signifier is only used on the magnet tab. ResetTab runs after the reset, so the
    // signifier restarts even though the reset stopped all coroutines.
    SignifierControl(currentTab == 1);
  }



  // Method to set up the changes when a parameter is changed.
  void OnParameterChange(string _parameter)
  {
    //FIRST TAB: MAGNETS
    //To reverse the second magnet
    if(_parameter == str_reverse)
    {
      StartCoroutine(MagnetReverse());
    }

    //To increase or decrease the magnetic force
    else if(_parameter == str_magStrength)
    {
      // Keep the sign, which records which pole of magnet1 faces up, and take the magnitude from
      // the slider. Example: magForce -2 with the slider at 3 becomes -3.
      magForce = Mathf.Sign(magForce) * parameter.slider[str_magStrength].value;
      // Slider range 1..3 gives magnet2 a scale of 0.5..1.5. This scale feeds the contact distance
      // used in Update and in ShowTip.
      col_magnet2.transform.localScale = parameter.slider[str_magStrength].value * 0.5f * Vector3.one;
    }


    //To reset first tab
    else if(_parameter == str_reset1)
    {
      Reset1();
    }


    //To show the forces
    else if(_parameter == str_showForces1)
    {
      // All magnet arrows share one parent, so the toggle hides or shows them together without
      // disturbing which of each pair is active.
      arr_tab1Forces[0].transform.parent.gameObject.SetActive(parameter.toggle[str_showForces1].isOn);
    }



    //SECOND TAB: BODIES
    //To rub the first body
    else if(_parameter == str_rub1)
    {
      StartCoroutine(Rub1());
    }

    //To test the first body
    else if(_parameter == str_test1)
    {
      StartCoroutine(Test1());
    }

    //To rub the second body
    else if(_parameter == str_rub2)
    {
      StartCoroutine(Rub2());
    }

    //To test the second body
    else if(_parameter == str_test2)
    {
      StartCoroutine(Test2());
    }

    //To reset the experiment
    else if(_parameter == str_reset2)
    {
      Reset2();
    }

    //To choose the second body
    else if(_parameter == str_toggleObject2)
    {
      for(int i=0; i<3; i++)
      {
        // Assumes three selectable bodies, ordered like str_objectList2.
        go_body2Set[i].gameObject.SetActive(i == parameter.toggleGroup[str_toggleObject2].selected);
      }
    }

    //To show the forces
    else if(_parameter == str_showForces2)
    {
      arr_tab2Attract[0].transform.parent.gameObject.SetActive
      (parameter.toggle[str_showForces2].isOn);
    }
    


    //Third TAB: PLANETS
    //To drop the body
    else if(_parameter == str_drop)
    {
      StartCoroutine(Drop());
    }

    //To choose object
    else if(_parameter == str_toggleObject3)
    {
      ToggleObject();
    }

    //To reset the experiment
    else if(_parameter == str_reset3)
    {
      Reset3();
    }

    //Changes the gravitational constant
    else if(_parameter == str_gravForce)
    {
      // The arrow is rescaled only while it is shown. Turning it on rescales it from the current
      // slider value.
      if(parameter.toggle[str_showForces3].isOn)
      arr_tab3Force.ScaleToRange(parameter.slider[str_gravForce].value,0f,1f,0.5f,0f);
    }

    //To show the forces
    else if(_parameter == str_showForces3)
    {
      arr_tab3Force.gameObject.SetActive(parameter.toggle[str_showForces3].isOn);

      if(parameter.toggle[str_showForces3].isOn)
      {
        arr_tab3Force.ScaleToRange(parameter.slider[str_gravForce].value,0f,1f,0.5f,0f);
      }
    }
  }



  // Update is called once per frame
  void Update()
  {
    switch(currentTab)
    {
      case 1:
        // Contact distance is half the sum of both magnets' x scales. Example: scales 1 and 1.5
        // give 1.25. Magnet2's scale follows the strength slider, so a stronger magnet also stops
        // farther away.
        float _thresholdMin = (col_magnet1.transform.localScale.x + col_magnet2.transform.localScale.x) * 0.5f;
        MagneticForces(_thresholdMin);
        DragHandler(_thresholdMin);
        break;

      case 2:
        ElectroArrowHandler();
        break;

      case 3:
        GravForces();
        break;
    }
  }


  // Method to handle the magnetic forces
  void MagneticForces(float _thresholdMin)
  {
    float _dist = Vector3.Distance(col_magnet1.transform.position, col_magnet2.transform.position);

    // Force acts only between contact distance and 1.8 units and falls off as 1/distance. Example:
    // magForce -2 at distance 1 gives a push of -2 along x per second.
    if(_dist < 1.8f && _dist > _thresholdMin)
    {
      // The impulse is scaled by deltaTime, so it behaves as a steady per-second force whatever
      // the frame rate. The sign of magForce sets the push direction.
      col_magnet1.attachedRigidbody.AddForce( Vector3.right * magForce / _dist * Time.deltaTime, ForceMode.Impulse);
    }


    // A tilt past 275 degrees on x counts as the magnet having fallen. isFallen latches this so
    // the lockout runs once, until Reset1 clears it.
    if(col_magnet1.transform.eulerAngles.x > 275f && !isFallen)
    {
      isFallen = true;
      SignifierControl(false);
      parameter.slider[str_magStrength].interactable = false;
      parameter.worldSpaceButton[str_reverse].Disable();
      parameter.worldSpaceButton[str_reset1].Enable();
    }


    //To increase the size of the force with increase of magnetitude
    if(parameter.toggle[str_showForces1].isOn)
    {
      foreach (ArrowController i in arr_tab1Forces)
      {
        if(i.gameObject.activeSelf)
        i.ScaleToRange(Vector3.Magnitude(Vector3.right * magForce / (_dist)), 0f, 0.5f, 0.3f);
      }
    }
  }


  //Method to handle magnet drag
  void DragHandler(float _thresholdMin)
  {
    //Ray variable to store cast from cursor position
    Ray _ray = CameraManager.mainCamera.ScreenPointToRay(Input.mousePosition);
    
    RaycastHit _hit;
    //Send ray to check for collider
    if(Physics.Raycast(_ray, out _hit) && _hit.collider == col_magnet2 && Input.GetMouseButtonDown(0))
    {
      isDragging = true;
      SignifierControl(false);
      //Stores magnet position on screen
      Vector3 pos = CameraManager.mainCamera.WorldToScreenPoint(col_magnet2.transform.position);

      //Stores mouse position
      Vector3 mousePos = Input.mousePosition;
      // Use the magnet's screen depth so ScreenToWorldPoint lands on the magnet's own depth.
      mousePos.z = pos.z;

      //Stores offset between magnet position and mouse position
      vec_dragOffsetForMagnet2 = col_magnet2.transform.position - CameraManager.mainCamera.ScreenToWorldPoint(mousePos);
    }


    //To stop dragging on releasing mouse
    if(Input.GetMouseButtonUp(0))
    {
      isDragging = false;
      // The signifier returns on release only while the magnet has not fallen.
      if(!isFallen)
      {
        SignifierControl(true);
      }
    }


    //To drag the magnet
    CameraManager.isManualRotationNeeded = !isDragging;
    if(isDragging)
    {
      Vector3 temp = col_magnet2.transform.position;

      //Stores magnet position on screen
      Vector3 pos = CameraManager.mainCamera.WorldToScreenPoint(col_magnet2.transform.position);

      //Stores mouse position
      Vector3 mousePos = Input.mousePosition;
      mousePos.z = pos.z;
      col_magnet2.transform.position = CameraManager.mainCamera.ScreenToWorldPoint(mousePos) + vec_dragOffsetForMagnet2;

      // Clamp x to [-2, min(0, magnet1.x - threshold)] so magnet2 stays left of magnet1 and never
      // overlaps it, while y and z are kept from before the move. Example: magnet1 at x 0.5 with
      // threshold 1.25 gives an upper limit of -0.75.
      col_magnet2.transform.position = new Vector3(
        Mathf.Clamp(col_magnet2.transform.position.x, -2f, Mathf.Min(0f, col_magnet1.transform.position.x - _thresholdMin)), 
        temp.y, temp.z);

      ShowTip();
    }
  }


  void ShowTip()
  {
    // Recomputed after the move, so the tip reflects the magnet's new position within force range.
    float _thresholdMin = (col_magnet1.transform.localScale.x + col_magnet2.transform.localScale.x) * 0.5f;
    float _dist = Vector3.Distance(col_magnet1.transform.position, col_magnet2.transform.position);

    if(_dist < 1.8f && _dist > _thresholdMin)
    {
      UIManager.ShowTip(1);
    }
  }


  // Coroutine to reverse the magnet
  IEnumerator MagnetReverse()
  {
    // To disable the button at initial stage of this process
    parameter.worldSpaceButton[str_reverse].Disable();

    // To make it kinematic
    col_magnet1.attachedRigidbody.isKinematic = true;

    // If north pole is above
    if(magForce < 0)
    {
      tw_magnet1Reverse.Restart();
      yield return tw_magnet1Reverse.WaitForCompletion();
    }
    // Else south pole is above
    else
    {
      tw_magnet1Reverse.SmoothRewind();
      yield return tw_magnet1Reverse.WaitForRewind();
    }

    // Flip the arrow icon
    foreach(ArrowController i in arr_tab1Forces)
    {
      // Arrows come in pairs, one for each orientation, so flipping swaps which of each pair
      // shows. Reset1 relies on even indices being the spawn orientation.
      i.gameObject.SetActive(!i.gameObject.activeSelf);
    }

    // Flip the sign of magnetic force
    magForce = magForce * -1;

    // Make it non-kinematic
    col_magnet1.attachedRigidbody.isKinematic = false;

    // To enable the button at final stage of this process
    parameter.worldSpaceButton[str_reverse].Enable();
  }


  // Method to reset first tab
  void Reset1()
  {
    // To disable the button
    parameter.worldSpaceButton[str_reset1].Disable();
    SignifierControl(true);

    //Set the magnetic force to negative north pole is always above
    magForce = -1 * Mathf.Abs(magForce);

    // Resets arrow parameters
    for(int i=0; i<4; i++)
    {
      // Assumes exactly four arrows. Even indices are the ones shown when magnetic force is
      // negative.
      arr_tab1Forces[i].gameObject.SetActive(i%2==0);
    }

    // Resets the object to initial stage
    col_magnet1.transform.position = tr_mag1Spawn.position;
    col_magnet2.transform.position = tr_mag2Spawn.position;
    col_pencil1.transform.position = tr_pen1Spawn.position;
    col_pencil2.transform.position = tr_pen2Spawn.position;
    col_pencil3.transform.position = tr_pen3Spawn.position;
    col_magnet1.transform.rotation = tr_mag1Spawn.rotation;
    col_magnet2.transform.rotation = tr_mag2Spawn.rotation;
    col_pencil1.transform.rotation = tr_pen1Spawn.rotation;
    col_pencil2.transform.rotation = tr_pen2Spawn.rotation;
    col_pencil3.transform.rotation = tr_pen3Spawn.rotation;
    col_magnet1.attachedRigidbody.isKinematic = false;
    // Zero velocities so the reset pieces do not keep moving from their last motion.
    col_magnet1.attachedRigidbody.velocity = Vector3.zero;
    col_pencil1.attachedRigidbody.velocity = Vector3.zero;
    col_pencil2.attachedRigidbody.velocity = Vector3.zero;
    col_pencil3.attachedRigidbody.velocity = Vector3.zero;

    isFallen = false;
    parameter.slider[str_magStrength].interactable = true;

    // To enable the buttons
    parameter.worldSpaceButton[str_reverse].Enable();
  }




  //Coroutine to rub first body
  IEnumerator Rub1()
  {
    //Activate and deactivate specific buttons
    parameter.worldSpaceButton[str_rub1].Disable();
    parameter.toggleGroup[str_toggleObject2].interactable = false;



    //Move body
    tw_body2Init.Restart();
    yield return tw_body2Init.WaitForCompletion();



    //Rub body
    tw_body2Rub.Restart();
    yield return tw_body2Rub.WaitForCompletion();
    tw_body2Rub.SmoothRewind();
    yield return tw_body2Rub.WaitForRewind();



    //Move body
    tw_body2Init.SmoothRewind();
    yield return tw_body2Init.WaitForRewind();



    //Activate and deactivate specific buttons
    parameter.worldSpaceButton[str_test1].Enable();
  }



  //Coroutine to test first body
  IEnumerator Test1()
  {
    //Activate and deactivate specific buttons
    parameter.worldSpaceButton[str_test1].Disable();



    //Lift and rotate
    tw_body2Lift.Restart();
    tw_body2Rot.Restart();
    yield return tw_body2Lift.WaitForCompletion();



    //If body does attract 
    if(parameter.toggleGroup[str_toggleObject2].selected < 2)
    {
      tw_body1Attract.Restart();
      UIManager.ShowTip(1);
      yield return tw_body1Attract.WaitForCompletion();
    }



    //Activate and deactivate specific buttons
    parameter.worldSpaceButton[str_rub2].Enable();
  }



  //Coroutine to rub second body
  IEnumerator Rub2()
  {
    //Activate and deactivate specific buttons
    parameter.worldSpaceButton[str_rub2].Disable();



    //Retract the body
    tw_body2Retract = tr_body2.DOMoveX(1f, 1f).Play();

    //Rewind attract animation
    if(parameter.toggleGroup[str_toggleObject2].selected < 2)
    {
      tw_body1Attract.SmoothRewind();
    }

    yield return tw_body2Retract.WaitForCompletion();



    //Move body 1 towards landing position and rotate
    tw_body1Move.Restart();
    tw_body1Rot.Restart();
    // Move and rotation both last 1 s, so waiting on the rotation covers both.
    yield return tw_body1Rot.WaitForCompletion();



    //Rub body
    tw_body1Rub.Restart();
    yield return tw_body1Rub.WaitForCompletion();



    //Move body
    tw_body1Rot.SmoothRewind();
    tw_body1Move.SmoothRewind();
    yield return tw_body1Move.WaitForRewind();



    //Activate and deactivate specific buttons
    parameter.worldSpaceButton[str_test2].Enable();
  }



  //Coroutine to test second body
  IEnumerator Test2()
  {
    //Activate and deactivate specific buttons
    parameter.worldSpaceButton[str_test2].Disable();



    //Smooth rewind
    tw_body2Retract.SmoothRewind();
    yield return tw_body2Retract.WaitForRewind();



    //If body was attracted initially
    if(parameter.toggleGroup[str_toggleObject2].selected < 2)
    {
      //Repel thread
      tw_body1Repel.Restart();
      yield return tw_body1Repel.WaitForCompletion();
    }



    //Activate and deactivate specific buttons
    parameter.worldSpaceButton[str_reset2].Enable();
  }



  //Method to reset second tab
  void Reset2()
  {
    //Disable reset button
    parameter.worldSpaceButton[str_reset2].Disable();



    //Rewind and reset all tweens
    StopAllCoroutines();
    // Both calls are global. Every running coroutine stops, including ShowSignifier and any other
    // tab's sequence, and every DOTween tween in the scene rewinds, not just this tab's.
    DOTween.RewindAll(true);

    //Position body tranforms to initial position
    tr_body1.position = tr_body1Spawn.position;
    tr_body1.rotation = tr_body1Spawn.rotation;
    tr_body2.position = tr_body2Spawn.position;
    tr_body2.rotation = tr_body2Spawn.rotation;

    //Initialize rub, test and reset buttons statuses
    parameter.worldSpaceButton[str_rub1].Enable();
    parameter.worldSpaceButton[str_test1].Disable();
    parameter.worldSpaceButton[str_rub2].Disable();
    parameter.worldSpaceButton[str_test2].Disable();

    //Make toggle interactable
    parameter.toggleGroup[str_toggleObject2].interactable = true;
  }



  //Method to handle arrows in second scene
  void ElectroArrowHandler()
  {
    //Check attract arrows
    foreach (ArrowController i in arr_tab2Attract)
    {
      // Arrows show while the tween plays, including during a rewind, and while it is complete.
      i.gameObject.SetActive(tw_body1Attract.IsPlaying() || tw_body1Attract.IsComplete());

      //size of arrow
      if(i.gameObject.activeSelf && parameter.toggle[str_showForces2].isOn)
      i.ScaleToRange(tw_body1Attract.ElapsedPercentage(),0f,0.5f,0.3f,0f);
    }

    //Check repel arrows
    foreach (ArrowController i in arr_tab2Repel)
    {
      i.gameObject.SetActive(tw_body1Repel.IsPlaying() || tw_body1Repel.IsComplete());

      //size of arrow
      if(i.gameObject.activeSelf && parameter.toggle[str_showForces2].isOn)
      i.ScaleToRange(1f - tw_body1Repel.ElapsedPercentage(),0f,0.5f,0.3f,0.2f);
    }
  }




  //Method to add continuous gravitational force
  void GravForces()
  {
    // Downward force is -9.8 × value² per second, applied only to the selected body. Example:
    // value 1 gives 9.8, 0.5 gives 2.45, and 0 gives none.
    rb_bodies[parameter.toggleGroup[str_toggleObject3].selected].AddForce(Vector3.up * -9.8f * parameter.slider[str_gravForce].value * parameter.slider[str_gravForce].value * Time.deltaTime, ForceMode.Impulse);
  }




  //Coroutine to drop the body
  IEnumerator Drop()
  {
    //Deactivate drop button
    parameter.worldSpaceButton[str_drop].Disable();



    //Rotate pickers
    tr_clampLeft.DOLocalRotate(new Vector3(50f,0f,0f),0.5f, RotateMode.Fast).Play();
    tr_clampRight.DOLocalRotate(new Vector3(-50f,0f,0f),0.5f, RotateMode.Fast).Play();



    //Drop specific object
    rb_bodies[parameter.toggleGroup[str_toggleObject3].selected].isKinematic = false;
    UIManager.ShowTip(1);



    yield return new WaitForSeconds(1f);
    //Activate reset button
    parameter.worldSpaceButton[str_reset3].Enable();
  }


  //Method to toggle object
  void ToggleObject()
  {
    //Toggle bodies
    for(int i=0; i<3; i++)
    {
      // Bodies are ordered like str_objectList3. The arrow's follow target is set after the reset,
      // to the body now shown.
      rb_bodies[i].gameObject.SetActive(i == parameter.toggleGroup[str_toggleObject3].selected);
    }
    
    //Reset bodies
    Reset3();

    //Set force arrow to follow
    arr_tab3Force.tr_follow = rb_bodies[parameter.toggleGroup[str_toggleObject3].selected].transform;
  }


  //Method to reset third tab
  void Reset3()
  {
    //Disable reset button
    parameter.worldSpaceButton[str_reset3].Disable();



    //Stop all coroutines, rewind and reset all tweens
    StopAllCoroutines();
    // Same global stop and rewind as Reset2. The clamp tweens from Drop are not stored, so the
    // clamp angles are set explicitly below.
    DOTween.RewindAll(true);

    // Position body tranforms to initial position
    tr_clampLeft.localEulerAngles = new Vector3(clampRotations[parameter.toggleGroup[str_toggleObject3].selected],0f);
    tr_clampRight.localEulerAngles = new Vector3(-clampRotations[parameter.toggleGroup[str_toggleObject3].selected],0f);
    for(int i=0; i<3; i++)
    {
      // Bodies wait kinematic, so GravForces has no effect on them until Drop releases the
      // selected one.
      rb_bodies[i].isKinematic = true;
      rb_bodies[i].transform.position = tr_bodySpawn[i].position;
      rb_bodies[i].transform.rotation = tr_bodySpawn[i].rotation;
    }

    //Activate drop button
    parameter.worldSpaceButton[str_drop].Enable();
  }




  //Coroutine to animate drag signifier
  IEnumerator ShowSignifier()
  {
    //Image attached to signifier
    Image img_dragSignifier = tr_dragSignifier.GetChild(0).GetComponent<Image>();
    float _t = 0f;

    // Each pass moves from magnet2's current screen position, so the hint follows the magnet. A
    // pass lasts about 1 s, and the flag is checked only between passes.
    while(isShowSignifier)
    {
      _t = 0f;

      //To store initial position
      Vector3 startPos = CameraManager.mainCamera.WorldToScreenPoint(col_magnet2.transform.position);

      //To store final position
      Vector3 endPos =  CameraManager.mainCamera.WorldToScreenPoint(tr_dragSignifierEndPos.position);

      while(_t<1)
      {
        //Move signifier
        _t += Time.deltaTime;
        tr_dragSignifier.position = Vector3.Lerp(startPos, endPos, _t);

        //Change colour
        img_dragSignifier.color = Color.Lerp(color_dragStart, color_dragEnd, _t);
        yield return true;
      }
    }
  }

  // Method to disable signifier if this show drag is not used
  public void SignifierControl(bool _flag)
  {
    // Does nothing if the signifier was not found.
    if(tr_dragSignifier == null)
    return;

    //Enable or disable signifier
    tr_dragSignifier.gameObject.SetActive(_flag);

    //If it is enabled, then start coroutine
    if(_flag)
    {
      // Started and stopped by name so the string overload of StopCoroutine can find it. Stopping
      // first keeps a single instance running.
      StopCoroutine("ShowSignifier");
      isShowSignifier = true;
      StartCoroutine("ShowSignifier");
    }
    //If it is disabled, then stop all coroutien
    else
    {
      isShowSignifier = false;
      StopCoroutine("ShowSignifier");
    }
  }
}
