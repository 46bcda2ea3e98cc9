namespace Brimerel.Drivers.Libraries.Dispatcher
{
    /// <summary>
    /// Signature of methods able to be used by the request.
    /// </summary>
    /// <param name="args">Array of objects that are the parameters of the request.</param>
    /// <returns>The result if any.</returns>
    public delegate object DispatcherRequest(params object[] args);
}
