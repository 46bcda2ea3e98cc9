namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    /// <summary>
    /// A settings node holding a value of its own type (not a device property), made by
    /// ISmartXSettings.CreateParameterNode.
    /// </summary>
    public interface ISmartXParameterNode : ISmartXValueNode
    {
    }
}
