/*
 * Empty base type for actions, which ActionMove derives from; it holds no state.
 */
using UnityEngine;

public class BaseAction
{
    public BaseAction()
    {
    }
}
