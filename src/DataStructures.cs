using UnityEngine;

[System.Serializable]
public class SaveData {

public AbstractPlayerCar PlayerCar;//*Player Car Values*//
public AbstractRaceSlot[] RaceSlots;//*Races Slots Values*//
public AbstractGarageSlot[] GarageSlots;//*Garage Items Values*//

public SaveData () {
	this.PlayerCar = new AbstractPlayerCar();
	this.RaceSlots = (AbstractRaceSlot[])new UnityScript.Lang.Array().ToBuiltin(typeof(AbstractRaceSlot));
	this.GarageSlots = (AbstractGarageSlot[])new UnityScript.Lang.Array().ToBuiltin(typeof(AbstractGarageSlot));
}
}
[System.Serializable]
public class AbstractCar {

public Transform transform;//*car transform*//
public AI AIScript;//*car ai script*//)
public int Lap=0;//*current lap*//
public int pointIndex=0;//*current nook number*//
public float pointDist=0;//*dist to track point*//
public bool  HalfLap=false;//*is half laped*//

public AbstractCar () {
	transform = null;
	AIScript = null;
	Lap = 0;
	pointIndex = 0;
	pointDist = 0;
	HalfLap = false;
}
}
[System.Serializable]
public class AbstractPlayerCar {

public int CarIndex;//*car body index*//
public int BaseIndex;//base index*//
public int WheelsIndex;//wheels index*//
public int NitroIndex;//Nitro index*//

public float MaxSpeed=200;//*car speed parameters*//
public float MaxTorque=6000;	//*car speed parameters*//
public float LowEnginePRM=2000;//*car speed parameters*//
public float HighEnginePRM=8000;	//*car speed parameters*//
public float MaxBrakeTorque=5000;//*car brake parameters*//
public float SteerHelperStr=0.5f;//*car steers help parameters*//
public float WheelStiffness=1;//*car wheels parameters*//
public float NitroBust=1.25f;//Nitro value*//
public float NitroCapacity=10;//Nitros Count*//

public int PaintIndex=0;//*car paint number*//
public CarColor PaintColor = new CarColor();/*car paint colors*/

public AbstractPlayerCar () {
}
public virtual void  ZeroValues () {
	this.CarIndex = 0;
	this.BaseIndex = 0;
	this.WheelsIndex = 0;
	this.NitroIndex = 0;
	
	this.MaxSpeed = 0;
	this.MaxTorque = 0;
	this.LowEnginePRM = 0;
	this.HighEnginePRM = 0;
	this.MaxBrakeTorque = 0;
	this.SteerHelperStr = 0;
	this.WheelStiffness = 0;
	this.NitroBust = 0;
	this.NitroCapacity = 0;

	this.PaintIndex = 0;
	this.PaintColor = new CarColor();
}
public virtual void  SetValues (AbstractPlayerCar a) {
	//purchased models
	this.CarIndex = a.CarIndex;
	this.BaseIndex = a.BaseIndex;
	this.WheelsIndex = a.WheelsIndex;
	this.NitroIndex = a.NitroIndex;
	
	//additional params
	this.MaxSpeed = a.MaxSpeed;
	this.MaxTorque = a.MaxTorque;
	this.LowEnginePRM = a.LowEnginePRM;
	this.HighEnginePRM = a.HighEnginePRM;
	this.MaxBrakeTorque = a.MaxBrakeTorque;
	this.SteerHelperStr = a.SteerHelperStr;
	this.WheelStiffness = a.WheelStiffness;
	this.NitroBust = a.NitroBust;
	this.NitroCapacity = a.NitroCapacity;

	//paint params
	this.PaintIndex = a.PaintIndex;
	this.PaintColor = a.PaintColor;
}
public virtual void  SetCar (AbstractPlayerCar a) {
	//purchased models
	this.CarIndex = a.CarIndex;
	
	//additional params
	this.MaxSpeed += a.MaxSpeed;
	this.MaxTorque += a.MaxTorque;
	this.LowEnginePRM += a.LowEnginePRM;
	this.HighEnginePRM += a.HighEnginePRM;
	this.MaxBrakeTorque += a.MaxBrakeTorque;
	this.SteerHelperStr += a.SteerHelperStr;
	this.WheelStiffness += a.WheelStiffness;
}
public virtual void  SetBase (AbstractPlayerCar a) {
	//purchased models
	this.BaseIndex = a.BaseIndex;
	
	//additional params
	this.MaxSpeed += a.MaxSpeed;
	this.MaxTorque += a.MaxTorque;
}
public virtual void  SetWheels (AbstractPlayerCar a) {
	//purchased models
	this.WheelsIndex = a.WheelsIndex;
	
	//additional params
	this.MaxBrakeTorque += a.MaxBrakeTorque;
	this.SteerHelperStr += a.SteerHelperStr;
	this.WheelStiffness += a.WheelStiffness;
}
public virtual void  SetNitro (AbstractPlayerCar a) {
	//purchased models
	this.NitroIndex = a.NitroIndex;
	
	//additional params
	this.NitroBust = a.NitroBust;
	this.NitroCapacity = a.NitroCapacity;
}
public virtual void  SetPaint (AbstractPlayerCar a) {
	this.PaintIndex = a.PaintIndex;
}
public virtual void  SetColor (AbstractPlayerCar a) {
	this.PaintColor = a.PaintColor;
}
public virtual void  ClampValues (AbstractPlayerCar min, AbstractPlayerCar max) {
	this.MaxSpeed = Mathf.Clamp(this.MaxSpeed,min.MaxSpeed,max.MaxSpeed);
	this.MaxTorque = Mathf.Clamp(this.MaxTorque,min.MaxTorque,max.MaxTorque);
	this.LowEnginePRM = Mathf.Clamp(this.LowEnginePRM,min.LowEnginePRM,max.LowEnginePRM);
	this.HighEnginePRM = Mathf.Clamp(this.HighEnginePRM,min.HighEnginePRM,max.HighEnginePRM);
	this.MaxBrakeTorque = Mathf.Clamp(this.MaxBrakeTorque,min.MaxBrakeTorque,max.MaxBrakeTorque);
	this.SteerHelperStr = Mathf.Clamp(this.SteerHelperStr,min.SteerHelperStr,max.SteerHelperStr);
	this.WheelStiffness = Mathf.Clamp(this.WheelStiffness,min.WheelStiffness,max.WheelStiffness);
	this.NitroBust = Mathf.Clamp(this.NitroBust,min.NitroBust,max.NitroBust);
	this.NitroCapacity = Mathf.Clamp(this.NitroCapacity,min.NitroCapacity,max.NitroCapacity);
}
}
[System.Serializable]
public class AbstractRaceSlot {

public int CurentPlace=4;//*1-place, 2-silver, 3-bronze, 4-noplace*//
public string TransformName="";//*slot's transform name*//

public AbstractRaceSlot () {
}
}
[System.Serializable]
public class AbstractGarageSlot {

public bool isActive=false;//*is trophy activated*//
public string TransformName="";//*trophy's transform name*//

public AbstractGarageSlot () {
}
}
[System.Serializable]
public class PopUpStatBar {

public string String;//name*//
public UISlider Bar;//ui bat reference*//
public PopUpStatBar () {
}
}
[System.Serializable]
public class RaceDifficulty {


public float SpeedMin = 30;//Ai speed limit min*//
public float SpeedMax=350;//AI speed limit max*//
public float SpeedUp=10; //speed change parameter*//
public float SpeedDown=1;//speed change parameter*//

public RaceDifficulty () {
}
public virtual void  SetValues (RaceDifficulty a) {
	this.SpeedMin = a.SpeedMin;
	this.SpeedMax = a.SpeedMax;
	this.SpeedUp = a.SpeedUp;
	this.SpeedDown = a.SpeedDown;
}
}
[System.Serializable]
public class AbstractRace {
//*settings class for UI generic shop van*//

public int Laps=4;//player's lap quantity*//
public int AICars=3;//AI cars quantity*//
public string TransformName;//name of transform linked to it*//
public bool bSingleRace;//single race flag*//
public string Track="Track01";//track name*//
public string PopupIco;
public GameObject[] Price1;//sills in place*//
public GameObject[] Price2;//sills in silver*//
public GameObject[] Price3;//skills in bronze*//

public RaceDifficulty[] AISettings;//ai setting for shop van*//

public AbstractRace () {
}
}
[System.Serializable]
public class CarColor {

public Color Color1;//*first color*//
public Color Color2;//second color*//
public Color Color3;///third color*//

public CarColor () {

	Color1 = Color.white;
	Color2 = Color.black;
	Color3 = Color.red;
}
}
[System.Serializable]
public class ColorManager : MonoBehaviour {

	private Renderer rend;
	
	public virtual void Awake () {
		rend = (Renderer)(transform.GetComponent(typeof(Renderer)));
	}
	
	public virtual void UpdatePaint (Texture Paint) {
		rend.material.SetTexture("_Mask",Paint);
	}
	
	public virtual void UpdateColor (CarColor tmpColors) {
		rend.material.SetColor("_Color_R",tmpColors.Color1);
		rend.material.SetColor("_Color_G",tmpColors.Color2);
		rend.material.SetColor("_Color_B",tmpColors.Color3);
	}
}

public enum GAType {
SetCar,//*garage button sets the body*//
SetBase,//*sets the base*//
SetWheels,//*sets the wheels*//
SetNitro,//*sets the nitro*//
SetPaint,//*sets the paint*//
SetColor//*sets the colors*//
}
public enum StatType {
Speed,//*MaxSpeed*//
Accel,//*MaxTorque*//
Control,//*SteerHelperStr*//
Friction,//*WheelStiffness*//
NBust,//*NitroBust*//
NCapacity//*NitroCapacity*//
}
public enum PopUpType {
Price,//*race prize popup*//
Stats//*garage part stats popup*//
}
