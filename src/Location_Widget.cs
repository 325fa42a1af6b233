using UnityEngine;

namespace UI
{
	/// <summary>
	/// A place on a loading screen: a background image of the place with a description. It is
	/// ready to show once the image has loaded; Show and Hide switch its visible part.
	/// </summary>
	public class Location_Widget : MonoBehaviour
	{
		public enum Location
		{
			Downtown,
			Harbour,
			Airfield,
		}

		UITextureRef _background;

		public bool ReadyToShow => _background.mainTexture != null;

		public void Init(float width, float height, int index, bool first, string description)
		{
			Init(default(Location), width, height, index, first, description);
		}

		/// <summary>Sizes the widget, places it at its index down the screen and sets its text.</summary>
		public void Init(Location location, float width, float height, int index, bool first, string description)
		{
			_background = EB.Util.FindComponent<UITextureRef>(gameObject, "Background");
			_background.width = (int)width;
			_background.height = (int)height;
			transform.localPosition = new Vector3(0f, -index * height, 0f);
			EB.UIUtils.SetLabelContents(gameObject, "Description", description);
			_background.baseTexturePath = "UI/Textures/Locations/" + location;
		}

		public void Show()
		{
			EB.Util.GetObjectExactMatch(gameObject, "Visible").SetActive(true);
		}

		public void Hide()
		{
			EB.Util.GetObjectExactMatch(gameObject, "Visible").SetActive(false);
		}
	}
}
