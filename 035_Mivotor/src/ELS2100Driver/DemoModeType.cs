/*
 * Demo modes: off (0), read (1) and write (2); the only public enum here.
 */
namespace Mivotor.ELS2100Driver
{
    public enum DemoModeType : int
    {
        DemoModeOff = 0,
        DemoModeRead = 1,
        DemoModeWrite = 2,
    }
}
