// Stand-in for the Vanquish framework's PropertyRepository: one row of a configuration grid (a channel, relay or
// input node), whose Parameter children are its properties, bound to a DataGridView by name.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Brimerel.Vanquish.Utils
{
    /// <summary>One property of a row: its Parameter node and the value being edited (bool, double or text).</summary>
    public class PropertyData
    {
        public PropertyData(XmlNode node)
        {
            Node = node;
            Name = node.Attributes["name"].Value;
            string text = node.InnerText;
            bool flag;
            double number;
            if (bool.TryParse(text, out flag))
                Value = flag;
            else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                Value = number;
            else
                Value = text;
        }

        public string Name { get; }

        public XmlNode Node { get; }

        public object Value { get; set; }

        /// <summary>Writes the value back into the node (flags as "true"/"false", numbers invariant).</summary>
        public void Apply()
        {
            Node.InnerText = Value is bool ? Value.ToString().ToLowerInvariant() : Convert.ToString(Value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A row of a configuration grid. A grid asks the row's type for its columns (Mono does not look at the rows
    /// themselves), so the type answers with every property any row has had, in the order first seen; a row
    /// without one of them shows it empty.
    /// </summary>
    [TypeDescriptionProvider(typeof(PropertyRepositoryDescriptionProvider))]
    public class PropertyRepository
    {
        private static readonly List<PropertyData> s_Seen = new List<PropertyData>();

        public PropertyRepository(XmlNode node)
        {
            Node = node;
            Properties = node.SelectNodes("Parameter").Cast<XmlNode>().Select(p => new PropertyData(p)).ToList();
            lock (s_Seen)
                s_Seen.AddRange(Properties.Where(p => !s_Seen.Any(q => q.Name == p.Name)));
        }

        public XmlNode Node { get; }

        public List<PropertyData> Properties { get; }

        /// <summary>The property named <paramref name="name"/>, null where the row has none.</summary>
        public PropertyData FindProperty(string name)
        {
            return Properties.FirstOrDefault(p => p.Name == name);
        }

        /// <summary>The row's properties, or with no row, every property seen.</summary>
        internal static PropertyDescriptorCollection Descriptors(PropertyRepository row)
        {
            lock (s_Seen)
                return new PropertyDescriptorCollection((row == null ? s_Seen : row.Properties).Select(p => (PropertyDescriptor)new Descriptor(p)).ToArray());
        }

        private sealed class Descriptor : PropertyDescriptor
        {
            private readonly Type m_Type;

            public Descriptor(PropertyData data) : base(data.Name, null)
            {
                m_Type = data.Value.GetType();
            }

            public override Type ComponentType => typeof(PropertyRepository);
            public override bool IsReadOnly => false;
            public override Type PropertyType => m_Type;
            public override bool CanResetValue(object component) => false;
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) => false;

            public override object GetValue(object component)
            {
                PropertyData data = ((PropertyRepository)component).FindProperty(Name);
                return data == null ? null : data.Value;
            }

            public override void SetValue(object component, object value)
            {
                PropertyData data = ((PropertyRepository)component).FindProperty(Name);
                if (data != null)
                    data.Value = Convert.ChangeType(value, m_Type, CultureInfo.CurrentCulture);
                OnValueChanged(component, EventArgs.Empty);
            }
        }
    }

    internal sealed class PropertyRepositoryDescriptionProvider : TypeDescriptionProvider
    {
        public PropertyRepositoryDescriptionProvider() : base(TypeDescriptor.GetProvider(typeof(object)))
        {
        }

        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            return new RowDescriptor(base.GetTypeDescriptor(objectType, instance), instance as PropertyRepository);
        }

        private sealed class RowDescriptor : CustomTypeDescriptor
        {
            private readonly PropertyRepository m_Row;

            public RowDescriptor(ICustomTypeDescriptor parent, PropertyRepository row) : base(parent)
            {
                m_Row = row;
            }

            public override PropertyDescriptorCollection GetProperties() => PropertyRepository.Descriptors(m_Row);
            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) => GetProperties();
        }
    }
}
