// Stand-in for the host kit's IInjectHandler: the inject command and the position/volume properties of a sampler.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IInjectHandler
    {
        ICommand InjectCommand { get; }
        IIntProperty PositionProperty { get; }
        IDoubleProperty VolumeProperty { get; }
        /// <summary>Tells the host that the injection the Inject command started is done.</summary>
        void NotifyInjectResponse();
    }
}
