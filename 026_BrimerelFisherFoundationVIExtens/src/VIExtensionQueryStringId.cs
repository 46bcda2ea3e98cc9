namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Indexes XmlDeviceUserControlEventHelper.QueryTemplate, in its order.
    /// </summary>
    internal enum VIExtensionQueryStringId
    {
        DeviceUserControlEvent = 0,
        DeviceUserControlId = 1,
        Property = 2,
        Name = 3,
        Value = 4,
        xml = 5,
        XPath = 6,
    }
}
