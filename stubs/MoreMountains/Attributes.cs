// Stand-in for Feel's feedback inspector attributes (no Feel here): markers the inspector would read.
using System;

namespace MoreMountains.Feedbacks
{
    [AttributeUsage(AttributeTargets.Class)]
    public class FeedbackPathAttribute : Attribute
    {
        public readonly string Path;

        public FeedbackPathAttribute(string path) => Path = path;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class FeedbackHelpAttribute : Attribute
    {
        public readonly string HelpText;

        public FeedbackHelpAttribute(string helpText) => HelpText = helpText;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MMFInspectorGroupAttribute : Attribute
    {
        public readonly string GroupName;
        public readonly bool ClosedByDefault;
        public readonly int GroupColorIndex;

        public MMFInspectorGroupAttribute(string groupName, bool closedByDefault = false, int groupColorIndex = 0)
        {
            GroupName = groupName;
            ClosedByDefault = closedByDefault;
            GroupColorIndex = groupColorIndex;
        }
    }

    /// <summary>Shows the field only while the named bool field is true.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class MMFConditionAttribute : Attribute
    {
        public readonly string ConditionBoolean;
        public readonly bool Hidden;

        public MMFConditionAttribute(string conditionBoolean, bool hidden = false)
        {
            ConditionBoolean = conditionBoolean;
            Hidden = hidden;
        }
    }

    /// <summary>Shows the field only while the named enum field has one of the values.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class MMFEnumConditionAttribute : Attribute
    {
        public readonly string ConditionEnum;
        public readonly int[] EnumValues;

        public MMFEnumConditionAttribute(string conditionEnum, params int[] enumValues)
        {
            ConditionEnum = conditionEnum;
            EnumValues = enumValues;
        }
    }
}
