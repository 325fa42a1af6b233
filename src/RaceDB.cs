using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

/// <summary>The races, from the data file, in the order they are played.</summary>
public static class RaceDB
{
	public enum RACE_CATEGORY
	{
		STORY,
		EVENT,
	}

	public class RaceParameters : Dictionary<string, JsonElement>
	{
		public bool HasRaceParam(string name) => ContainsKey(name);

		public T GetRaceParam<T>(string name) => this[name].Deserialize<T>();
	}

	public class RaceData
	{
		public string id;
		public RACE_CATEGORY category;
		public bool completed;
		public RaceParameters RaceParameters = new RaceParameters();
	}

	public static List<RaceData> Races = new List<RaceData>();

	/// <summary>The ids of the category's races not yet completed.</summary>
	public static List<string> GetNextAvailableRaceIDList(RACE_CATEGORY category)
	{
		return Races.Where(r => r.category == category && !r.completed).Select(r => r.id).ToList();
	}

	public static RaceData GetRaceData(string raceId) => Races.FirstOrDefault(r => r.id == raceId);
}
