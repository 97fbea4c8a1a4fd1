using UnityEngine;

/// <summary>
/// Any character stepping on the key flips the closed-gate bit (BitFence) of the key cell's target
/// cell and shows the gate's new state; undoing the step flips it back.
/// </summary>
public class Key : Item
{
	public override void OnTrigger(Character actor, Cell cell)
	{
		ToggleGate(cell);
	}

	public override void OnUndoTrigger(Character actor, Cell cell)
	{
		ToggleGate(cell);
	}

	private void ToggleGate(Cell cell)
	{
		var target = cell.RelTargetCell;
		if (target.HasItem(ItemType.BitFence))
		{
			target.RemoveItem(ItemType.BitFence);
		}
		else
		{
			target.AddItem(ItemType.BitFence);
		}
		target.GetItem<Gate>().UpdateState();
	}
}
