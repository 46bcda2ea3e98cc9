// Stand-in for the maker's ConfigHelpers.InstrumentInfo: an instrument a device may serve, by its bit and name.
namespace ConfigHelpers
{
    public class InstrumentInfo
    {
        public InstrumentInfo(long id, string name)
        {
            ID = id;
            Name = name;
        }

        public long ID { get; }

        public string Name { get; }

        public override string ToString() => Name;
    }
}
