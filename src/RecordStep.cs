/*
 * Keeps an ordered history of character snapshots. Add creates a Step holding the given row and
 * column plus the character's Alive and Direction values at the time of the call. GetSteps returns
 * all steps as a new array in the order they were added.
 */
using UnityEngine;
using System.Collections.Generic;

public class RecordStep
{
    public class Step
    {
        public int _row;
        public int _col;
        public Character _character;
        public bool _alive;
        public Direction _direction;
    }

    private int _row;
    private int _col;
    private Character _character;
    private List<Step> _steps = new List<Step>();

    public RecordStep()
    {
    }

    public void Add(Character ch, int row, int col)
    {
        Step step = new Step();
        step._character = ch;
        step._row = row;
        step._col = col;
        // Alive and Direction are copied now, so later changes to the character leave this step
        // unchanged, although _character still refers to the live object.
        step._alive = ch.Alive;
        step._direction = ch.Direction;
        _steps.Add(step);
    }

    public Step[] GetSteps()
    {
        return _steps.ToArray();
    }
}
