using UnityEngine;

/// <summary>
/// A thing placed on a board cell (wall, stair, key, gate, trap). Row and Col are its owner cell's;
/// subclasses react when a character arrives on the cell and when that arrival is undone.
/// </summary>
public class Item : MonoBehaviour
{
	private Cell _owner;
	private ItemType _type;

	public Cell Owner => _owner;
	public ItemType Type => _type;
	public int Row => _owner.Row;
	public int Col => _owner.Col;

	public void SetOwner(Cell owner)
	{
		_owner = owner;
	}

	public void SetType(ItemType type)
	{
		_type = type;
	}

	public virtual void OnTrigger(Character actor, Cell cell)
	{
	}

	public virtual void OnUndoTrigger(Character actor, Cell cell)
	{
	}
}
