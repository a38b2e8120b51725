/*
 * Tracks race progress along a chain of waypoints and runs the race itself. The waypoint marked
 * bStart becomes the shared StartPoint. In Awake it numbers every point by walking Next
 * recursively, and in Start each point adds itself to the start point's Way list. After a counted
 * start, the start point's FixedUpdate finds, for each AI car and for the player, the nearest
 * waypoint inside a small index window. From those indices it derives half-lap, wrong-way and race
 * place. The finish and reset triggers call FinishLine and ResetCar on StartPoint, which count
 * laps, keep the best lap time and end the race.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Navigation/PathPoint")]
public class PatchPoint : MonoBehaviour
{
	public float StartRaceDelay = 1;
	public bool bStart;
	public int Laps = 2;
	/// <summary>
	/// Following waypoints. An empty array marks the last point of the lap, and tracking then wraps
	/// back to StartPoint.
	/// </summary>
	public Transform[] Next;
	public float Radius = 10;
	/// <summary>
	/// Depth from the start point along Next, set by InitPatchPoint. The start point is 0.
	/// </summary>
	public int Index;
	[HideInInspector]
	public int PatchLength;
	[HideInInspector]
	public Transform[] Way;
	/// <summary>
	/// Set once the player has reached the middle part of the lap. After the first crossing, a
	/// finish-line crossing only counts while this is set.
	/// </summary>
	public bool PlayerHalfLap;
	public bool PlayerWrongWay;
	public int PlayerPlace;
	public int PlayerLap;
	/// <summary>
	/// Distance from the player to the player's current waypoint. PlayerUpdate compares it between
	/// steps to detect driving the wrong way.
	/// </summary>
	public float PlayerDistance;
	public int PlayerPointIndex;
	public float PlayerSpeed;
	public Rigidbody PlayerRigid;
	public Transform PlayerActualPoint;
	public Transform PlayerCurentPoint;
	public Transform PlayerTransform;
	public AbstractCar[] Cars;
	public float RaceTime;
	public float CurLapTime;
	public float BestLapTime;
	[System.NonSerialized]
	public static PatchPoint StartPoint;
	public bool bStartRace;
	/// <summary>
	/// Growable lists. Each addition is copied into the Way or Cars array, so those arrays always
	/// hold every entry added so far.
	/// </summary>
	public UnityScript.Lang.Array tmpWay = new UnityScript.Lang.Array();
	public UnityScript.Lang.Array tmpCars = new UnityScript.Lang.Array();
	public bool DEBUG;
	public virtual void OnDrawGizmosSelected()
	{
		Gizmos.DrawIcon(transform.position, "PathPoint.png", true);
		Gizmos.DrawSphere(transform.position, Radius);
		for (int i = 0; i < UnityScript.Lang.Extensions.get_length(Next); i++) Debug.DrawLine(transform.position, Next[i].position, Color.yellow);
	}
	
	public virtual void Awake()
	{
		MeshRenderer r = (MeshRenderer) transform.GetComponent(typeof(MeshRenderer));
		// Hides the marker mesh during play, so waypoints are only visible as gizmos.
		if (r) r.enabled = false;
		if (bStart){
			StartPoint = this;
			// Numbering happens in Awake, so every Index and PatchLength is set before any point's
			// Start or FixedUpdate runs.
			InitPatchPoint(0);
		}
	}
	
	public virtual System.Collections.IEnumerator Start()
	{
		if (CarManager.PlayerCar)
		{
			PlayerTransform = CarManager.PlayerCar;
			// PlayerRigid is set here, or in StartRace when the player car comes later;
			// FixedUpdate reads its velocity once it is set.
			PlayerRigid = (Rigidbody) PlayerTransform.GetComponent(typeof(Rigidbody));
		}
		yield return null;
		PatchPoint.StartPoint.tmpWay.Add(transform);
		// Way is rebuilt after each point registers, so it is complete only after every point's
		// Start has passed its yield.
		PatchPoint.StartPoint.Way = (Transform[]) PatchPoint.StartPoint.tmpWay.ToBuiltin(typeof(Transform));
		// Faces the point toward its first successor. ResetCar later copies this rotation onto the
		// player.
		if (UnityScript.Lang.Extensions.get_length(Next)>0) transform.LookAt(Next[0]);
		RaycastHit hit = default(RaycastHit);
		// Drops the point onto the ground below it, then lifts it by 0.5. A player reset to this
		// point therefore lands just above the surface.
		if (Physics.Raycast(transform.position, - Vector3.up, out hit))
		{
			Vector3 groundPos = transform.position;
			groundPos.y = hit.point.y;
			transform.position = groundPos;
			Vector3 raisedPos = transform.position;
			raisedPos.y = transform.position.y + 0.5f;
			transform.position = raisedPos;
		}
		if (UICore.UICoreScript) UICore.UICoreScript.SetLap(1, PatchPoint.StartPoint.Laps);
		StartCoroutine(StartRace());
	}
	
	public virtual System.Collections.IEnumerator StartRace()
	{
		// Counts down 3, 2, 1, 0 one second apart after StartRaceDelay, then releases the AI cars
		// and the player. bStartRace gates all tracking and timers in FixedUpdate.
		yield return new WaitForSeconds(StartRaceDelay);
		if (UICore.UICoreScript) UICore.UICoreScript.ShowStartNum(3);
		yield return new WaitForSeconds(1);
		if (UICore.UICoreScript) UICore.UICoreScript.ShowStartNum(2);
		yield return new WaitForSeconds(1);
		if (UICore.UICoreScript) UICore.UICoreScript.ShowStartNum(1);
		yield return new WaitForSeconds(1);
		if (UICore.UICoreScript) UICore.UICoreScript.ShowStartNum(0);
		for (int i = 0; i < UnityScript.Lang.Extensions.get_length(Cars); i++) Cars[i].AIScript.ToggleRace(true);
		if (!PlayerTransform && CarManager.PlayerCar) PlayerTransform = CarManager.PlayerCar;
		if (PlayerTransform && !PlayerRigid) PlayerRigid = (Rigidbody) PlayerTransform.GetComponent(typeof(Rigidbody));
		if (PlayerTransform) PlayerTransform.BroadcastMessage("ToggleRace", true, SendMessageOptions.DontRequireReceiver);
		bStartRace = true;
	}
	
	/// <summary>
	/// Recursively gives each point its depth from the start. The recursion ends only at a point
	/// with no Next, and that point sets PatchLength to its depth plus one. Example: a straight
	/// chain of 20 points gives indices 0 to 19 and PatchLength 20. With several Next entries, each
	/// branch is renumbered, and the end reached last sets PatchLength.
	/// </summary>
	public virtual void InitPatchPoint(int newIndex)
	{
		Index = newIndex;
		if (UnityScript.Lang.Extensions.get_length(Next) > 0)
		{
			PatchPoint nextPoint;
			int nextIndex = 0;
			Transform[] next = Next;
			for (int nextCount = next.Length; nextIndex < nextCount; nextIndex++)
			{
				nextPoint = (PatchPoint) next[nextIndex].GetComponent(typeof(PatchPoint));
				nextPoint.InitPatchPoint(Index + 1);
			}
		}
		else PatchPoint.StartPoint.PatchLength = Index + 1;
	}
	
	/// <summary>
	/// Wraps an AI car with its AI component. Only StartPoint's Cars array is read during the race,
	/// so cars must be added on StartPoint.
	/// </summary>
	public virtual void AddCar(Transform NewCar)
	{
		AbstractCar car = new AbstractCar();
		AI a = (AI) NewCar.GetComponent(typeof(AI));
		car.transform = NewCar;
		car.AIScript = a;
		tmpCars.Add(car);
		Cars = (AbstractCar[]) tmpCars.ToBuiltin(typeof(AbstractCar));
	}
	
	public virtual void Update()
	{
		// Holding F1 and F4 together and pressing 1 to 4 sets the player's place to that number
		// and ends the race at once.
		if (Input.GetKey(KeyCode.F1) && Input.GetKey(KeyCode.F4))
		{
			if (Input.GetKeyDown(KeyCode.Alpha1))
			{
				PlayerPlace = 1;
				StartCoroutine(FinishRace());
			}
			if (Input.GetKeyDown(KeyCode.Alpha2))
			{
				PlayerPlace = 2;
				StartCoroutine(FinishRace());
			}
			if (Input.GetKeyDown(KeyCode.Alpha3))
			{
				PlayerPlace = 3;
				StartCoroutine(FinishRace());
			}
			if (Input.GetKeyDown(KeyCode.Alpha4))
			{
				PlayerPlace = 4;
				StartCoroutine(FinishRace());
			}
		}
	}
	
	public virtual void FixedUpdate()
	{
		// Points that are not the start and hold no Way do nothing. All tracking runs on
		// StartPoint.
		if (! bStart && UnityScript.Lang.Extensions.get_length(Way) < 1) return;
		// PlayerCamera reads PlayerSpeed every frame to widen the field of view.
		if (PlayerRigid) PlayerSpeed = PlayerRigid.velocity.magnitude;
		if (bStartRace)
		{
			CarsUpdate();
			PlayerUpdate();
			// Race and lap timers advance in fixed steps, and only after the countdown.
			RaceTime += Time.fixedDeltaTime;
			CurLapTime += Time.fixedDeltaTime;
			if (UICore.UICoreScript) UICore.UICoreScript.SetRaceTime(RaceTime);
		}
	}
	
	/// <summary>
	/// Returns true when PointIndex lies within 3 indices of the car's index, wrapping around the
	/// lap end. Example with PatchLength 20: car at 1 accepts 0 to 3 and 18 to 19. Car at 18
	/// accepts 0 to 2 and 16 to 19. Car at 10 accepts 8 to 12.
	/// </summary>
	public virtual bool CheckPointIndexDelta(int CarPointIndex, int PointIndex)
	{
		int number = 3;
		if (CarPointIndex - number <= 0)
		{
			if (PointIndex > PatchLength - number || PointIndex < CarPointIndex + number) return true;
		}
		else if (CarPointIndex + number > PatchLength - 1)
		{
			if (PointIndex > CarPointIndex - number || PointIndex < number) return true;
		}
		else if (PointIndex > CarPointIndex - number && PointIndex < CarPointIndex + number) return true;
		return false;
	}
	
	public virtual void CarsUpdate()
	{
		float minDistance;
		float dist;
		PatchPoint tmp;
		PatchPoint newPoint;
		Vector3 locCarPoint;
		Transform actNavPoint;
		int wayIndex;
		Transform[] way;
		int wayCount;
		int nextIndex;
		Transform[] next;
		int nextCount;
		int carIndex = 0;
		AbstractCar[] cars =  this.Cars;
		for (int carCount = cars.Length; carIndex < carCount; carIndex++)
		{
			// Starts from a large distance, so the first point inside the window always becomes
			// the nearest.
			minDistance = 10000;
			dist = default(float);
			tmp = null;
			newPoint = null;
			locCarPoint = default(Vector3);
			actNavPoint = null;
			wayIndex = 0;
			way = this.Way;
			for (wayCount = way.Length; wayIndex < wayCount; wayIndex++)
			{
				tmp = (PatchPoint) way[wayIndex].GetComponent(typeof(PatchPoint));
				// Only waypoints near the car's last index are considered. A point on another
				// stretch of track that happens to be close is therefore never picked.
				if (CheckPointIndexDelta(cars[carIndex].pointIndex, tmp.Index))
				{
					dist = Vector3.Distance(cars[carIndex].transform.position, way[wayIndex].position);
					if (dist >= minDistance) continue;
					minDistance = dist;
					newPoint = tmp;
					actNavPoint = way[wayIndex];
				}
			}
			locCarPoint = cars[carIndex].transform.InverseTransformPoint(actNavPoint.position);
			// A negative local z means the nearest point is already behind the car. The car then
			// advances to the closest of that point's Next entries, or to StartPoint when the
			// point is the last of the lap.
			if (locCarPoint.z < 0)
			{
				minDistance = 10000;
				if (UnityScript.Lang.Extensions.get_length(newPoint.Next) > 0)
				{
					nextIndex = 0;
					next = newPoint.Next;
					for (nextCount = next.Length; nextIndex < nextCount; nextIndex++)
					{
						dist = Vector3.Distance(cars[carIndex].transform.position, next[nextIndex].position);
						if (dist >= minDistance) continue;
						minDistance = dist;
						newPoint = (PatchPoint) next[nextIndex].GetComponent(typeof(PatchPoint));
					}
				}
				else
				{
					minDistance = Vector3.Distance(cars[carIndex].transform.position, PatchPoint.StartPoint.transform.position);
					newPoint = PatchPoint.StartPoint;
				}
			}
			cars[carIndex].pointIndex = newPoint.Index;
			cars[carIndex].pointDist = minDistance;
			if (DEBUG) Debug.DrawLine(cars[carIndex].transform.position, newPoint.transform.position);
			// HalfLap is set once the index passes half the lap, for example index 11 or more with
			// PatchLength 20. Only FinishLine clears it.
			if (cars[carIndex].pointIndex > PatchLength * 0.5f) cars[carIndex].HalfLap = true;
		}
	}
	
	public virtual void PlayerUpdate()
	{
		// The previous point and distance are kept so the wrong-way check can compare them with
		// this step's result.
		float oldDist = PlayerDistance;
		Transform oldPoint = PlayerCurentPoint;
		float minDistance = 10000;
		float dist;
		PatchPoint tmp = null;
		// Defaults to StartPoint if no waypoint falls inside the index window.
		PatchPoint newPoint = StartPoint;
		Vector3 locPlayerPoint;
		int wayIndex = 0;
		Transform[] way = this.Way;
		int wayCount;
		for (wayCount = way.Length; wayIndex < wayCount; wayIndex++)
		{
			tmp = (PatchPoint) way[wayIndex].GetComponent(typeof(PatchPoint));
			if (CheckPointIndexDelta(PlayerPointIndex, tmp.Index))
			{
				dist = Vector3.Distance(PlayerTransform.position, way[wayIndex].position);
				if (dist >= minDistance) continue;
				minDistance = dist;
				newPoint = tmp;
				PlayerCurentPoint = way[wayIndex];
			}
		}
		locPlayerPoint = PlayerTransform.InverseTransformPoint(PlayerCurentPoint.position);
		int nextIndex;
		Transform[] next;
		int nextCount;
		if (locPlayerPoint.z < 0)
		{
			minDistance = 10000;
			if (UnityScript.Lang.Extensions.get_length(newPoint.Next) > 0)
			{
				nextIndex = 0;
				next = newPoint.Next;
				for (nextCount = next.Length; nextIndex < nextCount; nextIndex++)
				{
					dist = Vector3.Distance(PlayerTransform.position, next[nextIndex].position);
					if (dist >= minDistance) continue;
					minDistance = dist;
					newPoint = (PatchPoint) next[nextIndex].GetComponent(typeof(PatchPoint));
				}
			}
			else
			{
				minDistance = Vector3.Distance(PlayerTransform.position, PatchPoint.StartPoint.transform.position);
				newPoint = (PatchPoint) PatchPoint.StartPoint.GetComponent(typeof(PatchPoint));
			}
		}
		PlayerPointIndex = newPoint.Index;
		PlayerDistance = minDistance;
		PlayerCurentPoint = newPoint.transform;
		// PlayerActualPoint is the point after the current one. It wraps to the start point at the
		// end of the lap.
		if (UnityScript.Lang.Extensions.get_length(newPoint.Next) > 0) PlayerActualPoint = newPoint.Next[0];
		else PlayerActualPoint = PatchPoint.StartPoint.transform;
		if (DEBUG) Debug.DrawLine(PlayerTransform.position, newPoint.transform.position);
		// With PatchLength 20, indices 10 to 14 set PlayerHalfLap. The flag stays set until the
		// finish line clears it.
		if (PlayerPointIndex > PatchLength * 0.45f && PlayerPointIndex < PatchLength * 0.75f) PlayerHalfLap = true;
		// Wrong way means the player stayed at the same waypoint but moved more than 0.1 farther
		// from it since the last step.
		if (PlayerCurentPoint == oldPoint && oldDist + 0.1f < minDistance) PlayerWrongWay = true;
		else PlayerWrongWay = false;
		// Place is 1 plus the number of AI cars that IsAheadOfPlayer counts as ahead. Cars ahead
		// get WaitPlayer set, and all other cars get it cleared.
		PlayerPlace = 1;
		int carIndex = 0;
		AbstractCar[] cars = this.Cars;
		for (int carCount = cars.Length; carIndex < carCount; carIndex++) if (IsAheadOfPlayer(cars[carIndex]))
		{
			PlayerPlace++;
			cars[carIndex].AIScript.WaitPlayer = true;
		}
		else cars[carIndex].AIScript.WaitPlayer = false;
		// The total passed to the UI counts every AI car plus the player.
		if (UICore.UICoreScript) UICore.UICoreScript.SetPlace(PlayerPlace, UnityScript.Lang.Extensions.get_length(Cars) + 1);
		if (UICore.UICoreScript) UICore.UICoreScript.ToggleWrongWay(PlayerWrongWay);
	}
	
	/// <summary>
	/// Returns true when the car is ahead of the player. A higher lap wins first. On equal laps, the
	/// same waypoint with a smaller distance counts as ahead; otherwise the waypoint indices decide,
	/// and the half-lap flags correct for one side having wrapped past the start.
	/// </summary>
	public virtual bool IsAheadOfPlayer(AbstractCar Car)
	{
		if (Car.Lap > PlayerLap) return true;
		else if (Car.Lap == PlayerLap && Car.pointIndex == PlayerPointIndex && Car.pointDist < PlayerDistance) return true;
		else if (Car.Lap == PlayerLap)
		{
			if (Car.pointIndex > PlayerPointIndex)
			{
				if (PlayerHalfLap && ! Car.HalfLap) return false;
				else if (PlayerHalfLap && Car.HalfLap)
				{
					// Example with PatchLength 20: car at 15 and player at 3, both half-lapped.
					// The player has already wrapped into the next stretch, so the car is behind.
					if (Car.pointIndex > PatchLength * 0.5f && PlayerPointIndex < PatchLength * 0.5f) return false;
					return true;
				}
				return true;
			}
			else if (Car.pointIndex < PlayerPointIndex)
			{
				// A car with a lower index that has passed half-lap while the player has not is
				// read as having wrapped, and so counts as ahead.
				if (! PlayerHalfLap && Car.HalfLap) return true;
				else if (PlayerHalfLap && Car.HalfLap)
				{
					if (Car.pointIndex < PatchLength * 0.5f && PlayerPointIndex > PatchLength * 0.5f) return true;
					return false;
				}
				return false;
			}
		}
		else return false;
		return false;
	}
	
	/// <summary>
	/// Counts a lap when the player or an AI car crosses the finish. A crossing counts only after
	/// the half-lap point, or when the lap is still 0. For the player, the crossing must also not
	/// be made the wrong way.
	/// </summary>
	public virtual void FinishLine(Transform other)
	{
		if (other == PlayerTransform)
		{
			if (PlayerHalfLap || PlayerLap < 1) if (! PlayerWrongWay)
			{
				PlayerLap++;
				PlayerHalfLap = false;
				{
					// The first completed lap (PlayerLap becoming 2) always sets BestLapTime.
					// Later laps replace it only when faster.
					if (PlayerLap == 2 || CurLapTime < BestLapTime && PlayerLap > 2) BestLapTime = CurLapTime;
					CurLapTime = 0;
					if (UICore.UICoreScript) UICore.UICoreScript.SetLap(PlayerLap, Laps);
					if (UICore.UICoreScript) UICore.UICoreScript.SetLapTime(BestLapTime);
					// Example with Laps 2: the first crossing gives lap 1, the next gives lap 2
					// and shows the final-lap sign, and the third makes lap 3, which is over 2 and
					// finishes the race.
					if (PlayerLap > Laps) StartCoroutine(FinishRace());
					else if (PlayerLap == Laps && UICore.UICoreScript) UICore.UICoreScript.ShowLapNum(0);
					else if (UICore.UICoreScript) UICore.UICoreScript.ShowLapNum(PlayerLap);
				}
			}
		}
		else
		{
			int carIndex = 0;
			AbstractCar[] cars = Cars;
			// AI cars only gain laps here. Their finish is not checked in this method.
			for (int carCount = cars.Length; carIndex < carCount; carIndex++) if (other == cars[carIndex].transform)
			if (cars[carIndex].HalfLap || cars[carIndex].Lap < 1)
			{
				cars[carIndex].Lap = cars[carIndex].Lap + 1;
				cars[carIndex].HalfLap = false;
			}
		}
	}
	
	/// <summary>
	/// Ends the race for the player and stops the timers by clearing bStartRace. With a UI, it
	/// shows the finish, waits 2 seconds and opens the stats, and AI cars keep racing until that
	/// wait ends.
	/// </summary>
	public virtual System.Collections.IEnumerator FinishRace()
	{
		PlayerTransform.BroadcastMessage("ToggleRace", false, SendMessageOptions.DontRequireReceiver);
		bStartRace = false;
		if (UICore.UICoreScript)
		{
			UICore.UICoreScript.ShowFinish();
			UICore.UICoreScript.PlayerPlace = PlayerPlace;
			yield return new WaitForSeconds(2);
			StartCoroutine(UICore.UICoreScript.OpenStats());
		}
		int carIndex = 0;
		AbstractCar[] cars =  this.Cars;
		for (int carCount = cars.Length; carIndex < carCount; carIndex++) cars[carIndex].AIScript.ToggleRace(false);
	}
	
	/// <summary>
	/// Puts the player on the current waypoint, 0.5 above it, facing along the track, and shows the
	/// out-of-track notice. Any other car is sent a ResetCar message to handle itself.
	/// </summary>
	public virtual void ResetCar(Transform Target)
	{
		if (Target == PlayerTransform)
		{
			PlayerTransform.position = PlayerCurentPoint.position;
			Vector3 raisedPos = PlayerTransform.position;
			raisedPos.y = PlayerTransform.position.y + 0.5f;
			PlayerTransform.position = raisedPos;
			PlayerTransform.rotation = PlayerCurentPoint.rotation;
			if (UICore.UICoreScript) UICore.UICoreScript.ShowOutOfTrack();
		}
		else Target.SendMessage("ResetCar");
	}
	
}
