using UnityEngine;

/// <summary>Keeps the UI busy from now until the wrapped callback is called.</summary>
public static class BlockingUiAction
{
	/// <summary>Adds the busy blocker; the wrapped callback removes it, then calls on while the owner lives.</summary>
	public static EB.Action<T1, T2> Wrap<T1, T2>(Object owner, FastBlockerFlag flag, EB.Action<T1, T2> callback)
	{
		BusyBlockerManager.Instance.AddBlocker(flag);
		return (a, b) =>
		{
			BusyBlockerManager.Instance.RemoveBlocker(flag);
			if (owner)
			{
				callback(a, b);
			}
		};
	}
}
