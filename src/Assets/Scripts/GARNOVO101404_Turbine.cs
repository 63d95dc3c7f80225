using UnityEngine;

/// <summary>
/// Spins the blades, the anemometer and, on the main windmill only, the generator shaft at a rate
/// set by the wind speed held on the root object.
/// </summary>
public class GARNOVO101404_Turbine : MonoBehaviour{

	[SerializeField]				bool									isThisMainWindMill;

									GARNOVO101404_WindEnergy					scr_windEnergy;

									Transform								tr_blades;
									Transform								tr_anemometer;
									Transform								tr_generatorShaft;

									float									currentWindSpeed;
									float									bladeAngularSpeed;

	void OnEnable(){}

	void OnDisable(){}

	void Start(){

		// The wind speed source must sit on the hierarchy root itself, not just on some parent.
		scr_windEnergy = transform.root.GetComponent<GARNOVO101404_WindEnergy> (); //get ref to the script on the parent of "Turbine" GO

		// Child order is fixed: child 0 is the blades, the first child of child 1 is the
		// anemometer, and child 2 is the generator shaft.
		tr_blades = transform.GetChild(0);
		tr_anemometer = transform.GetChild (1).GetChild (0);
		
		if(isThisMainWindMill)										//generator shaft of the large windmill
			tr_generatorShaft = transform.GetChild (2);
	}

	void Update(){
		
		currentWindSpeed = scr_windEnergy.currentWindSpeed; //get the current wind speed from the script on the parent of "Turbine" GO
		bladeAngularSpeed = GetAngleToRotateBladesInOneFrame ();
		RotateBlades ();
		RotateVane ();

		if(isThisMainWindMill)	//generater shaft of large windmill
			RotateGenerator ();
	}
		
	float GetAngleToRotateBladesInOneFrame(){

		// Degrees per frame come to deltaTime * 360 * speed; at speed 0.5 and deltaTime 0.02 that
		// is 3.6. A speed of 0 gives infinite seconds and so an angle of 0.
		float _secondsInOneRotation = 1f / currentWindSpeed; 			//calculate seconds to take for one rotation based on current wind speed
		float _secondsInOneDegree = _secondsInOneRotation / 360f;		//calculate time to take for one degree
		float angle = Time.deltaTime / _secondsInOneDegree;				//calculate angle to rotate in one frame
		return angle;
	}

	void RotateBlades(){
		
		tr_blades.Rotate (new Vector3 (1f, 0f, 0f), bladeAngularSpeed);
	}
	
	void RotateVane(){

		tr_anemometer.Rotate (new Vector3 (0f, 1f, 0f), bladeAngularSpeed*2f);
	}
	
	void RotateGenerator(){
		
		tr_generatorShaft.Rotate (new Vector3 (1f, 0f, 0f), bladeAngularSpeed*5f); //generator should be relatively faster than the blades
	}
}
