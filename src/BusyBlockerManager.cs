using System.Collections.Generic;

public enum FastBlockerFlag
{
	SpawnCar,
	UiAnimation,
	ServerTransaction,
}

/// <summary>Keeps the reasons the UI is busy, one entry a reason added.</summary>
public class BusyBlockerManager
{
	public static BusyBlockerManager Instance = new BusyBlockerManager();

	readonly List<FastBlockerFlag> _blockers = new List<FastBlockerFlag>();

	public bool IsBlocked(FastBlockerFlag flag) => _blockers.Contains(flag);

	public void AddBlocker(FastBlockerFlag flag) => _blockers.Add(flag);

	public void RemoveBlocker(FastBlockerFlag flag) => _blockers.Remove(flag);
}
