// Stand-in for the NGUI widget kit: widgets keep their size, colour, text and flip; nothing is
// drawn. UIEventListener is fed by the OnClick/OnDrag/OnDragEnd messages that the host sends in
// place of NGUI's touch input; UISlider sends the message named by its functionName field upwards
// when its value changes, in place of NGUI's event delegates.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int width = 100;
	public int height = 100;
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISprite : UIWidget
{
	public enum Flip
	{
		Nothing,
		Horizontally,
	}

	public Flip flip;
}

public class UIPanel : MonoBehaviour
{
	public Vector4 baseClipRegion;
	public bool singleFrameUpdate;
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

public class TweenPosition : MonoBehaviour
{
}

public class UIEventListener : MonoBehaviour
{
	public EB.Action<GameObject> onClick;
	public EB.Action<GameObject, Vector2> onDrag;
	public EB.Action<GameObject> onDragEnd;

	public static UIEventListener Get(GameObject go) => go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();

	void OnClick() => onClick?.Invoke(gameObject);
	void OnDrag(Vector2 delta) => onDrag?.Invoke(gameObject, delta);
	void OnDragEnd() => onDragEnd?.Invoke(gameObject);
}

public class UISlider : MonoBehaviour
{
	public string functionName;
	float sliderValue = 1f;

	public float value
	{
		get => sliderValue;
		set
		{
			if (sliderValue != value)
			{
				sliderValue = value;
				if (!string.IsNullOrEmpty(functionName))
				{
					gameObject.SendMessageUpwards(functionName);
				}
			}
		}
	}
}

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = Object.Instantiate(prefab);
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}

	public static void SetActive(GameObject go, bool state) => go.SetActive(state);
}
