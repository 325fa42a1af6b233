using System;
using System.Collections.Generic;
using System.Linq;

namespace PerformanceUpgrades
{
	/// <summary>One upgradeable part of a car: its progress within the stage, and its stage.</summary>
	public class UpgradePartData
	{
		public string CarId;
		public PerformanceUpgradeManager.UPGRADE_CATEGORY Category;
		public int CurrentProgress;
		public int MaxProgress;
		public int CurrentStage;
		public int MaxStage;
		public int SoftCurrencyCost;
		public int UpgradePointCost;
	}

	public class CarUpgradeState
	{
		public string CarId;
		public List<UpgradePartData> Parts = new List<UpgradePartData>();

		public UpgradePartData GetUpgradeData(PerformanceUpgradeManager.UPGRADE_CATEGORY category) => Parts.FirstOrDefault(p => p.Category == category);
	}

	public class CarUpgradeTransaction
	{
		public enum TransactionFailureReason
		{
			INSUFFICIENT_UPGRADE_POINTS,
			INSUFFICIENT_HARD_CURRENCY,
			UPGRADE_NOT_FOUND,
			UNKNOWN,
		}

		public bool TransactionComplete;
		public CarUpgradeState ResultingCarUpgradeState;
		public TransactionFailureReason FailReason;
		/// <summary>The hard currency that replaces what is missing, or the whole price when bought outright.</summary>
		public int HCReplacement;
	}

	/// <summary>
	/// The cars' upgrade states, from the data file, and their purchases. A purchase pays in soft
	/// currency and upgrade points from the profile; with the hard top-up what is missing is paid in
	/// hard currency, and a hard purchase pays the whole price in it. Upgrades finish at once.
	/// </summary>
	public class PerformanceUpgradeManager
	{
		public enum UPGRADE_CATEGORY
		{
			ENGINE,
			TRANSMISSION,
			TIRES,
			NITRO,
		}

		public enum PURCHASE_TYPE
		{
			SOFT,
			SOFT_WITH_HARD_TOP_UP,
			HARD,
		}

		public static PerformanceUpgradeManager Instance = new PerformanceUpgradeManager();

		public List<CarUpgradeState> Cars = new List<CarUpgradeState>();

		/// <summary>Raised for every transaction, whoever asked for it.</summary>
		public event EB.Action<CarUpgradeTransaction> OnUpgradeTransactionComplete;

		public CarUpgradeState GetCarUpgradeState(string carId) => Cars.FirstOrDefault(c => c.CarId == carId);

		/// <summary>One step of progress. Both flags concern completing an upgrade in progress; as
		/// upgrades finish at once none ever is, so they change nothing.</summary>
		public void PurchasePartUpgrade(string carId, UPGRADE_CATEGORY category, PURCHASE_TYPE purchaseType, bool completeInProgress, bool quoteOnly, EB.Action<string, CarUpgradeTransaction> callback)
		{
			Purchase(carId, category, purchaseType, false, callback);
		}

		/// <summary>The next stage, for a part at full progress; the flags as for a part purchase.</summary>
		public void PurchaseStageUpgrade(string carId, UPGRADE_CATEGORY category, PURCHASE_TYPE purchaseType, bool completeInProgress, bool quoteOnly, EB.Action<string, CarUpgradeTransaction> callback)
		{
			Purchase(carId, category, purchaseType, true, callback);
		}

		/// <summary>An unknown part is not found; a step or stage the part cannot take is refused as
		/// unknown, as the server would refuse it.</summary>
		void Purchase(string carId, UPGRADE_CATEGORY category, PURCHASE_TYPE purchaseType, bool stage, EB.Action<string, CarUpgradeTransaction> callback)
		{
			var transaction = new CarUpgradeTransaction { ResultingCarUpgradeState = GetCarUpgradeState(carId) };
			UpgradePartData part = transaction.ResultingCarUpgradeState?.GetUpgradeData(category);
			Profile profile = Profile.Instance;
			if (part == null)
			{
				transaction.FailReason = CarUpgradeTransaction.TransactionFailureReason.UPGRADE_NOT_FOUND;
			}
			else if (stage ? part.CurrentProgress < part.MaxProgress || part.CurrentStage >= part.MaxStage : part.CurrentProgress >= part.MaxProgress)
			{
				transaction.FailReason = CarUpgradeTransaction.TransactionFailureReason.UNKNOWN;
			}
			else
			{
				int softPaid = purchaseType == PURCHASE_TYPE.HARD ? 0 : Math.Min(part.SoftCurrencyCost, profile.SoftCurrency);
				int pointsPaid = purchaseType == PURCHASE_TYPE.HARD ? 0 : Math.Min(part.UpgradePointCost, profile.UpgradePoints);
				transaction.HCReplacement = HardCurrencyFor(part.SoftCurrencyCost - softPaid, part.UpgradePointCost - pointsPaid);
				if (purchaseType == PURCHASE_TYPE.SOFT && transaction.HCReplacement > 0)
				{
					transaction.FailReason = CarUpgradeTransaction.TransactionFailureReason.INSUFFICIENT_UPGRADE_POINTS;
				}
				else if (transaction.HCReplacement > profile.HardCurrency)
				{
					transaction.FailReason = CarUpgradeTransaction.TransactionFailureReason.INSUFFICIENT_HARD_CURRENCY;
				}
				else
				{
					profile.SoftCurrency -= softPaid;
					profile.UpgradePoints -= pointsPaid;
					profile.HardCurrency -= transaction.HCReplacement;
					part.CurrentProgress = stage ? 0 : part.CurrentProgress + 1;
					part.CurrentStage += stage ? 1 : 0;
					transaction.TransactionComplete = true;
				}
			}
			OnUpgradeTransactionComplete?.Invoke(transaction);
			callback?.Invoke(null, transaction);
		}

		/// <summary>Hard currency for the soft currency and upgrade points, at the tuned rates, rounded up.</summary>
		static int HardCurrencyFor(int softCurrency, int upgradePoints)
		{
			Tuning tuning = Tuning.Instance;
			return (softCurrency + tuning.SoftCurrencyPerHardCurrency - 1) / tuning.SoftCurrencyPerHardCurrency
				+ (upgradePoints + tuning.UpgradePointsPerHardCurrency - 1) / tuning.UpgradePointsPerHardCurrency;
		}
	}
}
