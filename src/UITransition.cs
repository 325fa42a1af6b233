namespace UI
{
	public class UITransition
	{
		/// <summary>A UI animation; none is animated here, so it completes as soon as it plays.</summary>
		public class Transition
		{
			public void Play(EB.Action onComplete)
			{
				onComplete?.Invoke();
			}
		}
	}
}
