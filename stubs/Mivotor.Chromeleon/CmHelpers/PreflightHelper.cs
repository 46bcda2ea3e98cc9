// Stand-in for the host kit's CmHelpers.PreflightHelper: what a program being checked sets on given properties.
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Symbols;

namespace CmHelpers
{
    public static class PreflightHelper
    {
        /// <summary>The program's steps that set one of the properties.</summary>
        public static IEnumerable<IPropertyAssignmentStep> GetPropertyAssignmentSteps(IRunContext context, IEnumerable<IProperty> properties)
        {
            List<IProperty> wanted = properties.ToList();
            return context.ProgramSteps.OfType<IPropertyAssignmentStep>().Where(s => wanted.Contains(s.Property)).ToList();
        }

        public static double? GetDoubleValueFromPropertyStep(IPropertyAssignmentStep step)
        {
            IDoublePropertyValue value = step.Value as IDoublePropertyValue;
            return value == null ? null : value.Value;
        }

        /// <summary>"Device.Property" (the device's own properties without the device).</summary>
        public static string BuildQualifiedSymbolName(IProperty property, IDevice device)
        {
            IDevice owner = property.Device;
            return owner == null || owner == device ? property.Name : owner.Name + "." + property.Name;
        }
    }
}
