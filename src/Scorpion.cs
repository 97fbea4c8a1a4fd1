/*
 * Scorpion uses a single prefab and shows its colour by tinting the SpriteRenderer red or white.
 * The same colour flag selects which of two AI components is enabled. Swapping colour destroys the
 * current graphic and rebuilds it through CreateGraphic.
 */
using UnityEngine;

public class Scorpion : Character
{
    [SerializeField]
    public GameObject _graphicWhiteRef;
    
    private SpriteRenderer _spriteRenderer;

    private bool _isRed;

    public bool IsRed
    {
        get { return _isRed; }
        set {

            _isRed = value;
            ChangeAI();
        }
    }

    public override void CreateGraphic()
    {        
        _graphic = GameObject.Instantiate(_graphicWhiteRef, transform, false);
        _animator = _graphic.GetComponent<Animator>();
        _spriteRenderer = _graphic.GetComponent<SpriteRenderer>();
        
        if(_isRed)
        {
            _spriteRenderer.color = Color.red;
        }
        else
        {
            _spriteRenderer.color = Color.white;
        }

        OnGraphicCreated();
        ChangeAI();
    }

    public override void OnFight()
    {
        base.OnFight();
    }

    public override void OnUnion()
    {
        base.OnUnion();
    }

    public void CreateGraphicRed()
    {
        // The flag is set before CreateGraphic because it reads it for the tint and the AI choice.
        _isRed = true;
        
        if(_graphic != null)
        {
            GameObject.Destroy(_graphic);
        }
        
        CreateGraphic();
        OnGraphicCreated();
    }

    public void CreateGraphicWhite()
    {   
        _isRed = false;
        
        if(_graphic != null)
        {
            GameObject.Destroy(_graphic);
        }

        CreateGraphic();
        OnGraphicCreated();
    }

    private void ChangeAI()
    {
        // Both scorpion AI components must be on the object, or the enabled assignments throw on
        // null.
        ScorpionAI_White white = GetComponent<ScorpionAI_White>();
        ScorpionAI_Red red  = GetComponent<ScorpionAI_Red>();
        red.enabled = _isRed;
        white.enabled = !_isRed;

        if (_isRed)
        {
            _characterAI = red;
        }
        else
        {
            _characterAI = white;
        }
    }
}
