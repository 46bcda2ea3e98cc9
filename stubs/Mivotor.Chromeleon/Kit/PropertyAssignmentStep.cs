// Stand-in for the host program's assignment line of a program (behind IPropertyAssignmentStep).
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class PropertyAssignmentStep : IPropertyAssignmentStep
    {
        public PropertyAssignmentStep(RetentionTime retention, IProperty property, IPropertyValue value)
        {
            Retention = retention;
            Property = property;
            Value = value;
        }

        public RetentionTime Retention { get; private set; }
        public IProperty Property { get; private set; }
        public IPropertyValue Value { get; private set; }
    }
}
