using System.Collections.Generic;

/// <summary>The player's profile from the data file: the active car, favourites, new cars and
/// currencies.</summary>
public class Profile
{
	public static Profile Instance;

	public string ActiveCarId;
	public int SoftCurrency;
	public int HardCurrency;
	public int UpgradePoints;
	public List<string> FavouriteCars = new List<string>();
	public List<string> NewCars = new List<string>();

	/// <summary>A change of car makes the garage show the new one.</summary>
	public void SetActiveCarId(string carId)
	{
		if (carId != ActiveCarId)
		{
			ActiveCarId = carId;
			Garage.Instance.SpawnCar(carId);
		}
	}

	public void ClearNewCars() => NewCars.Clear();

	public bool IsFavouriteCar(string carId) => FavouriteCars.Contains(carId);

	public void AddFavouriteCar(string carId)
	{
		if (!IsFavouriteCar(carId))
		{
			FavouriteCars.Add(carId);
		}
	}

	public void RemoveFavouriteCar(string carId) => FavouriteCars.Remove(carId);
}
