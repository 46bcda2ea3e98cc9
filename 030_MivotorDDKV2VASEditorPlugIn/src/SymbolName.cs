/*
 * Collects symbol name strings as compile-time constants, so each name is written in one place for
 * the plug-in's code to share.
 */
namespace Mivotor.DDK.V2.VAS.EditorPlugIn
{
    internal static class SymbolName
    {
        public const string TempCtrl = "TempCtrl";
        /// <summary>
        /// Unlike the other constants, Temperature holds a dotted path made of a group name and its
        /// Nominal member, not a single name, while TempCtrl holds a bare name.
        /// </summary>
        public const string Temperature = "Temperature.Nominal";
        public const string Ready = "Ready";
        public const string Inject = "Inject";
        public const string InjectMode = "InjectMode";
        public const string UDP_Begin = "UDP_Begin";
        public const string UDP_End = "UDP_End";
        public const string UDP_Execute = "UDP_Execute";
        public const string Wait = "Wait";
        public const string Hold = "Hold";
        public const string Infinite = "Infinite";
        public const string ModelNo = "ModelNo";
        public const string IdleVolume = "IdleVolume";
        public const string DefaultIdleVolumeDriver = "DefaultIdleVolumeDriver";
        public const string UsedAsExtensionValve = "UsedAsExtensionValve";
        public const string CurrentPosition = "CurrentPosition";
        public const string ExtensionKitVolume = "ExtensionKitVolume";
        public const string PrepareThisInjection = "PrepareThisInjection";
        public const string PrepareNextInjection = "PrepareNextInjection";
    }
}
