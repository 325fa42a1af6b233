/*
 * Checks PerformanceUpgradeManager purchases and the purchase overlay in front of them. Part reads
 * the live stage and progress for one car and category. The overlay opens with that part data and
 * an x position, and Showing reports its active state and substate as STATE/SUBSTATE. Buy calls
 * the manager directly with a purchase type and captures the returned transaction. Tests then
 * check TransactionComplete, FailReason and HCReplacement against the profile's soft currency,
 * upgrade points and hard currency.
 */
using PerformanceUpgrades;
using UnityEngine;
using Xunit;
using Category = PerformanceUpgrades.PerformanceUpgradeManager.UPGRADE_CATEGORY;
using Reason = PerformanceUpgrades.CarUpgradeTransaction.TransactionFailureReason;

public class UpgradeTests : GameTest
{
	static PerformanceUpgradeManager Manager => PerformanceUpgradeManager.Instance;

	static UpgradePartData Part(string carId, Category category) => Manager.GetCarUpgradeState(carId).GetUpgradeData(category);

	static PerformanceUpgradePurchase_Overlay OpenOverlay(string carId, Category category, float x = 0f)
	{
		var initInfo = new PerformanceUpgradePurchase_Overlay.InitInfoData { windowXPosition = x, upgradePartData = Part(carId, category) };
		WindowManager.Instance.Open(FastWindowLayer.Popup, "PerformanceUpgradePurchase_Overlay", new WindowManager.WindowInitInfo { data = initInfo });
		return Top<PerformanceUpgradePurchase_Overlay>(FastWindowLayer.Popup);
	}

	/// <summary>
	/// Joins the name of the state holding the active button handler with the first child under
	/// Substates; index 0 of GetComponentsInChildren is the Substates transform itself.
	/// </summary>
	static string Showing() => Find("States").GetComponentInChildren<SharedComponentButtonInputHandler>().transform.parent.name + "/"
		+ Find("Substates").GetComponentsInChildren<Transform>()[1].name;

	/// <summary>
	/// The transaction is returned only if the callback ran before the purchase call returned;
	/// otherwise result stays null.
	/// </summary>
	static CarUpgradeTransaction Buy(string carId, Category category, PerformanceUpgradeManager.PURCHASE_TYPE type, bool stage = false)
	{
		CarUpgradeTransaction result = null;
		EB.Action<string, CarUpgradeTransaction> callback = (error, transaction) => result = transaction;
		if (stage)
		{
			Manager.PurchaseStageUpgrade(carId, category, type, false, false, callback);
		}
		else
		{
			Manager.PurchasePartUpgrade(carId, category, type, false, false, callback);
		}
		return result;
	}

	[Fact]
	public void OverlayShowsThePartsStateTogglesInfoStaysOnScreenAndCloses()
	{
		StartGame();
		// An x of 900 is held to 440, and -900 to -440, keeping the container on screen.
		OpenOverlay("hatch_gti", Category.ENGINE, 900f);
		Assert.Equal("PART_UPGRADE/NOT_STARTED", Showing());
		Assert.Equal(440f, Find("Container").transform.position.x);
		Click("InfoButtonInstance");
		Assert.Equal("PART_UPGRADE/INFO", Showing());
		Click("InfoButtonInstance");
		Assert.Equal("PART_UPGRADE/NOT_STARTED", Showing());
		Click("OverlayCloseButton");
		Assert.Empty(WindowManager.Instance.GetStack(FastWindowLayer.Popup));

		// The state shown depends on the part: tires offer a stage upgrade, and transmission is
		// complete.
		OpenOverlay("hatch_gti", Category.TIRES);
		Assert.Equal("STAGE_UPGRADE/NOT_STARTED", Showing());
		OpenOverlay("hatch_gti", Category.TRANSMISSION, -900f);
		Assert.Equal("COMPLETE/NOT_STARTED", Showing());
		Assert.Equal(-440f, Find("Container").transform.position.x);
	}

	[Fact]
	public void OverlayBuysAStepOffersTheTopUpOrTheStoreAndBuysOutright()
	{
		StartGame();
		OpenOverlay("hatch_gti", Category.ENGINE);
		// One soft purchase leaves engine progress at 5, with 3400 soft and 20 points, and the
		// overlay switches to the stage upgrade. A hard purchase then moves to stage 2 with
		// progress reset.
		Click("ButtonInstance");
		Click("ButtonSoftPurchase");
		Assert.Equal((5, 3400, 20), (Part("hatch_gti", Category.ENGINE).CurrentProgress, Profile.Instance.SoftCurrency, Profile.Instance.UpgradePoints));
		Assert.Equal("STAGE_UPGRADE/NOT_STARTED", Showing());
		Click("ButtonHardPurchase");
		Assert.Equal((2, 0, 29), (Part("hatch_gti", Category.ENGINE).CurrentStage, Part("hatch_gti", Category.ENGINE).CurrentProgress, Profile.Instance.HardCurrency));
		Assert.Equal("PART_UPGRADE/NOT_STARTED", Showing());
		// The server-transaction blocker must be released once the purchases finish.
		Assert.False(BusyBlockerManager.Instance.IsBlocked(FastBlockerFlag.ServerTransaction));

		OpenOverlay("rally_evo", Category.ENGINE);
		Click("ButtonInstance");
		// With too little soft currency the overlay offers a gold top-up; accepting spends all
		// soft currency plus the shortfall in gold.
		Assert.Equal("You are short of cash. Make up the difference for 26 gold?", Find("Generic_Popup/Body").GetComponent<UILabel>().text);
		Click("Button0");
		Assert.Equal((3, 0, 3), (Part("rally_evo", Category.ENGINE).CurrentProgress, Profile.Instance.SoftCurrency, Profile.Instance.HardCurrency));

		OpenOverlay("muscle_gt", Category.NITRO);
		Click("ButtonInstance");
		Click("Button0");
		// When gold is short as well, the top-up gives way to a store prompt and progress stays at
		// 1; accepting opens the store.
		Assert.Equal("You need more gold. Visit the store?", Find("Generic_Popup/Body").GetComponent<UILabel>().text);
		Assert.Equal(1, Part("muscle_gt", Category.NITRO).CurrentProgress);
		Click("Button0");
		Assert.Contains("URLManager: opening /gacha/store", Log.ToString());
	}

	[Fact]
	public void OverlayClosesOnAMissingUpgradeOrAnUnknownFailure()
	{
		StartGame();
		OpenOverlay("hatch_gti", Category.ENGINE);
		// A failed purchase for an unknown car closes the open overlay, leaving the error popup as
		// the only popup.
		Buy("no_such_car", Category.ENGINE, PerformanceUpgradeManager.PURCHASE_TYPE.SOFT);
		Assert.Equal("This upgrade is not available.", Find("Generic_Popup/Body").GetComponent<UILabel>().text);
		Assert.Equal("Generic_Popup", Top<Window>(FastWindowLayer.Popup).windowInfo.name);
		Assert.Single(WindowManager.Instance.GetStack(FastWindowLayer.Popup));
		Click("Button0");

		OpenOverlay("coupe_rs", Category.TIRES);
		Click("ButtonInstance");
		// This purchase fails with an unrecognised reason, which also closes the overlay behind
		// the error popup.
		Assert.Equal("[Unknown server error]", Find("Generic_Popup/Body").GetComponent<UILabel>().text);
		Assert.Single(WindowManager.Instance.GetStack(FastWindowLayer.Popup));
	}

	[Fact]
	public void ManagerPaysInSoftCurrencyTopsUpOrBuysOutrightAndRefusesWhatItCannot()
	{
		StartGame();
		Profile profile = Profile.Instance;
		// A successful soft purchase spends soft currency and upgrade points; the refusals that
		// follow must leave all three balances as they were.
		Assert.True(Buy("hatch_gti", Category.ENGINE, PerformanceUpgradeManager.PURCHASE_TYPE.SOFT).TransactionComplete);
		Assert.Equal((4200, 25, 40), (profile.SoftCurrency, profile.UpgradePoints, profile.HardCurrency));

		CarUpgradeTransaction refused = Buy("muscle_gt", Category.NITRO, PerformanceUpgradeManager.PURCHASE_TYPE.SOFT);
		// A transaction refused for points still quotes HCReplacement, the gold a top-up would
		// cost. The top-up then fails because 66 exceeds the 40 gold held.
		Assert.Equal((false, Reason.INSUFFICIENT_UPGRADE_POINTS, 66), (refused.TransactionComplete, refused.FailReason, refused.HCReplacement));
		Assert.Equal(Reason.INSUFFICIENT_HARD_CURRENCY, Buy("muscle_gt", Category.NITRO, PerformanceUpgradeManager.PURCHASE_TYPE.SOFT_WITH_HARD_TOP_UP).FailReason);
		Assert.Equal(Reason.UPGRADE_NOT_FOUND, Buy("rally_evo", Category.NITRO, PerformanceUpgradeManager.PURCHASE_TYPE.SOFT).FailReason);
		// Buying the hatch_gti engine stage at this point fails with reason UNKNOWN.
		Assert.Equal(Reason.UNKNOWN, Buy("hatch_gti", Category.ENGINE, PerformanceUpgradeManager.PURCHASE_TYPE.SOFT, true).FailReason);
		Assert.Equal((4200, 25, 40), (profile.SoftCurrency, profile.UpgradePoints, profile.HardCurrency));

		// The top-up costs 18 gold, so 40 becomes 22. It also spends all soft currency and 10
		// points, so 25 becomes 15.
		Assert.Equal(18, Buy("rally_evo", Category.ENGINE, PerformanceUpgradeManager.PURCHASE_TYPE.SOFT_WITH_HARD_TOP_UP).HCReplacement);
		Assert.Equal((0, 15, 22), (profile.SoftCurrency, profile.UpgradePoints, profile.HardCurrency));
		// A hard stage purchase charges 20 gold, so 22 becomes 2. It moves tires to stage 2 with
		// progress reset and leaves upgrade points at 15.
		Assert.Equal(20, Buy("hatch_gti", Category.TIRES, PerformanceUpgradeManager.PURCHASE_TYPE.HARD, true).HCReplacement);
		Assert.Equal((2, 0, 15, 2), (Part("hatch_gti", Category.TIRES).CurrentStage, Part("hatch_gti", Category.TIRES).CurrentProgress, profile.UpgradePoints, profile.HardCurrency));
	}
}
