// Stand-in for the maker's build information (EB.Version): the version of the game's assembly.
namespace EB
{
	public static class Version
	{
		public static string GetVersion() => typeof(Version).Assembly.GetName().Version.ToString();
	}
}
