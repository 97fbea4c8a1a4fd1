// Replacement for Odin Inspector's attributes: inert at run time. The host reads Button.Name
// (with ButtonGroup.GroupID) for `inspect` and OnValueChanged.MethodName for `set`.
using System;

namespace Sirenix.OdinInspector
{
    public class ButtonAttribute : Attribute
    {
        public string Name { get; }
        public ButtonAttribute(string name) { Name = name; }
    }

    public class ButtonGroupAttribute : Attribute
    {
        public string GroupID { get; }
        public ButtonGroupAttribute(string group) { GroupID = group; }
    }

    public class OnValueChangedAttribute : Attribute
    {
        public string MethodName { get; }
        public OnValueChangedAttribute(string methodName) { MethodName = methodName; }
    }

    public class TabGroupAttribute : Attribute
    {
        public TabGroupAttribute(string group, string tab) { }
    }

    public class ShowInInspectorAttribute : Attribute { }
    public class ReadOnlyAttribute : Attribute { }
    public class EnumToggleButtonsAttribute : Attribute { }
}
