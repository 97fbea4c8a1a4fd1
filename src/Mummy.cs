/*
 * Mummy chooses its graphic prefab and AI component by colour. Red and white each have their own
 * prefab and their own AI component on the same object. Switching colour destroys the old graphic,
 * spawns the other prefab and enables the matching AI. Fight dust and union effects are spawned as
 * children of the mummy.
 */
using UnityEngine;

public class Mummy : Character
{
    [SerializeField]
    public GameObject _graphicWhiteRef;
    
    [SerializeField]
    public GameObject _graphicRedRef;
    
    [SerializeField]
    public GameObject _dustRef;

    [SerializeField]
    private GameObject _unionRef;

    private bool _isRed;

    public bool IsRed
    {
        get { return _isRed; }
        set {

            _isRed = value;
            // Setting the flag swaps the AI at once but does not replace the graphic;
            // CreateGraphic, CreateGraphicRed or CreateGraphicWhite does that.
            ChangeAI();
        }
    }

    public override void CreateGraphic()
    {
        if (_isRed)
        {
            _graphic = GameObject.Instantiate(_graphicRedRef, transform, false);
            _animator = _graphic.GetComponent<Animator>();
        }
        else
        {
            _graphic = GameObject.Instantiate(_graphicWhiteRef, transform, false);
            _animator = _graphic.GetComponent<Animator>();
        }
        OnGraphicCreated();
        ChangeAI();
    }

    public override void OnFight()
    {
        _animator.SetTrigger("Fight");   
        GameObject.Instantiate(_dustRef, transform, false); 
    }

    public override void OnUnion()
    {
        GameObject.Instantiate(_unionRef, transform, false); 
    }

    
    public void CreateGraphicRed()
    {
        if(_graphic != null)
        {
            GameObject.Destroy(_graphic);
        }
        _graphic = GameObject.Instantiate(_graphicRedRef, transform, false);
        _animator = _graphic.GetComponent<Animator>();
        _isRed = true;
        OnGraphicCreated();
        ChangeAI();
    }

    public void CreateGraphicWhite()
    {
        if(_graphic != null)
        {
            GameObject.Destroy(_graphic);
        }
        _graphic = GameObject.Instantiate(_graphicWhiteRef, transform, false);
        _animator = _graphic.GetComponent<Animator>();
        _isRed = false;
        OnGraphicCreated();
        ChangeAI();
    }

    private void ChangeAI()
    {
        // Both AI components must exist on the object; a missing one leaves a null and the enabled
        // assignment throws.
        MummyAI_White white = GetComponent<MummyAI_White>();
        MummyAI_Red red  = GetComponent<MummyAI_Red>();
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
