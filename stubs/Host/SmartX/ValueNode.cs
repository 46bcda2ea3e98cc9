// Stand-in for the host program's SmartX value nodes: a parameter of its own type, or a device property, with the value SmartX uses for it.
using System;
using System.ComponentModel;
using System.Globalization;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper;

namespace Host.SmartX
{
    /// <summary>
    /// The value comes, in this order, from the plug-in (OnUpdateValue, for a property ReadFromMethod),
    /// the base method (a property with UseMethodValue), the device (UseOnlineValue), the default;
    /// the user's value (Set) overrides all.
    /// </summary>
    public class ValueNode : SettingsNode, ISmartXParameterNode, ISmartXPropertyNode
    {
        private readonly NodeValue m_Value;
        private object m_DefaultValue;

        public ValueNode(string settingsId, string displayName, IType type, IProperty property, object defaultValue, IBaseMethod baseMethod)
            : base(settingsId, displayName, baseMethod)
        {
            Type = type;
            Property = property;
            m_DefaultValue = defaultValue;
            UseMethodValue = property != null;
            m_Value = new NodeValue(this);
            Default(defaultValue);
        }

        public event EventHandler<SmartXUpdateValueArgs> OnUpdateValue;
        public event EventHandler<SmartXUpdateValueArgs> ReadFromMethod;

        public IType Type { get; private set; }
        public IProperty Property { get; set; }
        public bool UseMethodValue { get; set; }
        public bool UseOnlineValue { get; set; }
        public bool IsReadyOnly { get; set; }
        public object CheckedValue { get; set; }
        public object UncheckedValue { get; set; }
        public ValueState ValueState { get; private set; }
        public bool ValueModifiedByUser { get { return ValueState == ValueState.User; } }
        public ISymbolValue Value { get { return m_Value; } }
        /// <summary>A node without a value has nothing to write.</summary>
        public override bool CanCreateSteps { get { return Active && CurrentValue != null; } }
        /// <summary>The value: a double for a numeric type, else text; null when none.</summary>
        public object CurrentValue { get; private set; }
        public double? ValueAsDouble { get { return CurrentValue is double ? (double?)CurrentValue : null; } }
        public string ValueAsString { get { return CurrentValue == null ? null : Convert.ToString(CurrentValue, CultureInfo.InvariantCulture); } }

        public object DefaultValue
        {
            get { return m_DefaultValue; }
            set { Default(value); }
        }

        public void SetDefaultValueLimitToRange(object value)
        {
            Default(value is double ? TypeHelper.ClipValueToRange(Type, (double)value) : value);
        }

        /// <summary>A new default; the value follows while it is the default (or none).</summary>
        private void Default(object value)
        {
            m_DefaultValue = value;
            if (ValueState == ValueState.Unknown || ValueState == ValueState.Default)
                UpdateValue(value, value == null ? ValueState.Unknown : ValueState.Default);
        }

        /// <summary>A default given in another unit, converted into the node type's unit.</summary>
        public void SetDefaultValue(double value, string unit)
        {
            var numeric = Type as ITypeNumeric;
            Default(numeric == null ? value : TypeHelper.ConvertUnitOfConstant(numeric, unit, value, true));
        }

        public void UpdateValue(object value, ValueState newState)
        {
            if (Type is ITypeNumeric && value != null && !(value is double))
                value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            CurrentValue = value;
            ValueState = newState;
            m_Value.Changed();
        }

        /// <summary>Takes the value from the first source that has one (see the class).</summary>
        public void Update()
        {
            var args = new SmartXUpdateValueArgs();
            OnUpdateValue?.Invoke(this, args);
            if (!args.Handled && Property != null)
                ReadFromMethod?.Invoke(this, args);
            if (args.Handled)
                return;
            object value = null;
            if (Property != null && UseMethodValue)
                value = Property is INumericProperty ? (object)BaseMethod.GetLastValidPropertyValue((INumericProperty)Property)
                    : Property is IStringProperty ? BaseMethod.GetLastInitialPropertyStepValue((IStringProperty)Property) : null;
            if (value != null)
            {
                UpdateValue(value, ValueState.BaseMethod);
                return;
            }
            if (Property != null && UseOnlineValue)
                value = Property is INumericProperty ? (object)((INumericProperty)Property).OnlineValue : ((IStringProperty)Property).OnlineValue;
            if (value != null)
                UpdateValue(value, ValueState.Online);
            else
                UpdateValue(m_DefaultValue, m_DefaultValue == null ? ValueState.Unknown : ValueState.Default);
        }

        /// <summary>The user's value as text (a number, or a named value, for a numeric type).</summary>
        public void Set(string text)
        {
            var numeric = Type as NumericType;
            UpdateValue(numeric != null ? (object)numeric.Parse(text) : text, ValueState.User);
        }

        public override string Describe()
        {
            var numeric = Type as ITypeNumeric;
            string value = CurrentValue == null ? "(none)"
                : numeric != null ? (numeric.ToString(ValueAsDouble, new NumericFormatInfo(true)) + " " + numeric.DefaultUnit).TrimEnd() : ValueAsString;
            return base.Describe() + " = " + value + " (" + ValueState + ")" + (m_Value.Error.HasError ? "  error: " + m_Value.Error.Message : "");
        }

        /// <summary>The node's value as the kit's symbol value, so a plug-in can watch and check it.</summary>
        private class NodeValue : INumericSymbolValue
        {
            private readonly ValueNode m_Node;
            private readonly ConstraintError m_Error = new ConstraintError();

            public NodeValue(ValueNode node)
            {
                m_Node = node;
            }

            public event PropertyChangedEventHandler PropertyChanged;
            public event EventHandler<ValidationEventArgs> OnValidation;

            public IConstraintError ConstraintError { get { return m_Error; } }
            public ConstraintError Error { get { return m_Error; } }
            public ValidationState ValidationState { get; private set; }
            public bool AllowNullValue { get; set; } = true;
            /// <summary>A SmartX setting stands for no symbol of the method's symbol table.</summary>
            public ISymbol Symbol { get { return null; } }

            public double? Value
            {
                get { return m_Node.ValueAsDouble; }
                set { m_Node.UpdateValue(value, ValueState.User); }
            }

            /// <summary>A numeric setting takes a number in its type's range; any other text is taken as it is.</summary>
            public ParseResult ValidateValue(string text)
            {
                var numeric = m_Node.Type as ITypeNumeric;
                double value;
                return numeric == null || (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && numeric.IsValueInRange(value))
                    ? new ParseResult(true, null) : new ParseResult(false, "'" + text + "' is no value of " + m_Node.DisplayName + ".");
            }

            public string BindingValue
            {
                get
                {
                    var numeric = m_Node.Type as ITypeNumeric;
                    return numeric != null ? numeric.ToString(m_Node.ValueAsDouble, null) : m_Node.ValueAsString ?? string.Empty;
                }
                set
                {
                    try
                    {
                        m_Node.Set(value);
                    }
                    catch (FormatException ex)
                    {
                        ValidationState = new ValidationState(true);
                        m_Error.SetError(ex.Message);
                    }
                }
            }

            public void Changed()
            {
                ValidationState = new ValidationState(false);
                OnValidation?.Invoke(this, new ValidationEventArgs());
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            }
        }
    }
}
