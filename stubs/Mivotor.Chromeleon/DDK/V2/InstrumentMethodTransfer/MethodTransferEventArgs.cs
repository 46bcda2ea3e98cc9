// Stand-in for the host kit's arguments of the method transfer events (V2 method transfer): what the host asks a plug-in and what it answers.
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer
{
    public class QueryTranslationCapabilitiesEventArgs : EventArgs
    {
        public string SourceDriverID { get; set; }
        public TranslationCapability Result { get; set; }
    }

    /// <summary>Which target device a source device goes to.</summary>
    public class QueryTargetDeviceEventArgs : EventArgs
    {
        public string SourceDriverID { get; set; }
        public IDevice SourceDevice { get; set; }
        /// <summary>The target method.</summary>
        public IEditMethod EditMethod { get; set; }
        public ModuleMatchLevel MatchLevel { get; set; }
        public string DefaultTargetDevicePath { get; set; }
        /// <summary>Further target devices the source device may go to.</summary>
        public System.Collections.Generic.List<string> MatchingTargetDevicePaths { get; } = new System.Collections.Generic.List<string>();
    }

    /// <summary>The target symbol a source symbol's steps go to; a null path drops them.</summary>
    public class TranslateSymbolEventArgs : EventArgs
    {
        public string SourceDriverID { get; set; }
        public ISymbol SourceSymbol { get; set; }
        /// <summary>The path of the target device the source device is mapped to.</summary>
        public string MappedTargetDevicePath { get; set; }
        public string TargetSymbolPath { get; set; }
    }

    public class CreateDevicePageEventArgs : EventArgs
    {
        public string SourceDriverID { get; set; }
        /// <summary>The plug-in's page (an IInitTransferDevicePage), or null.</summary>
        public Control PageControl { get; set; }
        public WizardPageOrder PageOrder { get; set; }
    }

    public class ExecuteActionEventArgs : EventArgs
    {
        public IMethodTransferAction Action { get; set; }
        /// <summary>The target device's component in the target method.</summary>
        public IEditorComponent Component { get; set; }
    }

    public interface IMethodTransferInfo
    {
        event EventHandler<QueryTranslationCapabilitiesEventArgs> OnQueryTranslationCapabilities;
        event EventHandler<QueryTargetDeviceEventArgs> OnQueryTargetDevice;
        event EventHandler<TranslateSymbolEventArgs> OnTranslateSymbol;
        event EventHandler<CreateDevicePageEventArgs> OnCreateDevicePage;
        event EventHandler<ExecuteActionEventArgs> OnExecuteTransferAction;
    }
}
