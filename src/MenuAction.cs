/*
 * Holds menu definitions. MenuAction groups an array of MenuItemAction entries with show and hide
 * callbacks. Each MenuItemAction pairs a label with an action, a condition callback and a waiting
 * flag. All values are set once by the constructors and read back through getter-only properties;
 * nothing here invokes the callbacks.
 */
using UnityEngine;
using UnityEngine.Events;

public class MenuAction
{
    private MenuItemAction[] _menuItems;
    private UnityAction _showAction;
    private UnityAction _hideAction;

    public MenuAction(MenuItemAction[] items, UnityAction showAction, UnityAction hideAction)
    {
        _menuItems = items;
        _showAction = showAction;
        _hideAction = hideAction;
    }

    /// <summary>
    /// Returns the stored array itself rather than a copy, so changes a caller makes to its
    /// elements are visible to every other holder.
    /// </summary>
    public MenuItemAction[] MenuItemActions
    {
        get
        {
            return _menuItems;
        }
    }

    public UnityAction ShowAction
    {
        get
        {
            return _showAction;
        }
    }

    public UnityAction HideAction
    {
        get
        {
            return _hideAction;
        }
    }
}

public class MenuItemAction
{
    private string _text;
    private UnityAction _action;
    private UnityAction _condition;
    private bool _waiting;

    public MenuItemAction(string name, UnityAction action, UnityAction condition, bool waiting)
    {
        _text = name;
        _action = action;
        _condition = condition;
        _waiting = waiting;
    }

    public string Name
    {
        get
        {
            return _text;
        }
    }

    public UnityAction Action
    {
        get
        {
            return _action;
        }
    }

    public UnityAction Condition
    {
        get
        {
            return _condition;
        }
    }

    public bool Waiting
    {
        get
        {
            return _waiting;
        }
    }
}
