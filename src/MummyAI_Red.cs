/*
 * Red monster path choice: close the row gap toward the explorer first, then the column gap,
 * ending the step without moving if both are blocked or already equal.
 */
using UnityEngine;

public class MummyAI_Red : MummyAI
{
    public MummyAI_Red()
    {

    }

    protected override void OnFindPath(Character explorer)
    {
        int row = _character.Row;
        int col = _character.Col; 

        bool move = false;

        // Example: at row 2, column 5 with the explorer at row 4, column 1, it moves up; if up is
        // blocked it moves left instead.
        if(row < explorer.Row)
        {
            if(_board.CanMoveUp(row, col))
            {
                _character.MoveUp();
                move = true;
            }
        }
        else if(row > explorer.Row)
        {
            if(_board.CanMoveDown(row, col))
            {
                _character.MoveDown();
                move = true;
            }
        }

        if(!move)
        {
            MoveInSameRow(explorer, row, col);
        }
    }

    private void MoveInSameRow(Character explorer, int row, int col)
    {
        bool move = false;

        if(col < explorer.Col)
        {
            if(_board.CanMoveRight(row, col))
            {
                _character.MoveRight();
                move = true;
            }
        }
        else if(col > explorer.Col)
        {
            if(_board.CanMoveLeft(row, col))
            {
                _character.MoveLeft();
                move = true;
            }
        }

        if(!move)
        {   
            // FinishMove ends this step with the monster still in place.
            _character.Movement.FinishMove();
        }
    }
}
