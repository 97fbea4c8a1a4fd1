using UnityEngine;

/// <summary>
/// The gate on its cell's top edge. It is closed while the cell has BitFence, which Board.CanMoveUp
/// and CanMoveDown read; its Animator bool "Open" shows the state.
/// </summary>
public class Gate : Item
{
	private Animator _animator;

	private void Awake()
	{
		_animator = GetComponentInChildren<Animator>();
	}

	private void Start()
	{
		// The owner is set after Instantiate, so the map's initial state is shown here.
		UpdateState();
	}

	public void UpdateState()
	{
		_animator.SetBool("Open", !Owner.HasItem(ItemType.BitFence));
	}
}
