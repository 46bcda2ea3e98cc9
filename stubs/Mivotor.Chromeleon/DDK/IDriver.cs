// Stand-in for the host kit's driver interface (Mivotor.Chromeleon.DDK.IDriver): the calls the host makes on a driver.
namespace Mivotor.Chromeleon.DDK
{
    public interface IDriver
    {
        string Configuration { get; set; }
        void Init(IDDK ddk);
        void Connect();
        void Disconnect();
        void Exit();
    }
}
