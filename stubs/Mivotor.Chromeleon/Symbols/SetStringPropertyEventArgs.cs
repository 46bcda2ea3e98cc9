// Stand-in for the host kit's SetStringPropertyEventArgs: the new value of a string property.
namespace Mivotor.Chromeleon.Symbols
{
    public class SetStringPropertyEventArgs : SetPropertyEventArgs
    {
        public SetStringPropertyEventArgs(string newValue)
        {
            NewValue = newValue;
        }

        public string NewValue { get; private set; }
    }
}
