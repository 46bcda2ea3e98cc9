/*
 * Provides an attribute that attaches display text to enum members, with a lookup that falls back
 * to the member name. It also defines a holder that keeps a callback, its peer type and a stored
 * hash code together.
 */
using System;
using System.Reflection;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.VIExtension
{
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false)]
    internal sealed class CustomizedDescriptionAttribute : Attribute
    {
        public string Description
        {
            get;
            private set;
        }

        public CustomizedDescriptionAttribute(string description)
        {
            Description = description;
        }

        /// <summary>
        /// Gets the name with ToString, finds the enum field of that name by reflection, and
        /// returns its attribute text if present. For example, a member with
        /// [CustomizedDescription("Timeout occurred")] yields that text, and an unmarked member
        /// yields its name. A value that isn't a single named member prints as a number or a comma
        /// list, which matches no field.
        /// </summary>
        public static string GetDescription(Enum value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            string description  = value.ToString();
            FieldInfo fieldInfo = value.GetType().GetField(description);

            // With inherit false only attributes declared on the field itself count. AllowMultiple
            // is false, so at most one is found and index 0 is it.
            if (fieldInfo.GetCustomAttributes(typeof(CustomizedDescriptionAttribute), false) is CustomizedDescriptionAttribute[] attributes)
            {
                if (0 < attributes.Length)
                {
                    description = attributes[0].Description;
                }
            }

            return description;
        }
    }

    internal class VIExtensionInfo
    {
        public IVIExtensionCallback Callback
        {
            get;
            set;
        }

        /// <summary>
        /// Stored separately from Callback rather than computed from it, so the value is whatever
        /// the creator passed in.
        /// </summary>
        public int CallbackHashCode
        {
            get;
            set;
        }

        public PeerType PeerType
        {
            get;
            set;
        }

        public VIExtensionInfo(IVIExtensionCallback callback, PeerType deviceType, int callbackHashCode)
        {
            Callback = callback;
            PeerType = deviceType;
            CallbackHashCode = callbackHashCode;
        }
    }
}
