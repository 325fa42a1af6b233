/// <summary>A part of the UI that others wait for until it is ready, such as a layout.</summary>
public interface UIDependency
{
	bool IsReady { get; }
}
