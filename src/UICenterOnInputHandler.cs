using UnityEngine;

/// <summary>
/// Centres a scroll view's row on an item by moving the item's parent. The spring is not animated
/// here, so centring finishes at once and onFinished is called.
/// </summary>
public class UICenterOnInputHandler : MonoBehaviour
{
	public float springStrength = 8f;
	public EB.Action onFinished;

	Transform _target;

	public void CenterOn(Transform target)
	{
		_target = target;
		target.parent.localPosition = new Vector3(-target.localPosition.x, 0f, 0f);
		onFinished?.Invoke();
	}

	public void Recenter()
	{
		if (_target != null)
		{
			CenterOn(_target);
		}
	}
}
