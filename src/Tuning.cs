/// <summary>Tuning values from the data file; the defaults stand until it has loaded.</summary>
public class Tuning
{
	public static Tuning Instance = new Tuning();

	public int BillboardMOTDUpdateFrequencyInSeconds = 10;
	public float MOTDScreenUpdateFrequencyInSeconds = 8f;
	public bool DisplayClientVersionLabel;
	/// <summary>The rates at which hard currency replaces soft currency and upgrade points.</summary>
	public int SoftCurrencyPerHardCurrency = 100;
	public int UpgradePointsPerHardCurrency = 2;
}
