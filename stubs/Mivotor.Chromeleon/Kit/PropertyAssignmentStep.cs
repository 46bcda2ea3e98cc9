// Stand-in for the host program's assignment line of a program (behind IPropertyAssignmentStep).
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class PropertyAssignmentStep : IPropertyAssignmentStep
    {
        public PropertyAssignmentStep(RetentionTime retention, Property property, object value)
        {
            Retention = retention;
            Property = property;
            RawValue = value;
            Value = property.ToPropertyValue(value);
        }

        public RetentionTime Retention { get; private set; }
        public Property Property { get; private set; }
        IProperty IPropertyAssignmentStep.Property { get { return Property; } }
        public IPropertyValue Value { get; private set; }
        /// <summary>The value as the property's type parsed it (null: undefined).</summary>
        public object RawValue { get; private set; }
    }
}
