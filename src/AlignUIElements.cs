using UnityEngine;

/// <summary>
/// Lays out its active child widgets in a row, left to right, on Start and on Reposition; it is
/// ready once it has laid out.
/// </summary>
public class AlignUIElements : MonoBehaviour, UIDependency
{
	public float spacing;

	public bool IsReady { get; private set; }

	void Start()
	{
		Reposition();
	}

	public void Reposition()
	{
		float x = 0f;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			UIWidget widget = child.GetComponent<UIWidget>();
			if (widget != null && child.gameObject.activeSelf)
			{
				child.localPosition = new Vector3(x, child.localPosition.y, child.localPosition.z);
				x += widget.width + spacing;
			}
		}
		IsReady = true;
	}
}
