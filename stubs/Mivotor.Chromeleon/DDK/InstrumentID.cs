// Stand-in for the host kit's InstrumentID: one bit of an instrument map (instrument 1 = 1, 2 = 2, 3 = 4, ...).
namespace Mivotor.Chromeleon.DDK
{
    public enum InstrumentID
    {
        RunContext_InstrumentID_NONE = 0, None = RunContext_InstrumentID_NONE, Undefined = RunContext_InstrumentID_NONE,
        INSTRUMENT_ID_INVALID = -1,
        Instrument1 = 1,
        Instrument2 = 2,
        Instrument3 = 4,
        Instrument4 = 8,
    }
}
