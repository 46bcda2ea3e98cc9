// Stand-in for the host kit's SetDoublePropertyEventArgs: the new value of a double property (null when undefined).
namespace Mivotor.Chromeleon.Symbols
{
    public class SetDoublePropertyEventArgs : SetPropertyEventArgs
    {
        public SetDoublePropertyEventArgs(double? newValue)
        {
            NewValue = newValue;
        }

        public double? NewValue { get; private set; }
    }
}
