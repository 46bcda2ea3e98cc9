/*
 * Abstract base that ties one device to a shutdown parent node and a standby parent node. The
 * first constructor takes both nodes from the caller and rejects nulls. The second registers the
 * device under a category in both settings trees. When given an enable function, it also
 * re-applies that function's result as the default selection whenever either node raises
 * OnUpdateSelected. Subclasses add their content in CreateComponents, which neither constructor
 * calls.
 */
using System;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents
{
    public abstract class ShutdownStandbyDeviceBase : ShutdownStandbyComponentBase
    {
        public ISymbol DeviceSymbol { get; private set; }
        public ISmartXSettingsNode ShutdownParentNode { get; set; }
        public ISmartXSettingsNode StandbyParentNode { get; set; }
        /// <summary>
        /// Null means default selection is never updated from device state.
        /// </summary>
        private Func<bool> m_IsDeviceEnabledFunc;

        public ShutdownStandbyDeviceBase(ISmartXPlugIn plugIn,
                                    ISymbol deviceSymbol,
                                    ISmartXSettingsNode shutdownParentSettingsNode,
                                    ISmartXSettingsNode standbyParentSettingsNode): base (plugIn)
        {
            if (deviceSymbol == null)
                throw new ArgumentNullException("deviceSymbol");
            if (shutdownParentSettingsNode == null)
                throw new ArgumentNullException("shutdownParentSettingsNode");
            if (standbyParentSettingsNode == null)
                throw new ArgumentNullException("standbyParentSettingsNode");

            m_IsDeviceEnabledFunc = null;
            this.DeviceSymbol = deviceSymbol;
            this.ShutdownParentNode = shutdownParentSettingsNode;
            this.StandbyParentNode = standbyParentSettingsNode;
            this.DeviceSymbol = deviceSymbol;
        }

        /// <summary>
        /// The nodes here come from RegisterDevice rather than the caller, and no argument is
        /// null-checked.
        /// </summary>
        public ShutdownStandbyDeviceBase(ISmartXPlugIn plugIn,
                                         ISymbol deviceSymbol,
                                         DeviceCategory category,
                                         Func<bool>isDeviceEnabledFunc)
            :base(plugIn)
        {
            m_IsDeviceEnabledFunc = isDeviceEnabledFunc;
            this.DeviceSymbol = deviceSymbol;
            this.ShutdownParentNode = this.ShutdownSettings.RegisterDevice(category, deviceSymbol);
            this.StandbyParentNode = this.StandbySettings.RegisterDevice(category, deviceSymbol);
            // Handlers are attached only when an enable function exists, so the null checks in
            // them are a second guard.
            if (m_IsDeviceEnabledFunc != null)
            {
                this.ShutdownParentNode.OnUpdateSelected += ShutdownDeviceNode_OnUpdateSelected;
                this.StandbyParentNode.OnUpdateSelected += StandbyDeviceNode_OnUpdateSelected;
            }
        }

        public abstract void CreateComponents();

        private void StandbyDeviceNode_OnUpdateSelected(object sender, SmartXUpdateValueArgs e)
        {
            if (m_IsDeviceEnabledFunc == null)
                return;
            // The parent node properties have public setters, so they may have been set to null
            // after construction.
            if (this.StandbyParentNode != null)
                this.StandbyParentNode.UpdateDefaultSelected(m_IsDeviceEnabledFunc());
        }

        private void ShutdownDeviceNode_OnUpdateSelected(object sender, SmartXUpdateValueArgs e)
        {
            if (m_IsDeviceEnabledFunc == null)
                return;
            if (this.ShutdownParentNode != null)
                this.ShutdownParentNode.UpdateDefaultSelected(m_IsDeviceEnabledFunc());
        }
    }
}
