using System.Collections.Generic;

/// <summary>One message of the day, from the data file.</summary>
public class MOTDData
{
	public string mTexturePath;
	public string mShortDescription;
	public string mTitle;
	public string mMessageText;
	public string mActionText;
	/// <summary>The address the call to action opens; none opens the store.</summary>
	public string mScreen;
}

/// <summary>The messages of the day, and the one the billboard shows now.</summary>
public class MOTDStateManager
{
	public static MOTDStateManager Instance = new MOTDStateManager();

	public List<MOTDData> MOTDs = new List<MOTDData>();
	public MOTDData BillboardMOTD;

	public List<MOTDData> GetMOTDs() => MOTDs;
}
