/*
 * Drives a monster for up to two steps per turn. BeginMove resets the step counter and asks the
 * subclass for the first move. After each step, OnFinishStep resolves collisions and, after the
 * first step only, requests a second move. A monster on the explorer's cell kills it, and two
 * monsters meeting on one cell may merge.
 */
using System.Collections.Generic;
using BRIVETO.Sound;
using UnityEngine;
using UnityEngine.Events;

public class MummyAI : CharacterAI
{
    #region VARIABLES
    
    [SerializeField]
    protected AudioAsset _pummelSFX;
    
    protected int _step;
    protected Character _explorer;

    #endregion

    #region METHODS
    
    public void BeginMove(Character explorer)
    {
        _step = 1;
        _explorer = explorer;
        OnFindPath(explorer);
    }

    protected override bool OnFinishStep()
    {
        CheckOtherChar();

        if (_step == 1)
        {
            _step = 2;
            OnFindPath(_explorer);
            // False after the first step means the turn continues; true after the second ends it.
            return false;
        }

        return true;
    }

    protected virtual void OnFindPath(Character explorer)
    {

    }
    
    private void CheckOtherChar()
    {
        if(!_character.Alive)
            return;

        Character explorer = Game.Instance.Explorer;
        List<Character> mummies = Game.Instance.Mummies;

        int row = _character.Row;
        int col = _character.Col;

        if(explorer.Row == row && explorer.Col == col)
        {
            SoundManager.SFX_Play(_pummelSFX);
            _character.Fight();
            _explorer.Die();
            return;
        }

        for(int i=0; i < mummies.Count; i++)
        {
            Character mummy = mummies[i];

            if(mummy == _character || !mummy.Alive)
                continue;

            // A monster still leaving this cell in the same step is not on it.
            if(mummy.Movement.HasAction && mummy.CharacterAI is MummyAI ai && ai._step == _step)
                continue;

            if(mummy.Row == row && mummy.Col == col)
            {
                // A mummy absorbs any other live monster it meets and two scorpions merge, but a
                // scorpion reaching a mummy's cell does nothing.
                if(_character is Mummy || (_character is Scorpion && mummy is Scorpion))
                {
                    _character.Union();
                    mummy.Die();
                }
            }
        }
    }

    #endregion
}
