/*
 * Sets up a car rig from saved player settings or random picks: it activates one base and one body
 * model, sends tuning values to the base, and broadcasts paint, color, wheel and nitro choices to
 * child objects. UpdateCar runs on Awake, and again for the player instance whenever the UI raises
 * bCarUpdate. The player instance publishes its base as PlayerCar and mutes its listener while
 * menus are open; other instances pass StartPoint to the base's AI.
 */
using UnityEngine;

[System.Serializable]
public class CarManager : MonoBehaviour {

	public bool				IsPlayer = true;
	public Transform		StartPoint;
	[System.NonSerialized]
	public static Transform		PlayerCar;
	public AbstractPlayerCar	Car;					/*car настройки*/
	public GameObject[]			Cars;					/*car models*/
	public GameObject[]			Bases;					/*AI bases models*/
	public Texture[]			Paints;					/*List Painters*/
	public CarColor[]			AICarsColors;			/*List colors for AI*/
	
	public Transform			CurentBase;				/*current bace reference*/
	public AudioListener		CurentAudio;			/*current bace reference*/
	
	public virtual void Awake () {
		//Update car
		UpdateCar();	
	}
	
	public virtual void Update () {
		if(!IsPlayer){
			return;
		}
		
		//есть UI обновили настройки автомобиля
		if(UICore.UICoreScript && UICore.UICoreScript.bCarUpdate){
			
			print("Car Manager: Update: UpdateCar");
			// Clearing the flag before rebuilding makes each UI request trigger a single
			// UpdateCar.
			UICore.UICoreScript.bCarUpdate = false;
			UpdateCar();
		}
		
		//Toggle Audio
		if(CurentAudio){
			if(UICore.UICoreScript){
				CurentAudio.enabled = !UICore.UICoreScript.InUIMenus;
			}else{
				CurentAudio.enabled = true;
			}
		}
		
	}

	public virtual void UpdateCar () {
		if(UICore.UICoreScript&&IsPlayer){
			Car.SetValues(UICore.UICoreScript.saveData.PlayerCar);
		}else{
			//при отсутствии интерфейса создаем случайное авто	
			Car.BaseIndex 	= Random.Range(0,3);
			Car.CarIndex 	= Random.Range(0,5);
			Car.WheelsIndex = Random.Range(0,4);
			Car.NitroIndex = Random.Range(0,4);
			Car.PaintIndex = Random.Range(0,9);
			
			if(AICarsColors.Length>0){
				Car.PaintColor = AICarsColors[Random.Range(0,AICarsColors.Length)];
			}
		}
		
		//enable only selected model
		/*Base*/
		if(Bases.Length>0){
			// Every base listener is switched off, so only the chosen base's listener, stored in
			// CurentAudio, is turned back on later by Update.
			for (int x=0; x<Bases.Length; x += 1) {
				AudioListener aud = (AudioListener)(Bases[x].GetComponent(typeof(AudioListener)));
				if(aud){
					aud.enabled = false;
				}
				
				Bases[x].SetActive(false);
			}
			Bases[Car.BaseIndex].SetActive(true);
			CurentBase = Bases[Car.BaseIndex].transform;
			Vector3 BasePos = CurentBase.position;
			BasePos.y = CurentBase.position.y+0.5f;
			CurentBase.position = BasePos;
			SendMessageValues(Bases[Car.BaseIndex].transform);
			//playe real player
			if(IsPlayer){
				PlayerCar = Bases[Car.BaseIndex].transform;
				CurentAudio = (AudioListener)(CurentBase.GetComponent(typeof(AudioListener)));
			}else{
				//set AI start point
				AI _AI = (AI)(Bases[Car.BaseIndex].GetComponent(typeof(AI)));
				if(_AI){
					_AI.StartPoint = StartPoint;
				}
			}
		}
		
		/*Car*/
		if(Cars.Length>0){
			for (int x=0; x<Cars.Length; x += 1) {
			
				// The chosen body is parented under the active base with zero local offset and
				// rotation, so it follows that base.
				Cars[Car.CarIndex].transform.parent = CurentBase;
				Cars[Car.CarIndex].transform.localPosition = Vector3.zero;
				Cars[Car.CarIndex].transform.localRotation = Quaternion.identity;
				Cars[x].SetActive(false);
			}
			Cars[Car.CarIndex].SetActive(true);
		}
			
		//поиск текстуры покраски
		this.transform.BroadcastMessage("UpdatePaint", Paints[Car.PaintIndex]);
		//Установка цветов покраски
		this.transform.BroadcastMessage("UpdateColor", Car.PaintColor);
		//Установка колес
		this.transform.BroadcastMessage("UpdateWheels", Car.WheelsIndex);
		//Установка нитро
		this.transform.BroadcastMessage("UpdateNitro", Car.NitroIndex);
	}
	
	/// <summary>
	/// Each setting is sent by method name to components on the target; by default Unity logs an
	/// error if nothing receives it.
	/// </summary>
	public virtual void SendMessageValues (Transform target) {
		target.SendMessage("SetMaxSpeed", Car.MaxSpeed);
		target.SendMessage("SetMaxTorque", Car.MaxTorque);
		target.SendMessage("SetLowEnginePRM", Car.LowEnginePRM);
		target.SendMessage("SetHighEnginePRM", Car.HighEnginePRM);
		target.SendMessage("SetMaxBrakeTorque", Car.MaxBrakeTorque);
		target.SendMessage("SetSteerHelperStr", Car.SteerHelperStr);
		target.SendMessage("SetWheelStiffness", Car.WheelStiffness);
	}
}
