using System;
using System.Collections.Generic;

/// <summary>The string ids of the loading tips, from the data file.</summary>
public static class LoadingTipDB
{
	public static List<string> TipIds = new List<string>();

	static readonly Random _random = new Random();

	/// <summary>A random tip, localized; empty when there are none.</summary>
	public static string GetRandomLocalizedTip()
	{
		return TipIds.Count == 0 ? string.Empty : EB.Localizer.GetString(TipIds[_random.Next(TipIds.Count)]);
	}
}
