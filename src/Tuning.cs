/// <summary>Tuning values from the data file; the defaults stand until it has loaded.</summary>
public class Tuning
{
	public static Tuning Instance = new Tuning();

	public int BillboardMOTDUpdateFrequencyInSeconds = 10;
	public float MOTDScreenUpdateFrequencyInSeconds = 8f;
	public bool DisplayClientVersionLabel;
}
