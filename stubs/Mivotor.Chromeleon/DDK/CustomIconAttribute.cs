// Stand-in for the host kit's CustomIconAttribute: names the icon the host shows for a configuration plug-in.
using System;

namespace Mivotor.Chromeleon.DDK
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CustomIconAttribute : Attribute
    {
        public CustomIconAttribute(string iconName)
        {
            IconName = iconName;
        }

        /// <summary>The icon's resource name in the plug-in's assembly.</summary>
        public string IconName { get; }
    }
}
