/*
 * Drives the car's rigidbody in fixed steps. The controls come from the AI's AIControl message
 * when the car has an AI, otherwise from the player's axes once ToggleRace has started the race.
 * CarManager sends the garage's driving values (SetMaxSpeed and the rest) to the chosen base.
 */
using UnityEngine;

[System.Serializable]
public class CarController : MonoBehaviour {

	public float				MaxSpeed = 200;				/*speed limit, km/h*/
	public float				MaxTorque = 6000;			/*engine force*/
	public float				LowEnginePRM = 2000;		/*engine rpm low*/
	public float				HighEnginePRM = 8000;		/*engine rpm high*/
	public float				MaxBrakeTorque = 5000;		/*brake force*/
	public float				SteerHelperStr = 0.5f;		/*steering help*/
	public float				WheelStiffness = 1;			/*grip, 1 - no slide*/
	public float				TurnSpeed = 60;				/*degrees per second at full steer*/
	
	private Rigidbody			rigid;						/*rigidbody reference*/
	private AI					AIScript;					/*ai reference*/
	private Vector2				AIControls;					/*last ai controls*/
	private bool				bStartRace;					/*player may drive*/
	
	public virtual void Awake () {
		rigid = (Rigidbody)(transform.GetComponent(typeof(Rigidbody)));
		AIScript = (AI)(transform.GetComponent(typeof(AI)));
	}
	
	public virtual void SetMaxSpeed (float value) { MaxSpeed = value; }
	public virtual void SetMaxTorque (float value) { MaxTorque = value; }
	public virtual void SetLowEnginePRM (float value) { LowEnginePRM = value; }
	public virtual void SetHighEnginePRM (float value) { HighEnginePRM = value; }
	public virtual void SetMaxBrakeTorque (float value) { MaxBrakeTorque = value; }
	public virtual void SetSteerHelperStr (float value) { SteerHelperStr = value; }
	public virtual void SetWheelStiffness (float value) { WheelStiffness = value; }
	
	public virtual void AIControl (Vector2 controls) {
		AIControls = controls;
	}
	
	public virtual void ToggleRace (bool State) {
		bStartRace = State;
	}
	
	public virtual void FixedUpdate () {
		//controls: x - steer, y - throttle
		Vector2 controls = Vector2.zero;
		if(AIScript){
			controls = AIControls;
		}else if(bStartRace){
			controls = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
		}
		float steer = Mathf.Clamp(controls.x, -1, 1);
		float throttle = Mathf.Clamp(controls.y, -1, 1);
		
		Vector3 localVelocity = transform.InverseTransformDirection(rigid.velocity);
		//grip takes away the sideways part
		localVelocity.x = Mathf.Lerp(localVelocity.x, 0, WheelStiffness);
		
		if(throttle * localVelocity.z < 0){
			//throttle against the motion brakes, down to a stop
			float brake = Mathf.Abs(throttle) * MaxBrakeTorque / rigid.mass * Time.fixedDeltaTime;
			if(Mathf.Abs(localVelocity.z) <= brake){
				localVelocity.z = 0;
			}else{
				localVelocity.z -= brake * (localVelocity.z > 0 ? 1 : -1);
			}
		}else{
			localVelocity.z += throttle * MaxTorque / rigid.mass * Time.fixedDeltaTime;
		}
		localVelocity.z = Mathf.Clamp(localVelocity.z, -MaxSpeed / 3.6f, MaxSpeed / 3.6f);
		
		//steer about the up axis, the other way when rolling backward
		float direction = localVelocity.z < 0 ? -1 : 1;
		transform.rotation = Quaternion.Euler(0, steer * direction * TurnSpeed * (1 + SteerHelperStr) * Time.fixedDeltaTime, 0) * transform.rotation;
		rigid.velocity = transform.TransformDirection(localVelocity);
	}
}
