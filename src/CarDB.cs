using System.Collections.Generic;
using System.Linq;

/// <summary>The cars' metadata by recipe hash, from the data file.</summary>
public static class CarDB
{
	public class CarMetaData
	{
		public int hash;
		/// <summary>The maker's logo; car select sorts makers by it.</summary>
		public string logoSpritePath;
	}

	public static List<CarMetaData> Cars = new List<CarMetaData>();

	public static CarMetaData GetCarMetaData(int hash) => Cars.FirstOrDefault(c => c.hash == hash);
}
