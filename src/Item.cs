/*
 * Holds the two consumable items, each a lazily built single instance in Items whose count is
 * persisted in PlayerPrefs under "pm_item_" plus its numeric id, for example "pm_item_2" for slow
 * time. Setting Count saves it immediately, and both Add and Use go through Count and also notify
 * the HUD or the game mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class Item
{
	public enum eID
	{
		revive = 1,
		slowtime = 2
	}

	private eID _id;

	private string _name;

	private int _count;

	private static List<Item> _items;

	public eID ID
	{
		get
		{
			return _id;
		}
	}

	public string Name
	{
		get
		{
			return _name;
		}
	}

	public int Count
	{
		get
		{
			return _count;
		}
		set
		{
			Debug.Log(string.Format("Update Item {0} to {1}", _name, value));
			_count = value;
			PlayerPrefs.SetInt("pm_item_" + (int)_id, value);
		}
	}

	public static List<Item> Items
	{
		get
		{
			if (_items == null)
			{
				_items = new List<Item>
				{
					new Item(eID.revive, "Revive"),
					new Item(eID.slowtime, "Slow time")
				};
			}
			return _items;
		}
	}

	private Item(eID itemId, string name)
	{
		_id = itemId;
		_name = name;
		_count = PlayerPrefs.GetInt("pm_item_" + (int)_id, 0);
	}

	public void Add(int count)
	{
		Count += count;
		if (CGame.gameMode != null && CGame.gameMode._hud != null)
		{
			CGame.gameMode._hud.UpdateHelperCount();
		}
	}

	public void Use()
	{
		// At zero count Use does nothing, so neither the game mode nor RevRec is told.
		if (Count > 0)
		{
			Count--;
			if (CGame.gameMode != null)
			{
				CGame.gameMode.UseItem(_id);
			}
			RevRec.UseItem(_id);
		}
	}

	public void Reset()
	{
		Count = 0;
	}

	public static Item GetItem(eID itemId)
	{
		foreach (Item item in Items)
		{
			if (item.ID == itemId)
			{
				return item;
			}
		}
		return null;
	}
}
