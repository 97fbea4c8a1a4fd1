/*
 * Explorer spawns its configured prefab as a child graphic and caches that graphic's Animator.
 */
using UnityEngine;

public class Explorer : Character
{
    [SerializeField]
    public GameObject _graphicRef;

    public override void CreateGraphic()
    {
        _graphic = GameObject.Instantiate(_graphicRef, transform, false);
        _animator = _graphic.GetComponent<Animator>();
        OnGraphicCreated();
    }
}
