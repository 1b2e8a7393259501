/*
 * Marks a property that is written and read only under a condition (nested type or payload).
 */
using System;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Writes and reads a property only under a condition: when its type is nested, or on the payload element.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class XmlConditionalIncludeAttribute : Attribute
    {
        private readonly ConditionType _eCondition;

        public XmlConditionalIncludeAttribute(ConditionType condition)
        {
            _eCondition = condition;
        }

        public ConditionType Condition
        {
            get { return _eCondition; }
        }
    }
}
