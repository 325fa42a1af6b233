using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scrolling row of pooled items under its Grid child, one per entry of itemData, each handed to
/// assignItemData in list order.
/// </summary>
public class DynamicScrollView : MonoBehaviour
{
	public GameObject itemPrefab;
	public float itemSpacing = 260f;

	public IList itemData;
	public EB.Action<GameObjectItemPool.Item> assignItemData;

	GameObjectItemPool _pool;

	public bool isInitialized => _pool != null;

	public void Initialize()
	{
		_pool = _pool ?? new GameObjectItemPool(itemPrefab, EB.Util.GetObjectExactMatch(gameObject, "Grid"));
		RecreateScrollView(true);
	}

	/// <summary>Hands the items the data again in list order.</summary>
	public void RecreateScrollView(bool resetPosition)
	{
		List<GameObjectItemPool.Item> items = _pool.Take(itemData.Count);
		for (int i = 0; i < items.Count; i++)
		{
			items[i].data = itemData[i];
			items[i].gameObject.transform.localPosition = new Vector3(i * itemSpacing, 0f, 0f);
			assignItemData?.Invoke(items[i]);
		}
		if (resetPosition)
		{
			_pool.parent.transform.localPosition = Vector3.zero;
		}
	}
}

/// <summary>Item objects made from one prefab under a parent and used again.</summary>
public class GameObjectItemPool
{
	public class Item
	{
		public GameObject gameObject;
		public object data;
	}

	public readonly GameObject parent;
	readonly GameObject _prefab;
	readonly List<Item> _items = new List<Item>();

	public GameObjectItemPool(GameObject prefab, GameObject parent)
	{
		_prefab = prefab;
		this.parent = parent;
	}

	/// <summary>The first count items, made as needed, active; the others inactive.</summary>
	public List<Item> Take(int count)
	{
		while (_items.Count < count)
		{
			GameObject go = NGUITools.AddChild(parent, _prefab);
			go.name = "Item" + _items.Count;
			_items.Add(new Item { gameObject = go });
		}
		for (int i = 0; i < _items.Count; i++)
		{
			_items[i].gameObject.SetActive(i < count);
		}
		return _items.GetRange(0, count);
	}
}
