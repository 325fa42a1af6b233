using UnityEngine;

/// <summary>
/// One slot of car select: an owned car (name, PI and its equipped, new and favourite marks), an
/// empty slot or the locked slot. A click on it calls onClickCallback; its favourite button calls
/// onFavouriteCallback.
/// </summary>
public class CarSelectItem : MonoBehaviour
{
	public class ItemData
	{
		public OwnedCarsManager.CarRecord carRecord;
		/// <summary>The car that was active when car select opened.</summary>
		public bool isEquipped;
		/// <summary>The slot still to be bought.</summary>
		public bool isLocked;

		public ItemData(OwnedCarsManager.CarRecord carRecord, bool isEquipped, bool isLocked = false)
		{
			this.carRecord = carRecord;
			this.isEquipped = isEquipped;
			this.isLocked = isLocked;
		}
	}

	public ItemData itemData;
	public EB.Action onClickCallback;
	public EB.Action onFavouriteCallback;

	void Awake()
	{
		UIEventListener.Get(EB.Util.GetObjectExactMatch(gameObject, "FavouriteButton")).onClick += go => onFavouriteCallback?.Invoke();
	}

	void OnClick()
	{
		onClickCallback?.Invoke();
	}

	public void SetData(ItemData data)
	{
		itemData = data;
		OwnedCarsManager.CarRecord car = data.carRecord;
		string name = car != null ? car.carId : EB.Localizer.GetString(data.isLocked ? "ID_UI_CAR_SLOT_LOCKED" : "ID_UI_CAR_SLOT_EMPTY");
		EB.UIUtils.SetLabelContents(gameObject, "NameLabel", name);
		EB.UIUtils.SetLabelContents(gameObject, "PILabel", car != null ? "PI " + car.pi : string.Empty);
		EB.Util.GetObjectExactMatch(gameObject, "EquippedMarker").SetActive(data.isEquipped);
		EB.Util.GetObjectExactMatch(gameObject, "NewMarker").SetActive(car != null && Profile.Instance.NewCars.Contains(car.carId));
		EB.Util.GetObjectExactMatch(gameObject, "FavouriteButton").SetActive(car != null);
		EB.Util.GetObjectExactMatch(gameObject, "FavouriteMarker").SetActive(car != null && Profile.Instance.IsFavouriteCar(car.carId));
	}
}
