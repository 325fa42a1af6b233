/*
 * Opens a popup on the popup layer with its title, body, close-button flag, button labels and
 * callback packed into InitInfo, then builds it when the window is set up. Texts pass through the
 * localizer, one button is cloned from the Button template for each label, and every click, the
 * close button's included, closes the window before the callback gets the index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A popup with a title, a body and one button per label. A click closes it and hands the button's
/// index to the callback; the close button hands -1.
/// </summary>
public class Generic_Popup : Window
{
	public class InitInfo
	{
		public class ButtonData
		{
			public string buttonLabel;
		}

		public string title;
		public string body;
		public bool closeButton;
		public List<ButtonData> buttonData;
		public EB.Action<int> callback;
	}

	public static void Open(string title, string body, bool closeButton, string[] buttons, EB.Action<int> callback)
	{
		var initInfo = new InitInfo
		{
			title = title,
			body = body,
			closeButton = closeButton,
			buttonData = buttons.Select(b => new InitInfo.ButtonData { buttonLabel = b }).ToList(),
			callback = callback,
		};
		WindowManager.Instance.Open(FastWindowLayer.Popup, "Generic_Popup", new WindowManager.WindowInitInfo { data = initInfo });
	}

	protected override void SetupWindow()
	{
		base.SetupWindow();
		// The data must be an InitInfo, as Open puts there; a window opened with other data fails
		// this cast.
		var initInfo = (InitInfo)windowInfo.initData.data;
		EB.UIUtils.SetLabelContents(gameObject, "Title", EB.Localizer.GetString(initInfo.title));
		EB.UIUtils.SetLabelContents(gameObject, "Body", EB.Localizer.GetString(initInfo.body));

		GameObject closeButton = EB.Util.GetObjectExactMatch(gameObject, "CloseButton");
		closeButton.SetActive(initInfo.closeButton);
		UIEventListener.Get(closeButton).onClick += go => Choose(-1);

		GameObject buttons = EB.Util.GetObjectExactMatch(gameObject, "Buttons");
		GameObject template = EB.Util.GetObjectExactMatch(buttons, "Button");
		for (int i = 0; i < initInfo.buttonData.Count; i++)
		{
			// A copy per pass is needed because the lambda would otherwise capture the single loop
			// variable, and every button would report the label count.
			int index = i;
			GameObject button = NGUITools.AddChild(buttons, template);
			button.name = "Button" + i;
			button.SetActive(true);
			EB.UIUtils.SetLabelContents(button, "Label", EB.Localizer.GetString(initInfo.buttonData[i].buttonLabel));
			UIEventListener.Get(button).onClick += go => Choose(index);
		}
		// Repositioning runs after all clones exist, so the layout includes them.
		buttons.GetComponent<AlignUIElements>().Reposition();
	}

	void Choose(int index)
	{
		CloseWindow();
		((InitInfo)windowInfo.initData.data).callback?.Invoke(index);
	}
}
