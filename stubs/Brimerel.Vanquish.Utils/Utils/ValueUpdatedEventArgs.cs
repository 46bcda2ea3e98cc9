// Stand-in for the Vanquish framework's value-updated events of its properties.
using System;

namespace Brimerel.Vanquish.Utils
{
    public delegate void ValueUpdatedEventHandler(object sender, ValueUpdatedEventArgs args);

    public class ValueUpdatedEventArgs : EventArgs
    {
        /// <summary>The device sent the value on its own (a status), not as the answer to a value the driver sent.</summary>
        public bool Unsolicited { get; set; }
        /// <summary>The run or preflight a value to update comes from.</summary>
        public Mivotor.Chromeleon.Symbols.IRunContext RunContext { get; set; }
    }

    public class ValueUpdatedEventArgsInt : ValueUpdatedEventArgs
    {
        public ValueUpdatedEventArgsInt(int? oldValue, int newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public int? OldValue { get; private set; }
        public int NewValue { get; private set; }
    }

    public class ValueUpdatedEventArgsDouble : ValueUpdatedEventArgs
    {
        public ValueUpdatedEventArgsDouble(double? oldValue, double newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public double? OldValue { get; private set; }
        public double NewValue { get; private set; }
    }

    public class ValueUpdatedEventArgsString : ValueUpdatedEventArgs
    {
        public ValueUpdatedEventArgsString(string oldValue, string newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string OldValue { get; private set; }
        public string NewValue { get; private set; }
    }
}
