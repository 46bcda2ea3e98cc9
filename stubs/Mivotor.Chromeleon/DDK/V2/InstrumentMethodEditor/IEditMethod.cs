// Stand-in for the host kit's edited instrument method (V2).
using System;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IEditMethod
    {
        /// <summary>True while the method is open in the editor's pages.</summary>
        bool IsDeviceViewSessionOpen { get; }
        EditMode Mode { get; }
        /// <summary>The root of the instrument's symbols: its devices and the instrument's own commands (e.g. Wait).</summary>
        ISymbol SymbolTable { get; }
        /// <summary>The time step of the timed program at that time, made when missing.</summary>
        ITimeStep GetOrCreateTimeStep(MethodTime time);
        /// <summary>A step of the command that the method keeps at the given place of the stage.</summary>
        ISymbolStep CreateStepLink(ICommand command, IEditorComponent component, SeparationMethodStage stage, StepLinkPosition position);
        /// <summary>The property's value in the first time step of the stage, kept for the component.</summary>
        IStepLink CreateStepLink(INumericProperty property, IEditorComponent component, SeparationMethodStage stage);
        /// <summary>Makes data types for values a page edits.</summary>
        IChromeleonTypes ChromeleonTypes { get; }
        /// <summary>A new step for the symbol, not yet in any time step.</summary>
        ISymbolStep CreateStep(ISymbol symbol, IEditorComponent component);
        /// <summary>Links a control's property to its step in the stage (see IStepLink).</summary>
        IMethodStages Stages { get; }
        IMethodQueries Queries { get; }
        /// <summary>The plug-ins' own data stored in the method.</summary>
        DataBlocks.IPlugInDataBlockCollection PlugInDataBlocks { get; }
        /// <summary>True when the method has changes not yet saved.</summary>
        bool Modified { get; }
        void SetModified();
        /// <summary>Raised when the method is about to be saved: handlers add their errors and warnings.</summary>
        event System.EventHandler<MethodValidationArgs> MethodValidationEvent;
    }
}
