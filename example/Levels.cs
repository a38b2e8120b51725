// The host's part that Unity's scenes and the UI prefab would hold: the levels "Intro", "MainMenu"
// and "Track01", in build order, and the UI prefab that UILoader instantiates. Art is blank.
using System;
using UnityEngine;

/// <summary>
/// Builds every scene object of the three levels and the UI prefab in code. Each builder runs again
/// whenever its level loads, so the objects are made fresh on every load.
/// </summary>
public static class Levels
{
	/// <summary>
	/// Walls go on this layer, and both PlayerCamera.CollisionMask and AI.RayMask use 1 &lt;&lt; 8
	/// = 256, so only the walls are seen by those masks. Changing the number changes all three
	/// together.
	/// </summary>
	public const int WallLayer = 8;
	/// <summary>
	/// TrackPoint places the points on a circle of this radius around the origin, and the walls at
	/// z = ±105 stand just outside it.
	/// </summary>
	const float TrackRadius = 80;
	const int TrackPoints = 10;

	/// <summary>Registers the levels with the engine; the UI prefab is built once for them.</summary>
	public static void Register()
	{
		// The prefab is built once, before any level is registered, so every load of MainMenu
		// gives the same UI prefab to a new UILoader.
		var ui = Engine.Prefab(BuildUI);
		// Levels are registered in build order, so Application.LoadLevel(int) sees Intro as 0,
		// MainMenu as 1 and Track01 as 2.
		Engine.AddLevel("Intro", () => Add<StartGame>(Obj("Intro")));
		Engine.AddLevel("MainMenu", () => Add<UILoader>(Obj("MainMenu")).UIPrefab = ui);
		Engine.AddLevel("Track01", BuildTrack);
	}

	/// <summary>
	/// The parent is set before the local position, so x, y and z are relative to the parent. With
	/// no parent they are world coordinates.
	/// </summary>
	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, bool active = true)
	{
		var g = new GameObject(name);
		if (parent) g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, z);
		g.transform.localRotation = Quaternion.identity;
		g.SetActive(active);
		return g;
	}

	static T Add<T>(GameObject g) where T : Component => g.AddComponent<T>();

	static BoxCollider Box(GameObject g, Vector3 center, Vector3 size)
	{
		var box = Add<BoxCollider>(g);
		box.center = center;
		box.size = size;
		return box;
	}

	/// <summary>A garage value set that starts from zero, as the garage adds parts up.</summary>
	static AbstractPlayerCar Values(Action<AbstractPlayerCar> set)
	{
		var car = new AbstractPlayerCar();
		car.ZeroValues();
		set(car);
		return car;
	}

	static Vector3 TrackPoint(int i)
	{
		// The points are spaced 2π/10, which is 36°. For example, i = 0 gives (0, 2, -80), and i =
		// 1 gives about (47.0, 2, -64.7).
		double a = i * 2 * Math.PI / TrackPoints;
		return new Vector3((float)(TrackRadius * Math.Sin(a)), 2, (float)(-TrackRadius * Math.Cos(a)));
	}

	static void BuildTrack()
	{
		// The box is 1 high and centred at y = -0.5, so its top surface lies at y = 0, where the
		// cars' roots are placed.
		Box(Obj("Ground"), new Vector3(0, -0.5f, 0), new Vector3(400, 1, 400));
		// Every point is created before any links are set, because each point's Next refers to the
		// point after it.
		var points = new PatchPoint[TrackPoints];
		for (int i = 0; i < TrackPoints; i++)
		{
			var p = TrackPoint(i);
			points[i] = Add<PatchPoint>(Obj(i == 0 ? "Start" : "Point" + i, null, p.x, p.y, p.z));
		}
		for (int i = 0; i < TrackPoints; i++)
		{
			points[i].bStart = i == 0;
			points[i].Laps = 2;
			// Only Point9 gets an empty Next, so the chain of points runs from Start to Point9 and
			// does not link back to Start.
			points[i].Next = i + 1 < TrackPoints ? new[] { points[i + 1].transform } : new Transform[0];
		}
		// The box is centred at (5, 1, -80) on an object at the origin. It is 2 wide in x and
		// spans z from -110 to -50, so it crosses the track just past Start at (0, -80).
		Add<TriggerFinish>(Box(Obj("Finish"), new Vector3(5, 1, -80), new Vector3(2, 4, 60)).gameObject);
		Add<TriggerReset>(Box(Obj("Reset"), new Vector3(0, 1, 0), new Vector3(20, 4, 20)).gameObject);
		foreach (var z in new[] { -105f, 105f })
			Box(Obj(z < 0 ? "Wall1" : "Wall2"), new Vector3(0, 3, z), new Vector3(60, 6, 1)).gameObject.layer = WallLayer;

		var start = points[0].transform;
		Car("Player", true, -15, -86, 2, 3, 2, start);
		// The AI cars are placed as follows: AI1 at (-15, -74), AI2 at (-15, -80) and AI3 at (-30,
		// -86). Their names must stay "AI" followed by a number, because Car parses the number
		// after the first two characters as the difficulty index.
		for (int i = 0; i < 3; i++) Car("AI" + (i + 1), false, i == 2 ? -30 : -15, i == 0 ? -74 : -80 - 6 * (i - 1), 3, 5, 9, start);

		// The camera sits 10 behind the player's x, at the same z of -86, and 3 up.
		var camera = Obj("Main Camera", null, -25, 3, -86);
		Add<Camera>(camera);
		var follow = Add<PlayerCamera>(camera);
		follow.CollisionMask = 1 << WallLayer;
		follow.Damping = 10;
		follow.RotationDamping = 10;
		Add<DirectionArrow>(Obj("DirectionArrow", null, -15, 3, -86));
		Add<ScreenshotTakerPro>(Obj("Screenshots"));
	}

	/// <summary>A CarManager with its bases, bodies (each with wheels and nitros) and paints.</summary>
	static CarManager Car(string name, bool player, float x, float z, int bases, int bodies, int paints, Transform startPoint, Transform parent = null, bool active = true)
	{
		var root = Obj(name, parent, x, 0, z, active);
		// Turning 90° about the up axis points the car's local +z at world +x. That is the
		// direction from Start toward Point1, whose x grows.
		root.transform.rotation = Quaternion.Euler(0, 90, 0);
		var manager = Add<CarManager>(root);
		manager.IsPlayer = player;
		manager.StartPoint = startPoint;
		manager.Bases = new GameObject[bases];
		for (int i = 0; i < bases; i++)
		{
			var b = manager.Bases[i] = Obj(name + "Base" + i, root.transform);
			Add<Rigidbody>(b).mass = 1500;
			Box(b, Vector3.zero, new Vector3(2, 1, 4));
			Add<CarController>(b);
			Add<AudioListener>(b);
			// Only cars built without a parent get a camera pivot. The CarDraft inside the UI
			// prefab is given a parent and so has none.
			if (!parent) Obj("CameraPivot", b.transform, 0, 1.5f, -1);
			Add<NitroFX>(b).FX = Obj(name + "NitroFlame" + i, b.transform, 0, 0, -2);
			// Player bases stop here. AI parts are added only to bases of non-player cars.
			if (player) continue;
			var ai = Add<AI>(b);
			// Taking the name from its third character turns "AI3" into "3", which gives index 2.
			// A non-player name without a number there would make int.Parse throw.
			ai.DifficultyIndex = int.Parse(name.Substring(2)) - 1;
			// The bumper pivots sit 0.8 to each side and 2 forward, at the front corners of the 2
			// × 1 × 4 collider.
			ai.BumperPivotL = Obj(b.name + "BumperL", b.transform, -0.8f, 0, 2).transform;
			ai.BumperPivotR = Obj(b.name + "BumperR", b.transform, 0.8f, 0, 2).transform;
			ai.RayMask = 1 << WallLayer;
		}
		manager.Cars = new GameObject[bodies];
		for (int i = 0; i < bodies; i++)
		{
			var body = Obj(name + "Model" + i, root.transform);
			// The MeshRenderer is added for ColorManager, whose Awake fetches the object's
			// Renderer in order to set the paint and colours on its material.
			Add<MeshRenderer>(body);
			Add<ColorManager>(body);
			var wheels = Add<WheelsManager>(Obj(name + "WheelSet" + i, body.transform));
			wheels.Wheels = new[] { Obj(wheels.name + "A", wheels.transform), Obj(wheels.name + "B", wheels.transform) };
			var nitros = Add<NitrosManager>(Obj(name + "NitroSet" + i, body.transform));
			nitros.Nitros = new[] { Obj(nitros.name + "A", nitros.transform), Obj(nitros.name + "B", nitros.transform) };
			manager.Cars[i] = body;
		}
		manager.Paints = new Texture[paints];
		for (int i = 0; i < paints; i++) manager.Paints[i] = new Texture("Paint" + i);
		// There are three AI colour sets: the CarColor defaults (white, black, red), then the same
		// with Color1 blue, then with Color1 green.
		manager.AICarsColors = new[] { new CarColor(), new CarColor { Color1 = Color.blue }, new CarColor { Color1 = Color.green } };
		return manager;
	}

	static GameObject BuildUI()
	{
		var ui = Obj("UI");
		// UICore, AudioSource and Analytics share the root object, so a message sent to the UICore
		// object also reaches Analytics' analyticLevelStart and analyticLevelDone.
		var core = Add<UICore>(ui);
		Add<AudioSource>(ui);
		Add<Analytics>(ui);
		core.MusicTracks = new[] { new AudioClip("MenuMusic"), new AudioClip("RaceMusic1"), new AudioClip("RaceMusic2"), new AudioClip("RaceMusic3") };
		// The first button of each garage group adds up to these values. Body 0 plus Base 0 gives
		// MaxSpeed 60 + 100 = 160 and MaxTorque 2000 + 3000 = 5000. Body 0 plus Wheels 0 gives
		// MaxBrakeTorque 1000 + 4000 = 5000, SteerHelperStr 0.2 + 0.3 = 0.5 and WheelStiffness 0.2
		// + 0.6 = 0.8. Nitro 0 supplies NitroBust 2 and NitroCapacity 10.
		core.DefaultPlayerCar = Values(c => { c.MaxSpeed = 160; c.MaxTorque = 5000; c.LowEnginePRM = 1000; c.HighEnginePRM = 4000; c.MaxBrakeTorque = 5000; c.SteerHelperStr = 0.5f; c.WheelStiffness = 0.8f; c.NitroBust = 2; c.NitroCapacity = 10; });
		core.StatsMin = Values(c => { c.MaxSpeed = 100; c.MaxTorque = 3000; c.SteerHelperStr = 0.3f; c.WheelStiffness = 0.6f; c.NitroBust = 1; c.NitroCapacity = 5; });
		core.StatsDelta = Values(c => { c.MaxSpeed = 100; c.MaxTorque = 5000; c.SteerHelperStr = 0.6f; c.WheelStiffness = 0.6f; c.NitroBust = 4; c.NitroCapacity = 15; });
		var t = ui.transform;
		Add<Camera>(Obj("GUICamera", t)).depth = 1;
		// The inactive CarDraft has 2 bases, 3 bodies and 2 paints, the same counts as the
		// garage's Bases, Bodies and Paints groups.
		Car("CarDraft", true, 0, 0, 2, 3, 2, null, t, false);

		var race = Obj("RaceUI", t).transform;
		foreach (var label in new[] { "LapLabel", "PlaceLabel", "BestLapTimeLabel", "RaceTimeLabel" }) Add<UILabel>(Obj(label, race));
		foreach (var sign in new[] { "StartNum3", "StartNum2", "StartNum1", "StartNumGo", "LapNum1", "LapNum2", "LapNum3", "LapNumLast", "OutOfTrackBar", "FinishBar" })
			Add<AutoDisable>(Obj(sign, race, 0, 0, 0, false)).LifeTime = sign.StartsWith("StartNum") ? 1 : 2;
		Obj("WrongWayBar", race, 0, 0, 0, false);
		var nitro = Obj("NitroMeter", race);
		Add<UISlider>(nitro);
		var meter = Add<UINitro>(nitro);
		meter.Tip = Obj("NitroTip", nitro.transform);
		meter.Regen = 0.1f;
		Add<UISpeedArrow>(Obj("SpeedArrow", race));

		foreach (var win in new[] { "WinMainMenu", "WinSettings", "WinProfile", "WinPause", "WinLoading" }) Obj(win, t);
		var stats = Obj("WinStats", t).transform;
		foreach (var name in new[] { "IcoCup1", "IcoCup2", "IcoCup3", "IcoCup4" }) Obj(name, stats);
		foreach (var label in new[] { "StatsLapTimeLabel", "StatsRaceTimeLabel" }) Add<UILabel>(Obj(label, stats));

		var garage = Obj("WinGarage", t).transform;
		// Body i gives MaxSpeed 60 + 20i and MaxTorque 2000 + 500i. The third button (i = 2: 100
		// and 3000) is kept so it can be hidden here and listed as a championship prize.
		var body2 = GarageGroup(garage, "Bodies", "Body", GAType.SetCar, 3, (c, i) => { c.CarIndex = i; c.MaxSpeed = 60 + 20 * i; c.MaxTorque = 2000 + 500 * i; c.LowEnginePRM = 1000; c.HighEnginePRM = 4000; c.MaxBrakeTorque = 1000; c.SteerHelperStr = 0.2f; c.WheelStiffness = 0.2f; })[2];
		body2.SetActive(false);
		GarageGroup(garage, "Bases", "Base", GAType.SetBase, 2, (c, i) => { c.BaseIndex = i; c.MaxSpeed = 100 + 30 * i; c.MaxTorque = 3000 + 1000 * i; });
		GarageGroup(garage, "WheelSets", "Wheels", GAType.SetWheels, 2, (c, i) => { c.WheelsIndex = i; c.MaxBrakeTorque = 4000 + 1000 * i; c.SteerHelperStr = 0.3f + 0.2f * i; c.WheelStiffness = 0.6f + 0.1f * i; });
		// SetNitro assigns NitroBust and NitroCapacity rather than adding them, so the nitro set
		// replaces the car's nitro values outright.
		GarageGroup(garage, "NitroSets", "Nitro", GAType.SetNitro, 2, (c, i) => { c.NitroIndex = i; c.NitroBust = 2 + 2 * i; c.NitroCapacity = 10 + 5 * i; });
		GarageGroup(garage, "Paints", "Paint", GAType.SetPaint, 2, (c, i) => c.PaintIndex = i);
		var colours = new[] { new CarColor(), new CarColor { Color1 = Color.blue, Color2 = Color.yellow, Color3 = Color.green } };
		foreach (var button in GarageGroup(garage, "Colors", "Color", GAType.SetColor, 2, (c, i) => c.PaintColor = colours[i]))
		{
			// GarageGroup returns GameObjects, so each button's UIButtonGarage is fetched back in
			// order to give it three colour-line sprites.
			var garageButton = (UIButtonGarage)button.GetComponent(typeof(UIButtonGarage));
			garageButton.ColorLines = new UISprite[3];
			for (int i = 0; i < 3; i++) garageButton.ColorLines[i] = Add<UISprite>(Obj(button.name + "Line" + (i + 1), button.transform));
		}
		var mainStats = new[] { StatType.Speed, StatType.Accel, StatType.Control };
		// The enum names build the bar names GarageSpeedBar, GarageAccelBar and GarageControlBar.
		for (int i = 0; i < 3; i++) StatBar(garage, "Garage" + mainStats[i] + "Bar", mainStats[i]).bMainStats = true;

		// Each race gets three RaceDifficulty entries that share SpeedMin 18 and have SpeedMax 24,
		// 26 and 28.
		var difficulty = new[] { 24f, 26f, 28f };
		UIButtonRace RaceButton(Transform parent, string name, bool single, string prize, bool active)
		{
			var button = Obj(name, parent, 0, 0, 0, active);
			Add<UISprite>(Obj("Cup", button.transform));
			var raceButton = Add<UIButtonRace>(button);
			// A single race has 3 laps and a championship race 2. The prize arrays start empty
			// instead of null.
			raceButton.CurRaceSettings = new AbstractRace { Laps = single ? 3 : 2, bSingleRace = single, PopupIco = prize, Price1 = new GameObject[0], Price2 = new GameObject[0], Price3 = new GameObject[0] };
			raceButton.CurRaceSettings.AISettings = Array.ConvertAll(difficulty, max => new RaceDifficulty { SpeedMin = 18, SpeedMax = max });
			return raceButton;
		}
		RaceButton(Obj("WinSingleRace", t).transform, "SingleRace1", true, "", true);
		var championship = Obj("WinChampionship", t).transform;
		var first = RaceButton(championship, "Championship1", false, "ico_body2", true);
		var second = RaceButton(championship, "Championship2", false, "ico_money", false);
		// The inactive second championship button and the hidden third body are both listed in
		// Price3 of the first championship race.
		first.CurRaceSettings.Price3 = new[] { second.gameObject, body2 };

		var price = Add<UIPopUp>(Obj("PopUpPrice", t));
		price.Type = PopUpType.Price;
		price.PriceIco = Add<UISprite>(Obj("PriceIco", price.transform));
		price.LevelIco = Add<UISprite>(Obj("LevelIco", price.transform));
		var popup = Add<UIPopUp>(Obj("PopUpStats", t));
		popup.Type = PopUpType.Stats;
		popup.Back = Obj("StatsBack", popup.transform).transform;
		popup.Label = Add<UILabel>(Obj("StatsLabel", popup.transform));
		popup.StatBars = new UIStatBar[3];
		// All three popup bars start as StatType.Speed.
		for (int i = 0; i < 3; i++) popup.StatBars[i] = StatBar(popup.transform, "StatsBar" + (i + 1), StatType.Speed);
		return ui;
	}

	static UIStatBar StatBar(Transform parent, string name, StatType type)
	{
		var g = Obj(name, parent);
		Add<UISlider>(g);
		var bar = Add<UIStatBar>(g);
		bar.StatsType = type;
		return bar;
	}

	/// <summary>A radio group of garage buttons; the first one is the default part.</summary>
	static GameObject[] GarageGroup(Transform garage, string group, string prefix, GAType action, int count, Action<AbstractPlayerCar, int> values)
	{
		var parent = Obj(group, garage).transform;
		var buttons = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			var g = buttons[i] = Obj(prefix + i, parent);
			var button = Add<UIButtonGarage>(g);
			button.ActionType = action;
			// The first button of each group starts active and checked, which makes it the default
			// part.
			button.isActive = i == 0;
			// Values runs the lambda at once, so it sees this pass's value of i.
			button.CarSettings = Values(c => values(c, i));
			var box = Add<UICheckbox>(g);
			box.Checked = i == 0;
			// The group's parent object is the radio group, so checking one button unchecks its
			// siblings, and each change sends "Active" with the new state to the button's own
			// object.
			box.RadioGroup = parent;
			box.FunctionName = "Active";
		}
		return buttons;
	}
}
