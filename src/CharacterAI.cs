/*
 * Base AI component that links to its sibling Character and the game's Board; FinishStep returns
 * OnFinishStep, which defaults to true.
 */
using UnityEngine;

public class CharacterAI : MonoBehaviour
{
	protected Board _board;
	protected Character _character;

	protected virtual void Awake()
	{
		_character = GetComponent<Character>();
	}

	protected virtual void Start()
	{
		_board = Game.Instance.Board;
	}

	protected virtual void Update()
	{
	}

	public bool FinishStep()
	{
		return OnFinishStep();
	}

	protected virtual bool OnFinishStep()
	{
		return true;
	}
}
