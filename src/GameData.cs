/*
 * Reads the JSON data file into one GameData, whose public fields match the file's top-level keys,
 * and hands each part to the static slot that a manager or table reads, replacing whatever it
 * held. Most parts are assigned as they are, while the message-of-the-day list, the upgrade list
 * and the account are wrapped in newly built objects.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// What the game's server and data tables would send, read from the JSON data file and handed to
/// the managers.
/// </summary>
public class GameData
{
	public List<string> tips = new List<string>();
	public List<RaceDB.RaceData> races = new List<RaceDB.RaceData>();
	public Profile profile = new Profile();
	public OwnedCarsManager garage = new OwnedCarsManager();
	public List<CarDB.CarMetaData> cars = new List<CarDB.CarMetaData>();
	public List<MOTDData> motds = new List<MOTDData>();
	public Tuning tuning = new Tuning();
	public List<PerformanceUpgrades.CarUpgradeState> upgrades = new List<PerformanceUpgrades.CarUpgradeState>();
	public EB.Sparx.Account account = new EB.Sparx.Account();

	public static void Load(string path)
	{
		// Fields are read only with IncludeFields, and the converter lets enum values be written
		// as names; a key missing from the file leaves that field's initial value, such as an
		// empty list.
		var options = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
		GameData data = JsonSerializer.Deserialize<GameData>(File.ReadAllText(path), options);
		LoadingTipDB.TipIds = data.tips;
		RaceDB.Races = data.races;
		Profile.Instance = data.profile;
		OwnedCarsManager.Instance = data.garage;
		CarDB.Cars = data.cars;
		MOTDStateManager.Instance = new MOTDStateManager { MOTDs = data.motds };
		Tuning.Instance = data.tuning;
		PerformanceUpgrades.PerformanceUpgradeManager.Instance = new PerformanceUpgrades.PerformanceUpgradeManager { Cars = data.upgrades };
		EB.Sparx.Hub.Instance = new EB.Sparx.Hub(data.account);
	}
}
