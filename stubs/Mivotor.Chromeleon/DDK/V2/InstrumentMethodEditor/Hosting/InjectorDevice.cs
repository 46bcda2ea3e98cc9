// Stand-in for the host program's injector device (V2 editor): a sampler's injector in the instrument system and whether the method uses it.
using System;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class InjectorDevice : IInjectorDevice
    {
        private readonly EditorPlugIn m_Editor;
        private bool m_Selected = true;

        internal InjectorDevice(EditorPlugIn editor, ISymbol symbol)
        {
            m_Editor = editor;
            Symbol = symbol;
        }

        public ISymbol Symbol { get; private set; }
        public event EventHandler<DeviceSelectionChangeArgs> OnApplyDeviceSelection;

        /// <summary>The user's choice: applied to the injector, then told to the system's injectors.</summary>
        public bool Selected
        {
            get { return m_Selected; }
            set
            {
                if (m_Selected == value)
                    return;
                m_Selected = value;
                OnApplyDeviceSelection?.Invoke(this, new DeviceSelectionChangeArgs(true));
                m_Editor.ApplyInjectorSelection(this);
            }
        }
    }
}
