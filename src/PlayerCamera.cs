/*
 * Chase camera that follows a pivot on the player's car and eases toward that pivot plus mouse-set
 * angle and distance offsets. FixedUpdate keeps searching for the player car and its pivot until
 * both are found, then runs follow, rotation and distance control in that order. LateUpdate
 * afterwards pulls the camera in front of any blocking geometry. Field of view follows the
 * player's speed, read from PatchPoint.StartPoint.
 */
using UnityEngine;

[System.Serializable]
public class PlayerCamera : MonoBehaviour
{
	public Transform PlayerCar;
	public float FOVMax = 120;
	public float FOVSpeedMult = 6;
	[System.NonSerialized]
	public static Camera MainCameraScript;
	[System.NonSerialized]
	public static Transform MainCameraTransform;
	private Transform Anchor;
	public float Distance = 5f;
	public float DistanceMax = 10f;
	public float DistanceMin = 3f;
	public float xSpeed = 250f;
	public float ySpeed = 120f;
	private float X;
	private float Y;
	public float ScrollSpeed = 10;
	public float Damping = 0.1f;
	public float RotationDamping = 0.1f;
	public float HeightDamping = 0.1f;
	public LayerMask CollisionMask;
	public float yMinLimit = 10;
	public float yMaxLimit = 80;
	public bool bGUI;
	public virtual void Awake()
	{
		MainCameraTransform = transform;
		MainCameraScript = (Camera) transform.GetComponent(typeof(Camera));
	}
	
	public virtual void Start()
	{
		ResetCamera();
	}
	
	public virtual void SetPlayerCar()
	{
		if (CarManager.PlayerCar)
		{
			PlayerCar = CarManager.PlayerCar;
			// The anchor is the car's child named CameraPivot. Until it is found, Update,
			// FixedUpdate and LateUpdate leave the camera alone.
			Anchor = PlayerCar.Find("CameraPivot");
		}
	}
	
	public virtual void Update()
	{
		if (Time.timeScale == 0 || ! Anchor) return;
		if (UnityEngine.Input.GetButtonUp("ResetCamera")) ResetCamera();
		// The field of view eases toward speed times FOVSpeedMult, kept between 90 and FOVMax.
		// Example: at speed 20 the target is 120, while at speed 10 the target of 60 is raised to
		// 90.
		MainCameraScript.fieldOfView = Mathf.Clamp(Mathf.Lerp(MainCameraScript.fieldOfView, PatchPoint.StartPoint.PlayerSpeed * FOVSpeedMult, Time.deltaTime), 90, FOVMax);
	}
	
	public virtual void ResetCamera()
	{
		// The distance returns to the middle of its range, for example 3 + (10 - 3) * 0.5 = 6.5.
		// The pitch offset becomes 20 and the yaw offset 0.
		Distance = DistanceMin + (DistanceMax - DistanceMin) * 0.5f;
		X = 20;
		Y = 0;
	}
	
	public virtual void FixedUpdate()
	{
		if (! PlayerCar || ! Anchor) SetPlayerCar();
		else
		{
			if (Time.timeScale == 0 || bGUI || ! Anchor) return;
			SmoothFollow();
			SmoothRotation();
			CameraTransformControls();
		}
	}
	
	public virtual void CameraTransformControls()
	{
		// Mouse input changes the angles and distance only without a UI, or while the UI allows a
		// free camera.
		if (!UICore.UICoreScript || (UICore.UICoreScript && UICore.UICoreScript.bFreeCamera))
		{
			Y += UnityEngine.Input.GetAxis("Mouse X") * xSpeed * 0.02f;
			X -= UnityEngine.Input.GetAxis("Mouse Y") * ySpeed * 0.02f;
			// X holds the pitch offset and is limited by yMinLimit and yMaxLimit. Y holds the yaw
			// offset and has no limit.
			X = Mathf.Clamp(X, yMinLimit, yMaxLimit);
			Distance -= UnityEngine.Input.GetAxis("Mouse ScrollWheel") * Time.fixedDeltaTime * ScrollSpeed;
			Distance = Mathf.Clamp(Distance, DistanceMin, DistanceMax);
		}
		// After moving to the anchor, the camera steps back by Distance along its own view axis.
		transform.Translate(0, 0, -Distance);
		transform.LookAt(Anchor);
		Vector3 angles = transform.eulerAngles;
		angles.z = 0;
		transform.eulerAngles = angles;
	}
	
	public virtual void SmoothRotation()
	{
		// The target angles are the anchor's rotation plus the X and Y offsets, so the camera
		// turns with the car.
		float wantedAngleX = Anchor.eulerAngles.x + X;
		float wantedAngleY = Anchor.eulerAngles.y + Y;
		float angleX = Mathf.LerpAngle(transform.eulerAngles.x, wantedAngleX, Time.fixedDeltaTime * RotationDamping);
		Vector3 anglesX = transform.eulerAngles;
		anglesX.x = angleX;
		transform.eulerAngles = anglesX;
		float angleY = Mathf.LerpAngle(transform.eulerAngles.y, wantedAngleY, Time.fixedDeltaTime * RotationDamping);
		Vector3 anglesY = transform.eulerAngles;
		anglesY.y = angleY;
		transform.eulerAngles = anglesY;
	}
	
	public virtual void SmoothFollow()
	{
		float relativNear = Vector3.Distance(transform.position, Anchor.position);
		// The lerp factor grows with the gap. Example: 10 units away with a fixed step of 0.02 and
		// Damping 0.1 gives a factor of 0.02 per step.
		transform.position = Vector3.Lerp(transform.position, Anchor.position, relativNear * Time.fixedDeltaTime * Damping);
	}
	
	public virtual void LateUpdate()
	{
		if (Time.timeScale == 0 || ! Anchor) return;
		RaycastHit hit = default(RaycastHit);
		// Casts backward from the anchor for up to Distance. On a hit against CollisionMask, the
		// camera is placed at the hit point so it is never behind a wall.
		if (Physics.Raycast(Anchor.position, - transform.forward, out hit, Distance, CollisionMask)) transform.position = hit.point;
	}
	
}
