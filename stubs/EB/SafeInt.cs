// Stand-in for the maker's tamper-resistant integer (EB.SafeInt): here it just holds the value.
namespace EB
{
	public struct SafeInt
	{
		public int Value;

		public static explicit operator int(SafeInt value) => value.Value;
	}
}
