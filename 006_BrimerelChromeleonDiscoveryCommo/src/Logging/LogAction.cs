namespace Brimerel.Chromeleon.Discovery.Common.Logging
{
    /// <summary>
    /// Represents discovery action that needs to be logged
    /// </summary>
    public enum LogAction
    {
        /// <summary>
        /// Unknown action. If logged, this should be considered a bug or developer mistake
        /// </summary>
        UnknownAction = 0,

        /// <summary>
        /// Chromeleon client start
        /// </summary>
        CmConsoleStart = 1,

        /// <summary>
        /// Chromeleon client stop
        /// </summary>
        CmConsoleStop = 2,

        #region DOMAIN DISCOVERY
        /// <summary>
        /// Cannot connect to proxy server
        /// </summary>
        ConnectionFailedClientProxy = 10,

        /// <summary>
        /// Proxy server cannot connect to domain controller
        /// </summary>
        ConnectionFailedProxyDomainController = 11,

        /// <summary>
        /// New system published to discovery network by client
        /// </summary>
        DomainResourceNewPublishedClient = 30,

        /// <summary>
        /// New system published to discovery network by proxy server
        /// </summary>
        DomainResourceNewPublishedProxyServer = 31,

        /// <summary>
        /// New system published to discovery network received by client
        /// </summary>
        DomainResourceNewPublishReceivedClient = 32,

        /// <summary>
        /// New system published to discovery network received by proxy server
        /// </summary>
        DomainResourceNewPublishReceivedProxyServer = 33,

        /// <summary>
        /// New system published to discovery network received by domain controller
        /// </summary>
        DomainResourceNewPublishReceivedDomainController = 34,

        /// <summary>
        /// Existing system unpublished from discovery network by client
        /// </summary>
        DomainResourceExistingUnpublishedClient = 41,

        /// <summary>
        /// Existing system unpublished from discovery network by proxy server
        /// </summary>
        DomainResourceExistingUnpublishedProxyServer = 42,

        /// <summary>
        /// Existing system unpublished from discovery network received by client
        /// </summary>
        DomainResourceExistingUnpublishReceivedClient = 43,

        /// <summary>
        /// Existing system unpublished from discovery network received by proxy server
        /// </summary>
        DomainResourceExistingUnpublishReceivedProxyServer = 44,

        /// <summary>
        /// Existing system unpublished from discovery network received by domain controller
        /// </summary>
        DomainResourceExistingUnpublishReceivedDomainController = 45,
        #endregion
    }
}
