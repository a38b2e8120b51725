// One short test a job (J1 to J20 of PROJECT.md), through the example's levels and UI prefab.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit makes a new instance for every test, so each Fact starts a fresh game through GameTest's
/// constructor; tests that call Program.Start again reuse the same folder, so saved files carry
/// over.
/// </summary>
public class JobTests : GameTest
{
	[Fact]
	public void J1_Intro()
	{
		// The intro is still there after 140 frames and gone after 152, so it ends somewhere in
		// that range and the main menu loads.
		Frames(140);
		Assert.NotNull(Obj("Intro"));
		Frames(12);
		Assert.Null(Obj("Intro"));
		Assert.NotNull(Obj("MainMenu"));

		// A restart in the same folder gives a fresh game; no frames are run, so the Return key
		// alone must remove the intro and bring the menu.
		Program.Start(Folder);
		Run("key Return");
		Assert.Null(Obj("Intro"));
		Assert.NotNull(Obj("MainMenu"));
	}

	[Fact]
	public void J17_Saving()
	{
		ToMenu();
		// A fresh game at the menu has not written a save file yet.
		Assert.False(File.Exists(Path.Combine(Folder, "progress.xml")));
		Assert.Equal(160, Core.saveData.PlayerCar.MaxSpeed);
		// Picks Body1, races Championship1, then after the countdown holds F1 and F4 with Alpha3,
		// which ends the race in third place, as the saved CurentPlace below shows.
		Run("send OpenGarage", "frames 3", "click Body1", "send OpenChampionship", "frames 2", "click Championship1", "frames 205", "hold F1", "hold F4", "key Alpha3", "frames 110", "send OpenCurentModeWin", "frames 3");
		Assert.Contains("Body1", Progress);

		// Restarting in the same folder must load the place, the bought body and the car index
		// back from progress.xml.
		Program.Start(Folder);
		ToMenu();
		Assert.Equal(3, Core.saveData.RaceSlots.Single(s => s.TransformName == "Championship1").CurentPlace);
		Assert.True(Core.saveData.GarageSlots.Single(s => s.TransformName == "Body1").isActive);
		Assert.Equal(1, Core.saveData.PlayerCar.CarIndex);

		// An empty file, as a save cut short leaves it, starts a new game.
		File.WriteAllText(Path.Combine(Folder, "progress.xml"), "");
		Program.Start(Folder);
		ToMenu();
		Run("send OpenGarage", "frames 3");
		Assert.Equal(0, Core.saveData.PlayerCar.CarIndex);
		// Opening the garage is enough for the emptied file to be written again with the default
		// car index 0.
		Assert.Contains("<CarIndex>0</CarIndex>", Progress);
	}

	[Fact]
	public void J2_UIStart()
	{
		ToMenu();
		Assert.True(Active("WinMainMenu"));
		Assert.False(Active("WinLoading") || Active("RaceUI") || Active("WinGarage"));
		// With no save file, the saved car starts with the default car's top speed.
		Assert.Equal(Core.DefaultPlayerCar.MaxSpeed, Core.saveData.PlayerCar.MaxSpeed);
		Assert.True(Get<AudioSource>("UI").isPlaying);
		Assert.Equal("MenuMusic", Get<AudioSource>("UI").clip.name);
		// Going to a race and straight back to the menu must not leave a second UICore behind.
		Run("send OpenChampionship", "frames 2", "click Championship1", "frames 5", "send OpenMainMenu", "frames 3");
		Assert.NotNull(Obj("MainMenu"));
		Assert.Single(Object.FindObjectsOfType(typeof(UICore)));
	}

	[Fact]
	public void J3_Menus()
	{
		ToMenu();
		foreach (var (message, panel) in new[] { ("OpenSettings", "WinSettings"), ("OpenProfile", "WinProfile"), ("OpenSingleRace", "WinSingleRace"), ("OpenChampionship", "WinChampionship"), ("OpenGarage", "WinGarage"), ("OpenMainMenu", "WinMainMenu") })
		{
			Run("send " + message, "frames 3");
			Assert.True(Active(panel), panel);
			// After each message exactly one of the six windows is active, so opening a panel
			// closes the one before.
			Assert.Single(new[] { "WinMainMenu", "WinSettings", "WinProfile", "WinSingleRace", "WinChampionship", "WinGarage" }, Active);
		}
		Run("send ExitGame");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void J4_Settings()
	{
		ToMenu();
		// Master volume goes to the global AudioListener, music volume to the UI object's
		// AudioSource.
		Run("send SetMasterVolume 0.3", "send SetMusicVolume 0.2");
		Assert.Equal(0.3f, AudioListener.volume);
		Assert.Equal(0.2f, Get<AudioSource>("UI").volume);

		ToRace();
		var camera = Obj("Main Camera").transform;
		// With the free camera off, mouse X leaves the camera's yaw at 90, within half a degree.
		Run("axis Mouse X 1", "frames 10");
		Assert.Equal(90, camera.eulerAngles.y, 0.5f);
		// Turned on, the same input swings it over 5 degrees away, and switching the free camera
		// off keeps that angle.
		Run("send ToggleFreeCamera true", "frames 10");
		Assert.NotEqual(90, camera.eulerAngles.y, 5f);
		Run("send ToggleFreeCamera false", "frames 10");
		Assert.NotEqual(90, camera.eulerAngles.y, 5f);
		// Only the ResetCamera key brings the yaw back to 90, within 50 frames.
		Run("key ResetCamera", "frames 50");
		Assert.Equal(90, camera.eulerAngles.y, 0.5f);
	}

	[Fact]
	public void J5_RaceStart()
	{
		ToMenu();
		// Hovering a race button shows its prize, here the second body's icon, which J15 finds
		// unlocked after a second place.
		Run("send OpenChampionship", "frames 2", "hover Championship1");
		Assert.True(Active("PopUpPrice"));
		Assert.Equal("ico_body2", Get<UISprite>("PriceIco").spriteName);
		Run("click Championship1");
		Assert.False(Active("PopUpPrice"));
		Assert.Same(Get<UIButtonRace>("Championship1").CurRaceSettings, Core.CurRaceSettings);
		Run("frames 10");
		Assert.NotNull(Obj("Start"));
		Assert.True(Active("RaceUI"));
		Assert.Equal("RaceMusic1", Get<AudioSource>("UI").clip.name);
		Assert.True(Get<AudioSource>("UI").isPlaying);
		// Counted from the click: 3 shows at frame 60, 2 at 110, 1 at 160 with the race not yet
		// started, and Go at 210 with it started.
		Run("frames 50");
		Assert.True(Active("StartNum3"));
		Run("frames 50");
		Assert.True(Active("StartNum2"));
		Run("frames 50");
		Assert.True(Active("StartNum1"));
		Assert.False(Track.bStartRace);
		Run("frames 50");
		Assert.True(Active("StartNumGo"));
		Assert.True(Track.bStartRace);
	}

	/// <summary>The player stepped past waypoints 2, 4, 6 and 8, then through the finish line.</summary>
	static void DriveLap()
	{
		// Stepping onto every second waypoint is enough for a lap to count; each At runs one frame
		// so the triggers see the car.
		foreach (var i in new[] { 2, 4, 6, 8 }) At(Player, i);
		// Moving from x 0 to x 5 at z −80 crosses the finish line.
		Place(Player, 0, -80);
		Place(Player, 5, -80);
	}

	[Fact]
	public void J6_RaceTracking()
	{
		ToRace();
		// Championship1 is two laps; crossing the line from the grid starts lap 1, and no best lap
		// time exists yet.
		Assert.Equal("1/2", Label("LapLabel"));
		Place(Player, 0, -80);
		Place(Player, 5, -80);
		Assert.Equal(1, Track.PlayerLap);
		Assert.True(Active("LapNum1"));
		Assert.Equal("00:00:00", Label("BestLapTimeLabel"));

		// With the throttle axis at −1 for 100 frames, the wrong-way warning shows.
		Place(Player, 20, -80, 90, 10);
		Run("axis Vertical -1", "frames 100");
		Assert.True(Active("WrongWayBar"));
		Run("axis Vertical 0");
		// Placed again at yaw 70 with the axis released, the warning goes within five frames.
		Place(Player, 22, -78, 70, 5);
		Assert.False(Active("WrongWayBar"));

		DriveLap();
		Assert.Equal("2/2", Label("LapLabel"));
		Assert.True(Active("LapNumLast"));
		// After a full lap a best lap time is set, and the place label agrees with the track's own
		// count.
		Assert.NotEqual("00:00:00", Label("BestLapTimeLabel"));
		Assert.StartsWith("00:0", Label("RaceTimeLabel"));
		Assert.Equal(Track.PlayerPlace.ToString(), Label("PlaceLabel"));

		DriveLap();
		// Finishing the second lap ends the race: full throttle afterwards leaves speed at 0, and
		// 101 frames after finishing the results replace the race UI.
		Assert.True(Active("FinishBar"));
		Assert.False(Track.bStartRace);
		Run("axis Vertical 1", "frames 50");
		Assert.Equal(0, Track.PlayerSpeed);
		Run("frames 51");
		Assert.True(Active("WinStats"));
		Assert.False(Active("RaceUI"));
	}

	[Fact]
	public void J7_AICars()
	{
		ToRace();
		// AI2 takes the second entry of the race's AI settings, the index one below its number.
		var ai = (AI)Get<CarManager>("AI2").CurentBase.GetComponent(typeof(AI));
		Assert.Same(Core.CurRaceSettings.AISettings[1], ai.Difficulty);
		var start = ai.transform.position;
		// After 100 frames the AI has moved over 5 units and is waiting for the player, who has
		// not moved.
		Run("frames 100");
		Assert.True(Vector3.Distance(start, ai.transform.position) > 5);
		Assert.True(ai.WaitPlayer);
		// 1600 frames after the countdown every car has reached lap 2 without exceeding its
		// difficulty's top speed by more than 1, and the idle player is fourth.
		Run("frames 1500");
		Assert.All(Track.Cars, car => Assert.True(car.Lap >= 2));
		Assert.All(Track.Cars, car => Assert.True(car.AIScript.Speed <= car.AIScript.Difficulty.SpeedMax + 1));
		Assert.Equal("4", Label("PlaceLabel"));
	}

	[Fact]
	public void J8_Triggers()
	{
		ToRace();
		var ai = Track.Cars[0];
		// An AI car crossing the line counts a lap the same way the player's does.
		Place(ai.transform, 0, -80);
		Place(ai.transform, 5, -80);
		Assert.Equal(1, ai.Lap);

		// Sent off the track along +z at 10 units a second, the player is put back on its current
		// waypoint, 0.5 up and at rest, within 20 frames, with the out-of-track warning shown.
		Place(Player, 0, -15, 0);
		Get<Rigidbody>(Player.name).velocity = Vector3.forward * 10;
		Run("frames 20");
		Assert.Equal(Track.PlayerCurentPoint.position + Vector3.up * 0.5f, Player.position);
		Assert.Equal(Vector3.zero, Get<Rigidbody>(Player.name).velocity);
		Assert.True(Active("OutOfTrackBar"));
	}

	[Fact]
	public void J9_CarAssembly()
	{
		ToMenu();
		// Garage picks build the preview car: base 1 gets model 1 as a child, the B variants of
		// wheels and nitro, and Paint1 with Color1 on its material.
		Run("send OpenGarage", "frames 3", "click Base1", "click Body1", "click Wheels1", "click Nitro1", "click Paint1", "click Color1", "frames 2");
		var draft = Get<CarManager>("CarDraft");
		Assert.Equal("CarDraftBase1", draft.CurentBase.name);
		Assert.Same(draft.CurentBase, Obj("CarDraftModel1").transform.parent);
		Assert.True(Active("CarDraftModel1") && Active("CarDraftWheelSet1B") && Active("CarDraftNitroSet1B"));
		Assert.False(Active("CarDraftModel0") || Active("CarDraftWheelSet1A"));
		var material = Get<MeshRenderer>("CarDraftModel1").material;
		Assert.Equal("Paint1", material.GetTexture("_Mask").name);
		Assert.Equal(Color.blue, material.GetColor("_Color_R"));

		// The race's player car is built from the same saved choices.
		Run("send OpenChampionship", "frames 2", "click Championship1", "frames 5");
		var player = Get<CarManager>("Player");
		Assert.Equal("PlayerBase1", player.CurentBase.name);
		Assert.True(Active("PlayerModel1") && Active("PlayerWheelSet1B"));
		// The seven driving values of Body1, Base1 and Wheels1, each unlike CarController's own.
		float[] Driving(CarController c) => new[] { c.MaxSpeed, c.MaxTorque, c.LowEnginePRM, c.HighEnginePRM, c.MaxBrakeTorque, c.SteerHelperStr, c.WheelStiffness };
		// Expected values in Driving's order, for example a top speed of 80 + 130 = 210 and a
		// brake torque of 1000 + 5000 = 6000.
		var chosen = new[] { 80 + 130, 2500 + 4000, 1000, 4000, 1000 + 5000, 0.2f + 0.5f, 0.2f + 0.7f };
		var sent = Driving((CarController)player.CurentBase.GetComponent(typeof(CarController)));
		var defaults = Driving(new CarController());
		// Each expected value differs from a fresh CarController's default, so a match to three
		// decimal places proves the part values were applied.
		for (int i = 0; i < 7; i++)
		{
			Assert.NotEqual(defaults[i], chosen[i]);
			Assert.Equal(chosen[i], sent[i], 3);
		}
		// With the fixed seed, the AI cars get random parts, not all the first ones.
		var ais = new[] { 1, 2, 3 }.Select(i => Get<CarManager>("AI" + i).Car).ToArray();
		Assert.Contains(ais, c => c.BaseIndex + c.CarIndex + c.WheelsIndex + c.NitroIndex + c.PaintIndex > 0);
		// Each AI car's visible base, model and paint follow the indices in its own Car data.
		for (int i = 1; i <= 3; i++)
		{
			var ai = Get<CarManager>("AI" + i);
			Assert.Equal("AI" + i + "Base" + ai.Car.BaseIndex, ai.CurentBase.name);
			Assert.True(Active("AI" + i + "Model" + ai.Car.CarIndex));
			Assert.Equal("Paint" + ai.Car.PaintIndex, Get<MeshRenderer>("AI" + i + "Model" + ai.Car.CarIndex).material.GetTexture("_Mask").name);
		}
	}

	[Fact]
	public void J10_Driving()
	{
		ToMenu();
		// The throttle is held from the click on; 200 frames later the car has still not moved,
		// and 20 frames after that it has moved along +x with z unchanged.
		Run("send OpenChampionship", "frames 2", "click Championship1", "axis Vertical 1", "frames 150");
		var start = Player.position;
		Run("frames 50");
		Assert.Equal(start, Player.position);
		Run("frames 20");
		Assert.True(Player.position.x > start.x + 0.1f);
		Assert.Equal(start.z, Player.position.z, 0.01f);
		Run("frames 800");
		// After 800 more frames the speed settles at the default top speed of 160 divided by 3.6,
		// about 44.44.
		Assert.Equal(160 / 3.6f, Track.PlayerSpeed, 0.01f);
	}

	[Fact]
	public void J11_Nitro()
	{
		ToMenu();
		Run("send OpenChampionship", "frames 2", "click Championship1", "frames 20");
		var slider = Get<UISlider>("NitroMeter");
		var flame = Obj("PlayerNitroFlame0");
		// The nitro meter fills by 0.2 per 100 frames, 0.002 a frame, and its tip appears between
		// 100 and 130 frames after this reading.
		float value = slider.sliderValue;
		Run("frames 100");
		Assert.Equal(value + 0.2f, slider.sliderValue, 0.01f);
		Assert.False(Active("NitroTip"));
		Run("frames 30");
		Assert.True(Active("NitroTip"));
		Run("frames 100");

		// After accelerating for 240 frames and coasting for 300, holding nitro for 50 frames must
		// raise speed by over 1.5, light the flame and widen the view, leaving the meter at 0.9.
		Run("axis Vertical 1", "frames 240", "axis Vertical 0", "frames 300");
		float speed = Track.PlayerSpeed;
		Run("hold ToggleNitro", "frames 50");
		Assert.True(flame.activeSelf);
		Assert.True(Track.PlayerSpeed > speed + 1.5f);
		Assert.True(PlayerCamera.MainCameraScript.fieldOfView > Track.PlayerSpeed * 6 + 1);
		Assert.Equal(0.9f, slider.sliderValue, 0.01f);
		Run("release ToggleNitro", "frames 1");
		Assert.False(flame.activeSelf);
	}

	[Fact]
	public void J12_Camera()
	{
		ToRace();
		var camera = Obj("Main Camera").transform;
		Run("frames 50");
		var pivot = Player.Find("CameraPivot");
		// Fifty frames in, the camera sits about 6.5 from the pivot, within 1, and over 4 units
		// behind the car in its local space.
		Assert.Equal(6.5f, Vector3.Distance(camera.position, pivot.position), 1f);
		Assert.True(Player.InverseTransformPoint(camera.position).z < -4);
		// With the free camera, the mouse's Y turns it and the scroll wheel zooms.
		var follow = Get<PlayerCamera>("Main Camera");
		// In free mode mouse Y leaves Distance at 6.5, while the scroll wheel held at 1 for 10
		// frames brings it to 4.5, 0.2 a frame.
		Run("send ToggleFreeCamera true", "axis Mouse Y 1", "frames 10");
		Assert.Equal(6.5f, follow.Distance);
		Run("axis Mouse Y 0", "axis Mouse ScrollWheel 1", "frames 10");
		Assert.Equal(4.5f, follow.Distance, 3);
		Run("axis Mouse ScrollWheel 0", "send ToggleFreeCamera false", "key ResetCamera");
		Run("axis Vertical 1", "frames 400");
		Assert.True(PlayerCamera.MainCameraScript.fieldOfView > 100);

		Run("axis Vertical 0");
		// Facing +z at z −101 for 60 frames, the camera stays behind the pivot but no further back
		// than z −104.6, 3.6 behind where the car was set.
		Place(Player, 0, -101, 0, 60);
		Assert.True(camera.position.z >= -104.6f);
		Assert.True(camera.position.z < pivot.position.z);
	}

	[Fact]
	public void J13_Gauges()
	{
		ToRace();
		Run("axis Vertical 1", "frames 100");
		float speed = Track.PlayerSpeed;
		// The speed needle turns 4.5 degrees per unit of speed counted back from 360: a speed of
		// 20 gives 270.
		Assert.Equal(360 - speed * 4.5f, Obj("SpeedArrow").transform.localRotation.eulerAngles.z, 0.1f);
		var arrow = Obj("DirectionArrow").transform;
		Assert.True(Vector3.Angle(arrow.forward, Track.PlayerActualPoint.position - arrow.position) < 5);
	}

	[Fact]
	public void J14_Pause()
	{
		ToRace("SingleRace1");
		Assert.Equal("1/3", Label("LapLabel"));
		Run("key Escape", "frames 1");
		Assert.True(Active("WinPause"));
		// Escape pauses by setting the time scale to 0, so the race timer holds over 50 frames; a
		// second Escape resumes it.
		Assert.Equal(0, Time.timeScale);
		float time = Track.RaceTime;
		Run("frames 50");
		Assert.Equal(time, Track.RaceTime);
		Run("key Escape", "frames 1");
		Assert.False(Active("WinPause"));
		Assert.True(Active("RaceUI"));
		Run("frames 5");
		Assert.True(Track.RaceTime > time);

		var track = Track;
		// RestartLevel destroys the old track, which then tests false as a Unity object, and the
		// new one waits through a fresh countdown with the laps reset.
		Run("send RestartLevel", "frames 3");
		Assert.False(track);
		Assert.False(Track.bStartRace);
		Run("frames 205");
		Assert.True(Track.bStartRace);
		Assert.Equal("1/3", Label("LapLabel"));
		Run("send OpenMainMenu", "frames 2");
		Assert.NotNull(Obj("MainMenu"));
		Assert.True(Active("WinMainMenu"));
	}

	[Fact]
	public void J15_ResultsAndProgress()
	{
		ToRace();
		// F1, F4 and Alpha2 end the race in second place; 130 frames later the results show cup 2.
		Run("hold F1", "hold F4", "key Alpha2", "release F1", "release F4", "frames 130");
		Assert.True(Active("WinStats") && Active("IcoCup2"));
		Assert.Equal(Core.tRaceTime, Label("StatsRaceTimeLabel"));
		Run("send OpenCurentModeWin", "frames 3");
		// Second place unlocks Championship2 and Body2, and the saved place shows on the
		// Championship1 button as the small second-prize cup.
		Assert.True(Active("WinChampionship") && Active("Championship2"));
		Assert.Contains("<CurentPlace>2</CurentPlace><TransformName>Championship1</TransformName>", Progress);
		Assert.Equal("ico_price2sm", ((UISprite)Obj("Championship1").transform.Find("Cup").GetComponent(typeof(UISprite))).spriteName);
		Run("send OpenGarage", "frames 3");
		Assert.True(Active("Body2"));

		// A finished single race leaves no entry in progress.xml.
		Run("send OpenSingleRace", "frames 2", "click SingleRace1", "frames 205", "hold F1", "hold F4", "key Alpha1", "frames 130", "send OpenCurentModeWin", "frames 3");
		Assert.True(Active("WinSingleRace"));
		Assert.DoesNotContain("SingleRace1", Progress);
	}

	[Fact]
	public void J16_Garage()
	{
		ToMenu();
		// Choosing Body1 makes it the only active body, with car index 1 and a top speed of 80 +
		// 100 = 180; the speed bar reads 0.8 one frame later.
		Run("send OpenGarage", "frames 3", "click Body1");
		Assert.True(Get<UIButtonGarage>("Body1").isActive);
		Assert.False(Get<UIButtonGarage>("Body0").isActive);
		Assert.Equal(1, Core.saveData.PlayerCar.CarIndex);
		Assert.Equal(80 + 100, Core.saveData.PlayerCar.MaxSpeed);
		Run("frames 1");
		Assert.Equal(0.8f, Get<UISlider>("GarageSpeedBar").sliderValue, 0.001f);
		Assert.Equal(Color.blue, Get<UISprite>("Color1Line1").color);
		// Hovering Base1 shows a two-row stats pop-up, and leaving hides it.
		Run("hover Base1");
		Assert.True(Active("PopUpStats"));
		Assert.Equal(2, Get<UIPopUp>("PopUpStats").YSize);
		Assert.Equal(0.3f, Get<UISlider>("StatsBar1").sliderValue, 0.001f);
		Run("leave Base1");
		Assert.False(Active("PopUpStats"));

		// The choice survives a restart, so picking a part alone writes the save, with no race
		// run.
		Program.Start(Folder);
		ToMenu();
		Run("send OpenGarage", "frames 3");
		Assert.True(Get<UIButtonGarage>("Body1").isActive);
		Assert.False(Get<UIButtonGarage>("Body0").isActive);
		Assert.Equal(1, Core.saveData.PlayerCar.CarIndex);
	}

	[Fact]
	public void J18_Screenshots()
	{
		var shots = new DirectoryInfo(Path.Combine(Folder, "screenshots"));
		ToRace();
		// A camera that renders into its own texture keeps it.
		var own = new RenderTexture(64, 64, 24, RenderTextureFormat.RGB565);
		Get<Camera>("GUICamera").targetTexture = own;
		// Each key writes two PNG files, P at 1280×720 and O at 5000×2200; the files are deleted
		// so the next key's count starts again.
		foreach (var (key, width, height) in new[] { ("P", 1280, 720), ("O", 5000, 2200) })
		{
			Run("key " + key);
			Assert.Same(own, Get<Camera>("GUICamera").targetTexture);
			var files = shots.GetFiles("*.png");
			Assert.Equal(2, files.Length);
			foreach (var file in files)
			{
				var png = File.ReadAllBytes(file.FullName);
				// A PNG stores its width and height big-endian at bytes 16 to 23, after the
				// signature and the header chunk's length and type.
				Assert.Equal(width, png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19]);
				Assert.Equal(height, png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]);
				file.Delete();
			}
		}
	}

	[Fact]
	public void J19_AutoHide()
	{
		ToMenu();
		// StartNum3 shows 60 frames after the click and is hidden by 110, but still exists.
		Run("send OpenChampionship", "frames 2", "click Championship1", "frames 60");
		Assert.True(Active("StartNum3"));
		Run("frames 50");
		Assert.False(Active("StartNum3"));
		Assert.NotNull(Obj("StartNum3"));

		// With bDestroy set, the warning is destroyed rather than hidden: after the car lands off
		// the track at (0, 0), it still exists 91 frames later and is gone by 111.
		Get<AutoDisable>("OutOfTrackBar").bDestroy = true;
		Run("frames 100");
		Place(Player, 0, 0);
		Assert.True(Active("OutOfTrackBar"));
		Run("frames 90");
		Assert.NotNull(Obj("OutOfTrackBar"));
		Run("frames 20");
		Assert.Null(Obj("OutOfTrackBar"));
	}

	[Fact]
	public void J20_Music()
	{
		ToMenu();
		var music = Get<AudioSource>("UI");
		Assert.Equal("MenuMusic", music.clip.name);
		// Each race from the menu plays the next of three race tracks, wrapping to the first; the
		// music is stopped 3 frames after the click, playing by 8, and the menu brings back
		// MenuMusic.
		foreach (var track in new[] { "RaceMusic1", "RaceMusic2", "RaceMusic3", "RaceMusic1" })
		{
			Run("send OpenSingleRace", "frames 2", "click SingleRace1", "frames 3");
			Assert.False(music.isPlaying);
			Run("frames 5");
			Assert.True(music.isPlaying);
			Assert.Equal(track, music.clip.name);
			Run("send OpenMainMenu", "frames 2");
			Assert.Equal("MenuMusic", music.clip.name);
		}
		// Once a race is finished and the results are shown, the music plays at a quarter volume.
		Run("send OpenSingleRace", "frames 2", "click SingleRace1", "frames 205", "hold F1", "hold F4", "key Alpha1", "frames 110");
		Assert.True(Active("WinStats"));
		Assert.Equal(0.25f, music.volume);
	}
}
