// Stand-in for the host program's precondition (behind IPrecondition): a property's value as the device holds it when the program starts.
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class Precondition : IPrecondition
    {
        public IPropertyValue PropertyValue(IProperty property)
        {
            Property p = property as Property;
            return p == null ? null : p.ToPropertyValue(p.Value);
        }
    }
}
