/// <summary>The yes/no popups for a purchase short of currency; yes calls back true.</summary>
public static class CurrencyUIUtils
{
	/// <summary>Offers to replace the missing soft currency or upgrade points for hard currency.</summary>
	public static void ShowInsufficientNonHardCurrencyPopup(int hcReplacement, bool isMissingSC, bool isMissingUP, EB.Action<bool> callback)
	{
		string missing = isMissingSC && isMissingUP ? "ID_UI_MISSING_SC_AND_UP" : isMissingSC ? "ID_UI_MISSING_SC" : "ID_UI_MISSING_UP";
		Generic_Popup.Open("ID_UI_INSUFFICIENT_CURRENCY_TITLE",
			EB.Localizer.Format("ID_UI_INSUFFICIENT_CURRENCY_BODY", EB.Localizer.GetString(missing), hcReplacement),
			false, new[] { "ID_UI_YES", "ID_UI_NO" }, index => callback(index == 0));
	}

	/// <summary>Offers the store for hard currency.</summary>
	public static void ShowInsufficientHardCurrencyPopup(EB.Action<bool> callback)
	{
		Generic_Popup.Open("ID_UI_INSUFFICIENT_HC_TITLE", "ID_UI_INSUFFICIENT_HC_BODY", false, new[] { "ID_UI_YES", "ID_UI_NO" }, index => callback(index == 0));
	}
}
