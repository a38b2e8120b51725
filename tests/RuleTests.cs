// The rules the jobs rest on, one test a group: tracking, the UI core, the garage, the AI, the car
// and the nitro, the part managers. The example's track is a round of 10 waypoints.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
	/// <summary>Hears the controls an AI sends to its car.</summary>
	class Controls : MonoBehaviour
	{
		public Vector2 Last;
		public void AIControl(Vector2 controls) => Last = controls;
	}

	static Transform Base(string car) => Get<CarManager>(car).CurentBase;
	static float Flat(Vector3 a, Vector3 b) => Vector3.Distance(new Vector3(a.x, 0, a.z), new Vector3(b.x, 0, b.z));

	/// <summary>A lap from waypoint 1 round to the start, then over the finish line.</summary>
	static void Lap(int framesEach)
	{
		for (int i = 1; i <= 10; i++) At(Player, i % 10, framesEach);
		Place(Player, 5, -80);
	}

	[Fact]
	public void PatchPoint_WindowAndHalfLap()
	{
		ToRace();
		int[] Window(int car) => Enumerable.Range(0, 10).Where(p => Track.CheckPointIndexDelta(car, p)).ToArray();
		// Two either side in the middle; near either end of the lap it wraps past the start.
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 8, 9 }, Window(3));
		Assert.Equal(new[] { 3, 4, 5, 6, 7 }, Window(5));
		Assert.Equal(new[] { 0, 1, 2, 5, 6, 7, 8, 9 }, Window(7));

		// The player's half-lap: waypoints 5 to 7 of 10.
		for (int i = 1; i <= 4; i++) At(Player, i);
		Assert.Equal(4, Track.PlayerPointIndex);
		Assert.False(Track.PlayerHalfLap);
		At(Player, 5);
		Assert.True(Track.PlayerHalfLap);
		At(Player, 6);
		At(Player, 7);
		Track.PlayerHalfLap = false; // as the finish line clears it
		At(Player, 8);
		Assert.False(Track.PlayerHalfLap);

		// An AI car's half-lap: past waypoint 5.
		var ai = Base("AI1");
		var car = Track.Cars.Single(c => c.transform == ai);
		for (int i = 1; i <= 5; i++) At(ai, i);
		Assert.Equal(5, car.pointIndex);
		Assert.False(car.HalfLap);
		At(ai, 6);
		Assert.True(car.HalfLap);
	}

	[Fact]
	public void PatchPoint_FinishLine()
	{
		ToRace();
		Track.Laps = 3;
		// Backward over the line: the wrong way does not count, even the first time.
		Place(Player, 20, -80);
		Place(Player, 5, -80);
		Assert.True(Track.PlayerWrongWay);
		Assert.Equal(0, Track.PlayerLap);
		// The first crossing counts.
		At(Player, 0);
		Place(Player, 5, -80);
		Assert.Equal(1, Track.PlayerLap);
		Assert.Equal("1/3", Label("LapLabel"));
		// Before the half-lap one does not.
		At(Player, 0);
		Place(Player, 5, -80);
		Assert.Equal(1, Track.PlayerLap);

		// After it one counts and clears it; the first whole lap sets the best lap time.
		Lap(2);
		Assert.Equal(2, Track.PlayerLap);
		Assert.False(Track.PlayerHalfLap);
		float best = Track.BestLapTime;
		Assert.Equal(0.46f, best, 3);
		Assert.Equal("00:00:46", Label("BestLapTimeLabel"));
		// A slower lap keeps the best; the lap that reaches Laps does not end the race.
		Lap(3);
		Assert.Equal(3, Track.PlayerLap);
		Assert.Equal(best, Track.BestLapTime);
		Assert.True(Track.bStartRace);
		// A faster lap replaces it, and a lap over Laps ends the race.
		Lap(1);
		Assert.Equal(0.22f, Track.BestLapTime, 3);
		Assert.False(Track.bStartRace);
	}

	/// <summary>Whether IsAheadOfPlayer counts a car ahead of a player 10 units from its waypoint.</summary>
	static bool Ahead(int carLap, int carIndex, bool carHalf, float carDistance, int playerLap, int playerIndex, bool playerHalf)
	{
		Track.PlayerLap = playerLap;
		Track.PlayerPointIndex = playerIndex;
		Track.PlayerHalfLap = playerHalf;
		Track.PlayerDistance = 10;
		return Track.IsAheadOfPlayer(new AbstractCar { Lap = carLap, pointIndex = carIndex, HalfLap = carHalf, pointDist = carDistance });
	}

	[Fact]
	public void PatchPoint_Places()
	{
		ToRace();
		Assert.True(Ahead(1, 0, false, 50, 0, 9, true)); // a higher lap
		Assert.True(Ahead(0, 3, false, 5, 0, 3, false)); // the same waypoint, nearer
		Assert.False(Ahead(0, 3, false, 15, 0, 3, false)); // the same waypoint, farther
		Assert.False(Ahead(0, 3, false, 5, 1, 3, false)); // lapped, though nearer at the same waypoint
		Assert.True(Ahead(0, 4, false, 50, 0, 2, false)); // a higher waypoint
		Assert.False(Ahead(0, 7, false, 50, 0, 6, true)); // higher, but the player has the half-lap
		Assert.False(Ahead(0, 8, true, 50, 0, 1, true)); // higher, but the player has wrapped
		Assert.True(Ahead(0, 8, true, 50, 0, 6, true)); // higher, both in the second half
		Assert.True(Ahead(0, 1, true, 50, 0, 4, false)); // lower, but the car has wrapped
		Assert.True(Ahead(0, 1, true, 50, 0, 7, true)); // lower, only the car has wrapped
		Assert.False(Ahead(0, 6, true, 50, 0, 8, true)); // lower, both in the second half
		Assert.False(Ahead(0, 2, false, 50, 0, 4, false)); // lower
	}

	[Fact]
	public void UICore_Rules()
	{
		ToMenu();
		// Prizes open by place: Price3 under 4, Price2 under 3, Price1 under 2.
		var race = Get<UIButtonRace>("Championship1").CurRaceSettings;
		GameObject prize1 = new GameObject("Prize1"), prize2 = new GameObject("Prize2");
		prize1.SetActive(false);
		prize2.SetActive(false);
		(race.Price1, race.Price2) = (new[] { prize1 }, new[] { prize2 });
		foreach (var place in new[] { 4, 3, 2, 1 })
		{
			Core.UpdateRaceSlot(place, "Championship1");
			Core.RefreshSlots();
			var opened = new[] { Obj("Championship2"), Obj("Body2"), prize2, prize1 }.Select(g => g.activeSelf);
			Assert.Equal(new[] { place < 4, place < 4, place < 3, place < 2 }, opened);
		}
		// A race slot keeps the best place; an unknown race is added.
		Core.UpdateRaceSlot(3, "Championship1");
		Assert.Equal(1, Core.saveData.RaceSlots.Single().CurentPlace);
		Core.UpdateRaceSlot(2, "Championship2");
		Assert.Equal(2, Core.saveData.RaceSlots.Single(s => s.TransformName == "Championship2").CurentPlace);
		// A garage slot is overwritten.
		Core.UpdateGarageSlot(true, "Body9");
		Core.UpdateGarageSlot(false, "Body9");
		Assert.False(Core.saveData.GarageSlots.Single(s => s.TransformName == "Body9").isActive);
		Assert.Contains("Body9", Progress);

		// Times are minutes, seconds and hundredths, two digits each at least.
		foreach (var (seconds, text) in new[] { (75.5f, "01:15:50"), (603.0625f, "10:03:06") })
		{
			Core.SetRaceTime(seconds);
			Core.SetLapTime(seconds);
			Assert.Equal(new[] { text, text }, new[] { Label("RaceTimeLabel"), Label("BestLapTimeLabel") });
		}
		// Escape pauses only in a race.
		Run("key Escape", "frames 1");
		Assert.True(Active("WinMainMenu"));
		Assert.False(Active("WinPause") || Active("RaceUI"));

		// The results screen shows the cup of the place, the fourth for any other.
		foreach (var (place, cup) in new[] { (1, "IcoCup1"), (2, "IcoCup2"), (3, "IcoCup3"), (5, "IcoCup4") })
		{
			Core.PlayerPlace = place;
			Run("send OpenStats");
			Assert.Equal(new[] { cup }, new[] { "IcoCup1", "IcoCup2", "IcoCup3", "IcoCup4" }.Where(Active));
		}
	}

	static float[] Values(AbstractPlayerCar c) => new[] { c.MaxSpeed, c.MaxTorque, c.LowEnginePRM, c.HighEnginePRM, c.MaxBrakeTorque, c.SteerHelperStr, c.WheelStiffness, c.NitroBust, c.NitroCapacity, c.CarIndex, c.BaseIndex, c.WheelsIndex, c.NitroIndex, c.PaintIndex };

	/// <summary>Applies a part to a started car: each field in Values order is added (+), replaced (=) or kept (.).</summary>
	static void Part(Action<AbstractPlayerCar, AbstractPlayerCar> set, string button, string rule)
	{
		var car = new AbstractPlayerCar();
		car.SetValues(Core.DefaultPlayerCar);
		car.CarIndex = car.BaseIndex = car.WheelsIndex = car.NitroIndex = car.PaintIndex = 2;
		var part = Get<UIButtonGarage>(button).CarSettings;
		float[] before = Values(car), values = Values(part);
		set(car, part);
		for (int i = 0; i < rule.Length; i++) Assert.Equal(rule[i] == '+' ? before[i] + values[i] : rule[i] == '=' ? values[i] : before[i], Values(car)[i]);
	}

	[Fact]
	public void Garage_Rules()
	{
		ToMenu();
		Run("send OpenGarage", "frames 3");
		Part((c, p) => c.SetCar(p), "Body1", "+++++++..=....");
		Part((c, p) => c.SetBase(p), "Base1", "++........=...");
		Part((c, p) => c.SetWheels(p), "Wheels1", "....+++....=..");
		Part((c, p) => c.SetNitro(p), "Nitro1", ".......==...=.");
		Part((c, p) => c.SetPaint(p), "Paint1", ".............=");
		var colors = new AbstractPlayerCar();
		colors.SetColor(Get<UIButtonGarage>("Color1").CarSettings);
		Assert.Same(Get<UIButtonGarage>("Color1").CarSettings.PaintColor, colors.PaintColor);

		// The stats popup's rows follow the part's action type.
		var popup = UIPopUp.PopUpStats;
		StatType[] Rows() => popup.StatBars.Select(b => b.StatsType).ToArray();
		Run("hover Nitro1", "frames 1");
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal(new[] { StatType.NBust, StatType.NCapacity }, Rows().Take(2));
		Assert.True(popup.StatBars[1].gameObject.activeSelf);
		Assert.False(popup.StatBars[2].gameObject.activeSelf);
		Assert.Equal((4 - 1) / 4f, popup.StatBars[0].Slider.sliderValue, 4);
		Assert.Equal((15 - 5) / 15f, popup.StatBars[1].Slider.sliderValue, 4);
		Run("hover Body0", "frames 1");
		Assert.Equal(new[] { StatType.Speed, StatType.Accel, StatType.Control }, Rows());
		Assert.True(popup.StatBars[2].gameObject.activeSelf);
		Run("hover Wheels0");
		Assert.Equal(new[] { StatType.Control, StatType.Friction }, Rows().Take(2));
		popup.YSize = 1;
		Frames(1);
		Assert.False(popup.StatBars[1].gameObject.activeSelf);
		Run("leave Wheels0", "hover Paint0", "hover Color1");
		Assert.False(popup.gameObject.activeSelf);
	}

	[Fact]
	public void AI_Rules()
	{
		ToRace();
		var ai = Base("AI1");
		var script = ai.GetComponent<AI>();
		// Ahead of the player its speed limit falls; behind it, it rises again.
		Frames(50);
		float limit = script.CurSpeedMax;
		Frames(10);
		Assert.True(script.WaitPlayer);
		Assert.True(script.CurSpeedMax < limit);
		limit = script.CurSpeedMax;
		for (int i = 1; i <= 3; i++) At(Player, i);
		Frames(10);
		Assert.False(script.WaitPlayer);
		Assert.True(script.CurSpeedMax > limit);

		// It steers toward its waypoint, on either side (a positive steer turns right).
		var controls = ai.gameObject.AddComponent<Controls>();
		var target = script.NextPoint.position;
		Place(ai, target.x - 60, target.z, 60);
		Assert.True(controls.Last.x > 0);
		Place(ai, target.x - 60, target.z, 120);
		Assert.True(controls.Last.x < 0);
		// A wall before either bumper makes it back off.
		foreach (var x in new[] { 30, -30 })
		{
			Place(ai, 0, -60, 90); // clear of walls, which drops the last reset request
			Place(ai, x, -95, 180);
			Assert.Equal(-1, controls.Last.y);
			Assert.True(script.bNeedReset);
		}

		// It resets only when behind the camera.
		Get<PlayerCamera>("Main Camera").bGUI = true;
		var camera = PlayerCamera.MainCameraTransform;
		camera.position = new Vector3(0, 0, -300);
		camera.rotation = Quaternion.identity;
		Place(ai, 0, -400, 90, 0);
		script.ResetCar(); // the car behind, its reset spot on the track in front
		Assert.Equal(-400, ai.position.z, 3);
		Assert.True(script.bNeedReset);
		camera.rotation = Quaternion.Euler(0, 180, 0);
		script.ResetCar(); // the car in front, the spot behind
		Assert.Equal(-400, ai.position.z, 3);
		Place(ai, 150, -150, 90, 0);
		script.ResetCar();
		Assert.False(script.bNeedReset);
		Assert.Contains(Track.Way, p => Flat(p.position, ai.position) < 15);
	}

	[Fact]
	public void Car_SpeedBrakeGripAndNitro()
	{
		// Body0 on Base1 from the garage: 190 km/h, torque 6000, brake 5000, grip 0.8.
		ToMenu();
		Run("send OpenGarage", "frames 3", "click Base1");
		ToRace();
		var body = Player.GetComponent<Rigidbody>();
		// Full throttle stops at MaxSpeed km/h.
		Place(Player, -15, -86, 90, 0);
		body.velocity = new Vector3(100, 0, 0);
		Run("axis Vertical 1", "frames 1");
		Assert.Equal(190 / 3.6f, body.velocity.x, 3);
		// Throttle against the motion brakes by MaxBrakeTorque / mass a second, down to a stop.
		body.velocity = new Vector3(10, 0, 0);
		Run("axis Vertical -1", "frames 1");
		Assert.Equal(10 - 5000 / 1500f * 0.02f, body.velocity.x, 4);
		body.velocity = new Vector3(0.05f, 0, 0);
		Frames(1);
		Assert.Equal(0, body.velocity.x, 4);
		// With the motion, backward too, it drives by MaxTorque / mass.
		body.velocity = new Vector3(-5, 0, 0);
		Frames(1);
		Assert.Equal(-5 - 6000 / 1500f * 0.02f, body.velocity.x, 4);
		// The grip takes WheelStiffness (0.8) of the sideways speed each step.
		Run("axis Vertical 0");
		body.velocity = new Vector3(0, 0, 10);
		Frames(1);
		Assert.Equal(2, body.velocity.z, 4);

		// The nitro is ready over a quarter of its capacity of 10.
		var meter = Get<UINitro>("NitroMeter");
		var flame = Player.GetComponent<NitroFX>().FX;
		body.velocity = Vector3.zero;
		meter.CurValue = 2.45f;
		Frames(1);
		Assert.False(meter.IsReady);
		Frames(3);
		Assert.True(meter.IsReady);
		// Empty, it stops and recharges though still held.
		Run("hold ToggleNitro");
		meter.CurValue = 0.03f;
		Frames(2);
		Assert.False(meter.IsReady);
		Assert.False(flame.activeSelf);
		Assert.Equal(0, meter.CurValue);
		Frames(1);
		Assert.Equal(0.02f, meter.CurValue, 3);
	}

	[Fact]
	public void Managers_ClampIndex()
	{
		ToMenu();
		// Below the range shows the first model, above it the last.
		var wheels = Get<WheelsManager>("CarDraftWheelSet0");
		var nitros = Get<NitrosManager>("CarDraftNitroSet0");
		foreach (var (index, shown) in new[] { (-1, new[] { true, false }), (9, new[] { false, true }) })
		{
			wheels.UpdateWheels(index);
			nitros.UpdateNitro(index);
			Assert.Equal(shown, wheels.Wheels.Select(m => m.activeSelf));
			Assert.Equal(shown, nitros.Nitros.Select(m => m.activeSelf));
		}
	}
}
