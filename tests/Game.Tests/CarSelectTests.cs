/*
 * Drives the car-select popup through the game test harness. Each test starts the game from its
 * data, opens the popup on the popup layer, advances the engine clock and clicks objects by path.
 * It then checks the grid's slot order, the labels, the profile and the window stacks.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CarSelectTests : GameTest
{
	static CarSelect_Popup OpenCarSelect()
	{
		StartGame();
		WindowManager.Instance.Open(FastWindowLayer.Popup, "CarSelect_Popup", null);
		Engine.Play(0.2f);
		return Top<CarSelect_Popup>(FastWindowLayer.Popup);
	}

	/// <summary>
	/// Only items on active objects are collected; each becomes its car id, or "locked" or "empty"
	/// when it has no car.
	/// </summary>
	static string[] Slots() => Find("Grid").GetComponentsInChildren<CarSelectItem>()
		.Select(i => i.itemData.carRecord?.carId ?? (i.itemData.isLocked ? "locked" : "empty")).ToArray();

	static string Label(string path) => Find(path).GetComponent<UILabel>().text;

	static void Reopen()
	{
		Top<CarSelect_Popup>(FastWindowLayer.Popup).CloseWindow();
		WindowManager.Instance.Open(FastWindowLayer.Popup, "CarSelect_Popup", null);
		Engine.Play(0.2f);
	}

	[Fact]
	public void ListsOwnedCarsThenEmptySlotsThenTheLockedSlotWithCounts()
	{
		OpenCarSelect();
		// The data gives four owned cars and five slots, so one empty slot and then the locked
		// slot follow the cars.
		Assert.Equal(new[] { "hatch_gti", "rally_evo", "muscle_gt", "coupe_rs", "empty", "locked" }, Slots());
		Assert.Equal("4/5", Label("LabelCarCount"));
		Assert.Equal("PI 610", Label("Item2/PILabel"));
		Assert.NotNull(Find("Item0/EquippedMarker"));
		Assert.Null(Find("GarageFullContainer"));

		// With the limit equal to the owned count there is no empty slot, and the garage-full
		// notice appears.
		OwnedCarsManager.Instance.MaxOwnedCars = 4;
		Reopen();
		Assert.Equal(new[] { "hatch_gti", "rally_evo", "muscle_gt", "coupe_rs", "locked" }, Slots());
		Assert.NotNull(Find("GarageFullContainer"));
	}

	[Fact]
	public void SortsKeepTheOpeningCarAndFavouritesFirstAndFlipOnASecondClick()
	{
		OpenCarSelect();
		Click("SortByPerformance");
		// The opening car stays first under the performance sort, and muscle_gt, shown above with
		// PI 610, moves after coupe_rs.
		Assert.Equal(new[] { "hatch_gti", "rally_evo", "coupe_rs", "muscle_gt", "empty", "locked" }, Slots());
		Assert.Equal(UISprite.Flip.Horizontally, Find("SortArrowPerformance").GetComponent<UISprite>().flip);

		Click("SortByManufacturer");
		// The performance arrow is no longer found once another sort is chosen.
		Assert.Null(Find("SortArrowPerformance"));
		Assert.Equal(new[] { "hatch_gti", "rally_evo", "coupe_rs", "muscle_gt", "empty", "locked" }, Slots());
		// A second click on the same sort reverses it and unflips its arrow.
		Click("SortByManufacturer");
		Assert.Equal(new[] { "hatch_gti", "rally_evo", "muscle_gt", "coupe_rs", "empty", "locked" }, Slots());
		Assert.Equal(UISprite.Flip.Nothing, Find("SortArrowManufacturer").GetComponent<UISprite>().flip);
	}

	[Fact]
	public void EqualPerformanceFallsBackToMakerThenCarId()
	{
		StartGame();
		OwnedCarsManager.Instance.OwnedCars.ForEach(c => c.pi = 500);
		Profile.Instance.FavouriteCars.Clear();
		CarDB.Cars.Single(c => c.hash == 104).logoSpritePath = "Maker_Bravado";
		WindowManager.Instance.Open(FastWindowLayer.Popup, "CarSelect_Popup", null);
		// No clock time is run, so the grid is already filled when Open returns.
		Assert.Equal(new[] { "hatch_gti", "rally_evo", "muscle_gt", "coupe_rs", "empty", "locked" }, Slots());
	}

	[Fact]
	public void ChoosingACarAppliesTheLastPickAfterADelayAndRespawnsIt()
	{
		OpenCarSelect();
		Click("Item2");
		Engine.Play(0.5f);
		Click("Item3");
		// The grid's position changes to -780 right after the fourth item is picked.
		Assert.Equal(-780f, Find("Grid").transform.localPosition.x);
		// Item2 is picked at 0 s and Item3 at 0.5 s. At 1.4 s nothing has been applied, and at 1.7
		// s only coupe_rs has, so the delay restarts with each pick and ends between 0.9 and 1.2 s
		// after the last one.
		Engine.Play(0.9f);
		Assert.Equal("hatch_gti", Profile.Instance.ActiveCarId);
		Engine.Play(0.3f);
		Assert.Equal("coupe_rs", Profile.Instance.ActiveCarId);
		Assert.NotNull(Find("PlayerCar/coupe_rs"));
		Assert.Null(Find("PlayerCar/hatch_gti"));
		Assert.False(BusyBlockerManager.Instance.IsBlocked(FastBlockerFlag.SpawnCar));
		Assert.Contains("ff7_ui_car_switch", Log.ToString());
	}

	[Fact]
	public void BackClearsNewCarsAndAppliesAPendingCarBeforeClosing()
	{
		var popup = OpenCarSelect();
		Click("Item2");
		// Clicking InputCatcher acts as back: the pending car is applied at once, but the popup
		// stays on its stack until 0.1 s has passed.
		Click("InputCatcher");
		Assert.Empty(Profile.Instance.NewCars);
		Assert.Equal("muscle_gt", Profile.Instance.ActiveCarId);
		Assert.Single(WindowManager.Instance.GetStack(FastWindowLayer.Popup));
		Engine.Play(0.1f);
		// This uses the engine's overloaded ==, so a destroyed popup counts as null.
		Assert.True(popup == null);
		Assert.NotNull(Find("PlayerCar/muscle_gt"));

		popup = OpenCarSelect();
		// With no pending car, back empties the popup stack without any clock time.
		Click("InputCatcher");
		Assert.Empty(WindowManager.Instance.GetStack(FastWindowLayer.Popup));
	}

	[Fact]
	public void FavouriteButtonTogglesTheFavouriteAndResorts()
	{
		OpenCarSelect();
		Click("Item3/FavouriteButton");
		Assert.True(Profile.Instance.IsFavouriteCar("coupe_rs"));
		// A favourite moves right after the opening car, so coupe_rs is now Item1, which the next
		// click relies on.
		Assert.Equal(new[] { "hatch_gti", "coupe_rs", "rally_evo", "muscle_gt", "empty", "locked" }, Slots());
		Assert.NotNull(Find("Item1/FavouriteMarker"));
		Click("Item1/FavouriteButton");
		Assert.False(Profile.Instance.IsFavouriteCar("coupe_rs"));
		Assert.Equal(new[] { "hatch_gti", "rally_evo", "muscle_gt", "coupe_rs", "empty", "locked" }, Slots());
	}

	[Fact]
	public void LockedSlotOpensTheSlotPurchaseAndRebuildsWhenItCloses()
	{
		OpenCarSelect();
		Click("Item5");
		var purchase = Top<Window>(FastWindowLayer.Popup);
		Assert.Equal("PurchaseCarSlot_Popup", purchase.windowInfo.name);
		OwnedCarsManager.Instance.MaxOwnedCars = 6;
		// Closing the purchase rebuilds the grid with the new limit of six, which leaves two empty
		// slots.
		purchase.CloseWindow();
		Assert.Equal(new[] { "hatch_gti", "rally_evo", "muscle_gt", "coupe_rs", "empty", "empty", "locked" }, Slots());
		Assert.Equal("4/6", Label("LabelCarCount"));
	}

	[Fact]
	public void EmptySlotAsksAndYesClosesEverythingForTheGacha()
	{
		OpenCarSelect();
		Click("Item4");
		Assert.Equal("Get a new car for this slot?", Label("Generic_Popup/Body"));
		// Button1, the popup's second button, leaves both stacks as they were.
		Click("Button1");
		Assert.Equal("CarSelect_Popup", Top<Window>(FastWindowLayer.Popup).windowInfo.name);
		Assert.Equal("MainMenu_Screen", Top<Window>(FastWindowLayer.Screen).windowInfo.name);

		Click("Item4");
		// Button0 closes every popup and leaves Gacha_Screen as the only screen.
		Click("Button0");
		Assert.Empty(WindowManager.Instance.GetStack(FastWindowLayer.Popup));
		Assert.Equal(new[] { "Gacha_Screen" }, WindowManager.Instance.GetStack(FastWindowLayer.Screen).Select(i => i.name));
	}
}
