using System.Collections.Generic;
using System.Linq;

/// <summary>The cars in the player's garage and its number of slots, from the data file.</summary>
public class OwnedCarsManager
{
	public class CarRecipe
	{
		public int hash;
	}

	public class CarRecord
	{
		public string carId;
		public int pi;
		public CarRecipe recipe;
	}

	public static OwnedCarsManager Instance;

	public List<CarRecord> OwnedCars = new List<CarRecord>();
	public int MaxOwnedCars;

	public CarRecord GetCar(string carId) => OwnedCars.FirstOrDefault(c => c.carId == carId);

	public bool IsFull() => OwnedCars.Count >= MaxOwnedCars;
}
