// Stand-in for NaughtyAttributes' inspector attributes (no Unity editor here): they only mark members.
using System;

namespace NaughtyAttributes
{
    /// <summary>
    /// These attributes take a single condition name only; NaughtyAttributes also accepts several
    /// conditions joined by an EConditionOperator.
    /// </summary>
    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition) => Condition = condition;
        public string Condition { get; }
    }

    public class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition) => Condition = condition;
        public string Condition { get; }
    }

    public class EnableIfAttribute : Attribute
    {
        public EnableIfAttribute(string condition) => Condition = condition;
        public string Condition { get; }
    }

    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute(string text = null) => Text = text;
        public string Text { get; }
    }

    public class FoldoutAttribute : Attribute
    {
        public FoldoutAttribute(string name) => Name = name;
        public string Name { get; }
    }

    public class LabelAttribute : Attribute
    {
        public LabelAttribute(string label) => Label = label;
        public string Label { get; }
    }

    public class DropdownAttribute : Attribute
    {
        public DropdownAttribute(string valuesName) => ValuesName = valuesName;
        public string ValuesName { get; }
    }

    public class ReadOnlyAttribute : Attribute { }

    public class TagAttribute : Attribute { }

    public class LayerAttribute : Attribute { }

    public class AllowNestingAttribute : Attribute { }

    public class ShowNativePropertyAttribute : Attribute { }
}
