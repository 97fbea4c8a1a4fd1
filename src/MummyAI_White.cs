/*
 * White monster path choice: close the column gap toward the explorer first, then the row gap,
 * ending the step without moving if both are blocked or already equal.
 */
using UnityEngine;

public class MummyAI_White : MummyAI
{   
    public MummyAI_White()
    {

    }
    
    protected override void OnFindPath(Character explorer)
    {
        int row = _character.Row;
        int col = _character.Col; 

        bool move = false;

        // Example: at column 5, row 2 with the explorer at column 1, row 4, it moves left; if left
        // is blocked it moves up instead.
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
            MoveInSameCol(explorer, row, col);
        }
    }

    private void MoveInSameCol(Character explorer, int row, int col)
    {
        bool move = false;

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
            // FinishMove ends this step with the monster still in place.
            _character.Movement.FinishMove();
        }
    }
}
