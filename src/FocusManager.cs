namespace CYRIRIO.Scripts.Flow
{
	/// <summary>Where focus goes when the game is played with a controller; touch is the default.</summary>
	public class FocusManager
	{
		public static FocusManager Instance = new FocusManager();

		public bool ControllerEnabled;
	}
}
