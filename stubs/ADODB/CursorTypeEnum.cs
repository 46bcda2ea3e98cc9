// Stand-in for ADODB.CursorTypeEnum: the members 011 names.
namespace ADODB
{
    public enum CursorTypeEnum
    {
        adOpenUnspecified = -1
    }
}
