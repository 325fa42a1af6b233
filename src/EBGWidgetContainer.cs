using UnityEngine;

/// <summary>A group of widgets whose world bounds ForceFullUpdate measures.</summary>
public class EBGWidgetContainer : MonoBehaviour
{
	/// <summary>The world bounds of the active widgets below, as of the last ForceFullUpdate.</summary>
	public Bounds bounds { get; private set; }

	public void ForceFullUpdate()
	{
		UIWidget[] widgets = gameObject.GetComponentsInChildren<UIWidget>();
		Bounds measured = widgets.Length == 0 ? new Bounds(transform.position, Vector3.zero) : Measure(widgets[0]);
		foreach (UIWidget widget in widgets)
		{
			measured.Encapsulate(Measure(widget));
		}
		bounds = measured;
	}

	static Bounds Measure(UIWidget widget)
	{
		Vector3 scale = widget.transform.lossyScale;
		return new Bounds(widget.transform.position, new Vector3(widget.width * scale.x, widget.height * scale.y, 0f));
	}
}
