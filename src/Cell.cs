/*
 * Represents one board square: it keeps its row and column, a bitmask of item types and the Item
 * objects spawned for those types under a shared parent. Setup goes through SetCell, SetItemParent
 * and SetCellSize. After that, AddItem(int) instantiates prefabs scaled by the stored cell scale,
 * while the ItemType overloads change only the mask. TriggerItems and UndoTriggerItems hand an
 * acting Character to each spawned item. Odin inspector buttons let a designer toggle items and
 * place characters from the editor.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using Object = UnityEngine.Object;

public class Cell : MonoBehaviour
{
	[SerializeField] private Transform _itemsParent;
	[SerializeField] private ObjectAssets _objectAssets;
	private float _cellScale = 1.0f;
	private Vector2 _cellSize = Vector2.one;
	[SerializeField] private Cell _relTargetCell;
	private int _row;
	private int _col;
	[ShowInInspector]
	[ReadOnly]
	private int _types;
	
	[OnValueChanged("OnItemTypesChanged")]
	[EnumToggleButtons]
	[SerializeField] private ItemType _itemTypes;

	private List<Item> _items = new List<Item>();

	/// <summary>
	/// Runs when the inspector enum changes. XOR finds the flipped bits, e.g. old 0b0101 and new
	/// 0b0111 give changes 0b0010 and adds 0b0010, so an item is spawned. If no bit was turned on,
	/// the flipped bits are removed instead.
	/// </summary>
	void OnItemTypesChanged()
	{
		var oldTypes = _types;
		var curTypes = (int)_itemTypes;
		var changes = oldTypes ^ curTypes;// find changed types
		var adds = changes & curTypes;//add
		
		if (adds > 0)
		{
			// The int argument selects the overload that instantiates a prefab, not the one that
			// only sets mask bits.
			AddItem(changes);
		}
		else
		{
			RemoveItem(changes);
		}

		// The mask is stored only after spawning or removing, so the next change is diffed against
		// this value.
		_types = curTypes;
	}

    [ButtonGroup("Explorer")]
    [Button("Explorer")]
	void SetExplorer()
	{
		var character = Game.Instance.GetOrCreate_Explorer();
		Game.Instance.SetCharacterPosition(character, _row, _col);
	}

	[ButtonGroup("Explorer")]
	[Button("Explorer Start")]
	void SetStartExplorer()
	{
		Game.Instance.SetStartAnchor(_row, _col);
	}
    
    [ButtonGroup("Group1")]
    [Button("Mum")]
    void SetMummy1()
    {
        // Slot index 0 and the red flag go to Game; a null result means no character was placed,
        // so the position call is skipped.
        var character = Game.Instance.GetOrCreate_Mummy(0, false);
        if(character != null)
            Game.Instance.SetCharacterPosition(character, _row, _col);
    }

    [ButtonGroup("Group1")]
    [Button("RedMum")]
    void SetMummy1Red()
    {
        var character = Game.Instance.GetOrCreate_Mummy(0, true);
        if(character != null)
            Game.Instance.SetCharacterPosition(character, _row, _col);
    }
    
    [ButtonGroup("Group1")]
    [Button("Scorp")]
    void SetScorpion1()
    {
        var character = Game.Instance.GetOrCreate_Scorpion(0, false);
        if(character != null)
            Game.Instance.SetCharacterPosition(character, _row, _col);
    }

    [ButtonGroup("Group1")]
    [Button("RedScorp")]
    void SetScorpion1Red()
    {
        var character = Game.Instance.GetOrCreate_Scorpion(0, true);
        if(character != null)
            Game.Instance.SetCharacterPosition(character, _row, _col);
    }
    
    [ButtonGroup("Group2")]
    [Button("Mum")]
    void SetMummy2()
    {
        var character = Game.Instance.GetOrCreate_Mummy(1, false);
        if(character != null)
            Game.Instance.SetCharacterPosition(character, _row, _col);
    }

    [ButtonGroup("Group2")]
    [Button("RedMum")]
    void SetMummy2Red()
    {
        var character = Game.Instance.GetOrCreate_Mummy(1, true);
        if(character != null)
            Game.Instance.SetCharacterPosition(character, _row, _col);
    }
    
    [ButtonGroup("Group2")]
    [Button("Scorp")]
    void SetScorpion2()
    {
        var character = Game.Instance.GetOrCreate_Scorpion(1, false);
        if(character != null)
            Game.Instance.SetCharacterPosition(character, _row, _col);
    }

    [ButtonGroup("Group2")]
    [Button("RedScorp")]
    void SetScorpion2Red()
    {
        var character = Game.Instance.GetOrCreate_Scorpion(1, true);
        if(character != null)
            Game.Instance.SetCharacterPosition(character, _row, _col);
    }
    
    [ButtonGroup("Group3")]
    [Button("Mum")]
    void SetMummy3()
    {
        var character = Game.Instance.GetOrCreate_Mummy(2, false);
        if(character != null)
            Game.Instance.SetCharacterPosition(character, _row, _col);
    }

    [ButtonGroup("Group3")]
    [Button("RedMum")]
    void SetMummy3Red()
    {
        var character = Game.Instance.GetOrCreate_Mummy(2, true);
        if(character != null)
            Game.Instance.SetCharacterPosition(character, _row, _col);
    }
    
    [ButtonGroup("Group3")]
    [Button("Scorp")]
    void SetScorpion3()
    {
        var character = Game.Instance.GetOrCreate_Scorpion(2, false);
        if(character != null)
            Game.Instance.SetCharacterPosition(character, _row, _col);
    }

    [ButtonGroup("Group3")]
    [Button("RedScorp")]
    void SetScorpion3Red()
    {
        var character = Game.Instance.GetOrCreate_Scorpion(2, true);
        if(character != null)
            Game.Instance.SetCharacterPosition(character, _row, _col);
    }

    /// <summary>
    /// Looks only at the first Key item. If the board holds exactly one GateTop item, that gate's
    /// owner cell becomes the linked target; zero or several gates leave it unchanged.
    /// </summary>
    [Button("FindGate")]
	void FindGate()
	{
		foreach (var item in _items)
		{
			if (item.Type == ItemType.Key)
			{
				var gates = Game.Instance.Board.GetItems(ItemType.GateTop);
				if (gates.Count == 1)
				{
					_relTargetCell = gates[0].Owner;
				}

				break;
			}
		}
	}
    
	public void SetItemParent(Transform itemsParent)
	{
		_itemsParent = itemsParent;
	}

	/// <summary>
	/// Stores the position and mask and mirrors the mask into the inspector enum; it spawns no item
	/// objects.
	/// </summary>
	public void SetCell(int row, int col, int types)
	{
		_row = row;
		_col = col;
		_types = types;
		_itemTypes = (ItemType)types;
	}

	/// <summary>
	/// Collects the _type of each asset that _objectAssets.GetItems returns for the stored mask
	/// _types.
	/// </summary>
	public List<int> DetachTypes(int types)
	{
		List<int> list = new List<int>();
		var assets =_objectAssets.GetItems(_types);
		foreach (var asset in assets)
		{
			list.Add((int)asset._type);
		}

		return list;
	}

	/// <summary>
	/// Column maps to x and row to y, e.g. row 2, col 3 with size (1.5, 1) gives (4.5, 2).
	/// </summary>
	public static Vector2 GetCellPosition(int row, int col, Vector2 cellSize)
	{
		return new Vector2(col * cellSize.x, row * cellSize.y);
	}
	
	/// <summary>
	/// The collider is offset by half its size, so it spans from the cell's origin to the opposite
	/// corner; GetCenter uses the same convention. Call this before spawning items, because AddItem
	/// scales them with _cellScale.
	/// </summary>
	public void SetCellSize(Vector2 cellSize, float cellScale)
	{
		var boxCollider = GetComponent<BoxCollider2D>();
		boxCollider.size = cellSize;
		boxCollider.offset = cellSize * 0.5f;
		_cellScale = cellScale;
		_cellSize = cellSize;
	}
	
	public Vector2 GetCenter()
	{
		var pos = (Vector2)transform.position;
		pos.x += _cellSize.x * 0.5f;
		pos.y += _cellSize.y * 0.5f;
		return pos;
	}
	
	public int Row => _row;
	public int Col => _col;
	public int Types => _types;
	public Cell RelTargetCell => _relTargetCell;
	/// <summary>
	/// Spawns the prefab stored in the asset's _sprite field (cast to GameObject), places it at the
	/// cell origin and scales it by the cell scale. It returns null when the asset lookup finds
	/// nothing, and it does not change _types.
	/// </summary>
	public Item AddItem(int type)
	{
		var itemResource = _objectAssets.GetItem(type);
		if (itemResource != null)
		{
			var prefab = (GameObject)itemResource._sprite;
			var go = Object.Instantiate(prefab, _itemsParent, false);
			var item = go.GetComponent<Item>();
			item.SetOwner(this);
			item.SetType(itemResource._type);
			go.transform.position = transform.position;
			go.transform.localScale = new Vector3(_cellScale, _cellScale, 1.0f);
			_items.Add(item);
			return item;
		}

		return null;
	}

	/// <summary>
	/// Removes and destroys only the first item whose type equals the given value exactly.
	/// </summary>
	public void RemoveItem(int type)
	{
		for (var i = 0; i < _items.Count; ++i)
		{
			var item = _items[i];
			if(type == (int)item.Type)
			{
				_items.RemoveAt(i);
			    Destroy(item.gameObject);
				break;
			}
		}
	}

	public void SetRelTargetCell(Cell relTargetCell)
	{
		_relTargetCell = relTargetCell;
	}

	/// <summary>
	/// Matches the exact runtime type, so an item whose class derives from T is not returned.
	/// </summary>
	public T GetItem<T>() where T:Item
	{
		for (int i = 0, max = _items.Count; i < max; ++i)
		{
			var item = _items[i];
			if (item.GetType() == typeof(T))
			{
				return (T)item;
			}
		}

		return null;
	}
	
	public List<ItemType> GetItemTypes()
	{
		return _objectAssets.GetItemTypes(_types);
	}
	
	/// <summary>
	/// Tests the mask, not the spawned items; e.g. mask 0b0110 and type 0b0010 give 2, which is
	/// true.
	/// </summary>
	public bool HasItem(ItemType type)
	{
		var result = _types & (int) type;
		return result > 0;
	}
	
	public void TriggerItems(Character actor)
	{
		// The count is read once before the loop, so items added by a trigger in this pass are not
		// visited.
		for (int i = 0, max=_items.Count; i<max; ++i)
		{
			var item = _items[i];
			item.OnTrigger(actor, this);
		}
	}

	public void UndoTriggerItems(Character actor)
	{
		for (int i = 0, max=_items.Count; i<max; ++i)
		{
			var item = _items[i];
			item.OnUndoTrigger(actor, this);
		}
	}

	/// <summary>
	/// Mask-only counterparts of the int overloads: they set or clear bits without creating or
	/// destroying objects.
	/// </summary>
	public void AddItem(ItemType type)
	{
		_types |= (int)type;
	}

	public void RemoveItem(ItemType type)
	{
		_types &= ~((int)type);
	}
    private void OnDrawGizmos()
	{
		// Draws a red editor line to the linked cell, with both endpoints shifted diagonally from
		// each cell's origin.
		if (_relTargetCell != null)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawLine(transform.position + Vector3.up * 0.2f + Vector3.right * 0.2f, _relTargetCell.transform.position + Vector3.up * 0.4f + Vector3.right * 0.4f);
		}
	}
}
