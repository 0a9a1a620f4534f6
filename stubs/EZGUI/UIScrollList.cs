// Stand-in for EZ GUI's UIScrollList and UIListItemContainer: the list keeps its items as children, stacked top to bottom, and a scroll position.
using System.Collections.Generic;
using UnityEngine;

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
}

public class UIScrollList : MonoBehaviour
{
	public float itemSpacing;

	List<GameObject> items = new List<GameObject>();
	float scrollPos;
	float contentExtents;

	public int Count
	{
		get { return items.Count; }
	}

	// 0 shows the top of the list, 1 the bottom.
	public float ScrollPosition
	{
		get { return scrollPos; }
	}

	// Total height of the items.
	public float ContentExtents
	{
		get { return contentExtents; }
	}

	public GameObject GetItem(int index)
	{
		return items[index];
	}

	public void AddItem(IUIListObject item)
	{
		AddItem(((Component)item).gameObject);
	}

	public void AddItem(GameObject item)
	{
		item.transform.parent = transform;
		items.Add(item);
		RepositionItems();
	}

	public void ClearList(bool destroy)
	{
		foreach (GameObject item in items)
		{
			if (destroy && item != null)
				Destroy(item);
		}
		items.Clear();
		RepositionItems();
	}

	public void ScrollListTo(float pos)
	{
		scrollPos = System.Math.Clamp(pos, 0f, 1f);
	}

	public void RepositionItems()
	{
		float y = 0f;
		foreach (GameObject item in items)
		{
			if (item == null)
				continue;
			item.transform.localPosition = new Vector3(0f, -y, 0f);
			SpriteRoot sprite = item.GetComponent<SpriteRoot>();
			y += (sprite != null ? sprite.height : 0f) + itemSpacing;
		}
		contentExtents = y;
	}
}
