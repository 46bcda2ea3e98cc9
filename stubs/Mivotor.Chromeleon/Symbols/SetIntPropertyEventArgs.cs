// Stand-in for the host kit's SetIntPropertyEventArgs: the new value of an int property (null when undefined).
namespace Mivotor.Chromeleon.Symbols
{
    public class SetIntPropertyEventArgs : SetPropertyEventArgs
    {
        public SetIntPropertyEventArgs(int? newValue)
        {
            NewValue = newValue;
        }

        public int? NewValue { get; private set; }
    }
}
