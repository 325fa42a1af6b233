using UnityEngine;

/// <summary>A touch target whose clicks and drags reach the listeners of its EventListener.</summary>
public class BasicInputHandler : MonoBehaviour
{
	public UIEventListener EventListener => UIEventListener.Get(gameObject);
}

/// <summary>A button with a label: a click calls onClick.</summary>
public class SharedComponentButtonInputHandler : MonoBehaviour
{
	public EB.Action<GameObject> onClick;

	public void SetLabelContents(string id)
	{
		EB.Util.FindComponent<UILabel>(gameObject).text = EB.Localizer.GetString(id);
	}

	void OnClick()
	{
		onClick?.Invoke(gameObject);
	}
}
