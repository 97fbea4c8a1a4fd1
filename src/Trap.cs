using UnityEngine;

/// <summary>
/// Kills the explorer stepping on it; monsters walk over it. Undo needs nothing here, since
/// Game.UndoMove restores the explorer's alive state.
/// </summary>
public class Trap : Item
{
	public override void OnTrigger(Character actor, Cell cell)
	{
		if (actor is Explorer)
		{
			actor.Die();
		}
	}
}
