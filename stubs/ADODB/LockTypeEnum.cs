// Stand-in for ADODB.LockTypeEnum: the members 011 names.
namespace ADODB
{
    public enum LockTypeEnum
    {
        adLockOptimistic = 3
    }
}
