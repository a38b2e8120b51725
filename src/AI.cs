using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class AI : MonoBehaviour {
	
	public int				DifficultyIndex;
	
	public RaceDifficulty		Difficulty;					/*reference to race setings*/
	public Transform			StartPoint;					/*start position*/
	public float				PathUpdateDist = 35;		/*update path dist*/
	public float				TurnDistance = 10;			/*collision angle*/
	public float				RotationSpeed = 2;			/*car turn speed*/
	public float				AngleError = 1;				/*angle error*/
	public Transform			BumperPivotL;				/*raycast pivot left*/
	public Transform			BumperPivotR;				/*raycast pivot right*/
	public LayerMask			RayMask;					/*check raycast layer*/
	
	[HideInInspector]public Transform			NextPoint;					/*next target point*/
	[HideInInspector]public float				NextPointDist;				/*next point distance*/
	[HideInInspector]public PatchPoint			NextPointScript;			/*next point script reference*/
	[HideInInspector]public bool				WaitPlayer;					/*wait player car*/
	[HideInInspector]public float				CurSpeedMax;				/*speed limiter*/
	[HideInInspector]public float				Speed;						/*current AI car speed*/
	[HideInInspector]public bool				bNeedReset;					/*timer count until car reset*/

	private float				TargetDistance;				/*distance to target*/
	private float				TurnErrorDelta;				
	private float				VAxis;						/*vertical axis*/
	private float				HAxis;						/*horisontal axis*/
	private float				DesiredSpeedLoss;
	private float				RayAngleMult;
	private Vector3				OldPosition;
	private float				NextPositionAngle;
	private Vector3 			NextPosition;
	private Vector3 			NextPositionLocal;
	private Rigidbody			rigid;						/*rigidbody reference*/
	private float				AngleMult;					/*speed loss on angle*/
	private float				MoveDir;					/*car moves back or forward*/
	private bool				bStartRace;					/*countdown started*/
	public  bool				DEBUG;						/*debug?*/
	
	public virtual void Awake () {
		//get rigidbody
		rigid = (Rigidbody)(transform.GetComponent(typeof(Rigidbody)));
	}

	public virtual IEnumerator Start () {
		//wait until settings loaded
		yield return 2;
		//add car to patchpoints lists
		PatchPoint.StartPoint.AddCar(transform);
		//set first points
		NextPoint = StartPoint;
		NextPosition = NextPoint.position;
		OldPosition = NextPosition;
		NextPointScript = (PatchPoint)(NextPoint.GetComponent(typeof(PatchPoint)));
		
		//get difficulty settings
		if( (UICore.UICoreScript && UICore.UICoreScript.CurRaceSettings.AISettings.Length>0) ){
			Difficulty = UICore.UICoreScript.CurRaceSettings.AISettings[DifficultyIndex];
		}
		yield return(0);
	}

	
	public virtual void FixedUpdate () {
		//check race started
		if(!bStartRace || !NextPoint)return;
		//reset?
		if(bNeedReset)ResetCar();
		
		//get current car speed
		Vector3 currentRelativeVelocity = rigid.velocity;
		Vector3 localVelocity = transform.InverseTransformDirection(currentRelativeVelocity);
		Speed = currentRelativeVelocity.magnitude;

		//check move
		if (localVelocity.z >= 0){
			MoveDir = 1;
		}else{
			MoveDir = -1;
		}
	
		
		//update points info
		NextPointDist = Vector3.Distance (NextPoint.position, this.transform.position);
		NextPositionAngle =Vector3.Angle(this.transform.forward,NextPosition - this.transform.position);
		NextPositionLocal = transform.InverseTransformPoint(NextPosition);
		TargetDistance = Vector3.Distance(NextPosition, this.transform.position);
		AngleMult = Mathf.Clamp( 1-(NextPositionAngle/90), 0.0f, 1);
		
		//set next targetpoint
		if(TargetDistance < PathUpdateDist){
			
			OldPosition = NextPosition;
			
			if(NextPointScript.Next.Length>0){
				int index = Random.Range(0,NextPointScript.Next.Length);
				NextPoint = NextPointScript.Next[index];
			}else{
				NextPoint = StartPoint;
			}
			NextPointScript = (PatchPoint)(NextPoint.GetComponent(typeof(PatchPoint)));
			NextPosition = NextPoint.position;
			NextPosition.x = NextPosition.x+Random.Range(-NextPointScript.Radius,NextPointScript.Radius);
			NextPosition.z = NextPosition.z+Random.Range(-NextPointScript.Radius,NextPointScript.Radius);
		}
		

		
		if(TargetDistance > PathUpdateDist){
			//move to point
			Move ();
		}
		
		if(DEBUG){
			Debug.DrawLine (this.transform.position, NextPosition, Color.green);
		}
		
		Vector2 CarControls = new Vector2(HAxis,VAxis);
		this.transform.SendMessage("AIControl",CarControls);	
		
	}
	
	public virtual void Move () {
		
		//raycast
		RaycastHit hit = default(RaycastHit);
		float LeftMove =(TurnDistance*2)+1;
		if (Physics.Raycast (BumperPivotL.position, BumperPivotL.forward, out hit, TurnDistance*2,RayMask)&&(Vector3.Angle(Vector3.up,hit.normal)>40)){
			//left bumper
			LeftMove = hit.distance;
			if(DEBUG){
				Debug.DrawLine (hit.point, BumperPivotL.position,Color.red);
			}
		}
		
		float RightMove =(TurnDistance*2)+1;
		if (Physics.Raycast (BumperPivotR.position, BumperPivotR.forward, out hit, TurnDistance*2,RayMask)&&(Vector3.Angle(Vector3.up,hit.normal)>40)){
			//right bumper
			RightMove = hit.distance;
			if(DEBUG){
				Debug.DrawLine (hit.point, BumperPivotR.position,Color.red);
			}
		}

		if( (LeftMove<TurnDistance) ||(RightMove<TurnDistance) || (NextPositionLocal.z<TurnDistance && TargetDistance < TurnDistance )){
			//collision or probably going to collision 
			bNeedReset = true;
			//move bakward and change direction
			MoveBackward();
			if(NextPositionLocal.x<0){
				TurnLeft();
					}else{
				TurnRight();
			}

		}else{
			//no collision
			
			bNeedReset = false;
			//target is not in front of us turn right or left
			if(NextPositionAngle>AngleError){
				if(NextPositionLocal.x>0){
					TurnLeft();
				}
				if(NextPositionLocal.x<0){
					TurnRight();
				}
			}
			
			//opponents are too close nad we really need to do smth
			if(LeftMove<TurnDistance*1.5f){
				TurnLeft();
			}
			if(RightMove<TurnDistance*1.5f){
				TurnRight();
			}
			
			//wait player
			if(WaitPlayer){
				CurSpeedMax = Mathf.Lerp(CurSpeedMax,Difficulty.SpeedMin,Time.fixedDeltaTime*Difficulty.SpeedDown);
			}else{
				CurSpeedMax = Mathf.Lerp(CurSpeedMax,Difficulty.SpeedMax,Time.fixedDeltaTime*Difficulty.SpeedUp);
			}
			CurSpeedMax = Mathf.Clamp(CurSpeedMax,Difficulty.SpeedMin,Difficulty.SpeedMax);
			
			//check current speed
			if(Speed<CurSpeedMax*AngleMult){
				//not reached speed limit -> accelerate
				VAxis = Mathf.Lerp(VAxis,1,Time.fixedDeltaTime*10);
			}
			if(Speed>CurSpeedMax*AngleMult){
				//too fast
				VAxis = Mathf.Lerp(VAxis,-1,Time.fixedDeltaTime*10);
			}
		}
	}
	
	public virtual void TurnLeft () {
		//turn left smothly
		HAxis=Mathf.Clamp((NextPositionAngle*RotationSpeed)*MoveDir/TargetDistance, -1, 1);
		
	}

	
	public virtual void TurnRight () {
		//turn right smothly
		HAxis=Mathf.Clamp((NextPositionAngle*-RotationSpeed)*MoveDir/TargetDistance, -1, 1);
	}

	
	public virtual void MoveBackward () {
		//move backward
		VAxis = -1;
	}

	
	public virtual void StopMove () {
		//stop, backward if moving to fast
		if(Speed<1&&Speed>-1){
			VAxis = 0;
		}
		if(Speed>1){
			VAxis = -1;
		}
		if(Speed<-1){
			VAxis = 1;
		}
		
	}

	
	public virtual void ToggleRace (bool State) {
		bStartRace = State;
	}	
	
	public virtual void ResetCar () {
		//reset car on track
		Vector3 CurOldPos =PlayerCamera.MainCameraTransform.InverseTransformPoint(transform.position);
		Vector3 OldPos =PlayerCamera.MainCameraTransform.InverseTransformPoint(OldPosition);
		
			if(CurOldPos.z<0 && OldPos.z<0){
				bNeedReset = false;
				rigid.velocity = Vector3.zero;
				transform.position = OldPosition;
				Vector3 ResetPos = transform.position;
				ResetPos.y = transform.position.y+0.5f;
				transform.position = ResetPos;
				transform.rotation = Quaternion.LookRotation(NextPosition-OldPosition);
			}else{
				bNeedReset = true;
			}
		
	}
}
