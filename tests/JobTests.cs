// One short test a job (J1 to J20 of PROJECT.md), through the example's levels and UI prefab.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests : GameTest
{
	[Fact]
	public void J1_Intro()
	{
		Frames(140);
		Assert.NotNull(Obj("Intro"));
		Frames(12);
		Assert.Null(Obj("Intro"));
		Assert.NotNull(Obj("MainMenu"));

		Program.Start(Folder);
		Run("key Return");
		Assert.Null(Obj("Intro"));
		Assert.NotNull(Obj("MainMenu"));
	}

	[Fact]
	public void J17_Saving()
	{
		ToMenu();
		Assert.False(File.Exists(Path.Combine(Folder, "progress.xml")));
		Assert.Equal(160, Core.saveData.PlayerCar.MaxSpeed);
		Run("send OpenGarage", "frames 3", "click Body1", "send OpenChampionship", "frames 2", "click Championship1", "frames 205", "hold F1", "hold F4", "key Alpha3", "frames 110", "send OpenCurentModeWin", "frames 3");
		Assert.Contains("Body1", Progress);

		Program.Start(Folder);
		ToMenu();
		Assert.Equal(3, Core.saveData.RaceSlots.Single(s => s.TransformName == "Championship1").CurentPlace);
		Assert.True(Core.saveData.GarageSlots.Single(s => s.TransformName == "Body1").isActive);
		Assert.Equal(1, Core.saveData.PlayerCar.CarIndex);
	}
}
