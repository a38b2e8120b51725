/*
 * Runs the player's nitro meter every frame. It first waits for a player car, then caches that
 * car's rigidbody, resets the charge and loads the saved car values. While the nitro button is
 * held and the meter is ready, it drains charge, pushes the car forward and widens the camera view
 * toward FOVMax. Otherwise it recharges the meter and eases the view back to 90.
 */
using UnityEngine;

[System.Serializable]
public class UINitro : MonoBehaviour {
	public AbstractPlayerCar Car;
	public Rigidbody CarRigid;
	public bool IsReady;
	public float CurValue = 0.0f;
	public float Regen = 0.01f;
	public UISlider Slider;
	public GameObject Tip;
	public float FOVMax = 120;

	public virtual void Start () {
		Slider = (UISlider)transform.GetComponent(typeof(UISlider));
		if(Tip)
			Tip.SetActive(false);
	}

	public virtual void Update () {
		if(!CarRigid && CarManager.PlayerCar) {
			CarRigid = (Rigidbody)CarManager.PlayerCar.GetComponent(typeof(Rigidbody));
			// Runs once per car, because CarRigid stays set after this block.
			CurValue = 0;
			if(UICore.UICoreScript)
				Car.SetValues(UICore.UICoreScript.saveData.PlayerCar);
		}
		if(CarRigid) {
			if(Tip)
				Tip.SetActive(IsReady);
			if(Input.GetButton ("ToggleNitro") && IsReady) {
				CurValue -= Time.deltaTime;
				// Once empty, IsReady stays false, so holding the button does nothing until the
				// charge climbs back past a quarter of capacity.
				if(CurValue <= 0f) {
					IsReady = false;
					CarManager.PlayerCar.BroadcastMessage("ToggleNitroFX", false);
				}
				else {
					CarManager.PlayerCar.BroadcastMessage("ToggleNitroFX", true);
					CarRigid.AddForce(CarRigid.transform.forward * Car.NitroBust * Time.deltaTime, ForceMode.VelocityChange);
					PlayerCamera.MainCameraScript.fieldOfView = Mathf.Lerp (PlayerCamera.MainCameraScript.fieldOfView, FOVMax, Time.deltaTime);
				}
			}
			else {
				CarManager.PlayerCar.BroadcastMessage("ToggleNitroFX", false);
				// With the default Regen of 0.01, this refills 1% of capacity per second, so going
				// from empty to the ready threshold takes 25 seconds.
				CurValue += Regen * Car.NitroCapacity * Time.deltaTime;
				IsReady = CurValue>Car.NitroCapacity*0.25f;
				PlayerCamera.MainCameraScript.fieldOfView = Mathf.Lerp (PlayerCamera.MainCameraScript.fieldOfView, 90, Time.deltaTime * 2);
			}
			CurValue = Mathf.Clamp(CurValue, 0, Car.NitroCapacity);
			if (Slider)
				Slider.sliderValue = CurValue / Car.NitroCapacity;
		}
	}
}
