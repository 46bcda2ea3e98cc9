// Stand-in for the host program's SmartX settings nodes: a node of a startup, standby or shutdown settings tree, with its selection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Host.SmartX
{
    /// <summary>
    /// A node is selected by the user's choice, else by its default (true until SetSelectable or
    /// UpdateDefaultSelected says otherwise); it is active, and creates steps, when it and every node
    /// above it are enabled and selected. Also the category and custom dialog nodes.
    /// </summary>
    public class SettingsNode : ISmartXCategoryNode, ISmartXCustomDialogNode
    {
        private readonly NodeCollection m_Children;
        private readonly ConstraintError m_Error = new ConstraintError();
        private bool m_Enabled = true;
        private bool m_DefaultSelected = true;
        private bool? m_UserSelected;
        private bool m_WasActive = true;
        private bool m_WasSelected = true;

        public SettingsNode(string settingsId, string displayName, IBaseMethod baseMethod)
        {
            SettingsID = settingsId;
            DisplayName = displayName;
            BaseMethod = baseMethod;
            m_Children = new NodeCollection(this);
        }

        public event EventHandler<SmartXUpdateValueArgs> OnUpdateSelected;
        public event EventHandler EnabledChanged;
        public event EventHandler SelectedChanged;
        public event EventHandler ActiveChanged;
        /// <summary>This host opens no custom dialog, so it never raises these two.</summary>
        public event EventHandler LaunchCustomDialog { add { } remove { } }
        public event HandledEventHandler ResetToDefault { add { } remove { } }

        public string SettingsID { get; private set; }
        public string DisplayName { get; set; }
        public string HelpText { get; set; }
        public bool IsAdvancedSetting { get; set; }
        public string CompatibilitySettingsID { get; set; }
        public IBaseMethod BaseMethod { get; private set; }
        public SettingsNode Parent { get; internal set; }
        public ISmartXSettingsNodeCollection Children { get { return m_Children; } }
        public IEnumerable<SettingsNode> ChildNodes { get { return m_Children.Nodes; } }
        public bool Selectable { get; private set; }
        public bool DefaultSelected { get { return m_DefaultSelected; } }
        public bool Selected { get { return m_UserSelected ?? m_DefaultSelected; } }
        public bool Active { get { return m_Enabled && Selected && (Parent == null || Parent.Active); } }
        public virtual bool CanCreateSteps { get { return Active; } }
        public IConstraintError Error { get { return m_Error; } }
        public ConstraintError ErrorText { get { return m_Error; } }
        public string XmlCustomData { get; set; }
        public bool CustomDataModified { get { return XmlCustomData != null; } }

        public bool Enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                EnabledChanged?.Invoke(this, EventArgs.Empty);
                Changed();
            }
        }

        public void SetSelectable(bool defaultIsSelected)
        {
            Selectable = true;
            m_DefaultSelected = defaultIsSelected;
            Changed();
        }

        public void UpdateDefaultSelected(bool selected)
        {
            m_DefaultSelected = selected;
            Changed();
        }

        /// <summary>The user's choice (null: back to the default).</summary>
        public void Select(bool? selected)
        {
            m_UserSelected = selected;
            Changed();
        }

        public void EnableErrorHandling()
        {
        }

        /// <summary>Asks the plug-in for the default selection.</summary>
        public void RaiseUpdateSelected()
        {
            OnUpdateSelected?.Invoke(this, new SmartXUpdateValueArgs());
        }

        /// <summary>Fires SelectedChanged and ActiveChanged on every node of the tree whose state changed.</summary>
        protected void Changed()
        {
            var root = this;
            while (root.Parent != null)
                root = root.Parent;
            root.Notify();
        }

        private void Notify()
        {
            if (m_WasSelected != Selected)
            {
                m_WasSelected = Selected;
                SelectedChanged?.Invoke(this, EventArgs.Empty);
            }
            if (m_WasActive != Active)
            {
                m_WasActive = Active;
                ActiveChanged?.Invoke(this, EventArgs.Empty);
            }
            foreach (var child in m_Children.Nodes.ToList())
                child.Notify();
        }

        /// <summary>This node and all below it, parents first.</summary>
        public IEnumerable<SettingsNode> Walk()
        {
            yield return this;
            foreach (var child in m_Children.Nodes.ToList())
                foreach (var node in child.Walk())
                    yield return node;
        }

        public virtual string Describe()
        {
            return DisplayName + " [" + SettingsID + "]" + (Selectable ? (Selected ? " (x)" : " ( )") : "") + (Active ? "" : " inactive")
                + (m_Error.HasError ? "  error: " + m_Error.Message : "");
        }

        private class NodeCollection : ISmartXSettingsNodeCollection
        {
            private readonly SettingsNode m_Owner;
            private readonly List<SettingsNode> m_Nodes = new List<SettingsNode>();

            public NodeCollection(SettingsNode owner)
            {
                m_Owner = owner;
            }

            public IEnumerable<SettingsNode> Nodes { get { return m_Nodes; } }
            public int Count { get { return m_Nodes.Count; } }

            /// <summary>A node stands in one place of a tree: added elsewhere, it leaves its old parent.</summary>
            public void Add(ISmartXSettingsNode item)
            {
                var node = (SettingsNode)item;
                if (node.Parent != null)
                    node.Parent.m_Children.m_Nodes.Remove(node);
                node.Parent = m_Owner;
                m_Nodes.Add(node);
                m_Owner.Changed();
            }

            public int IndexOf(ISmartXSettingsNode item)
            {
                return m_Nodes.IndexOf(item as SettingsNode);
            }

            public IEnumerator<ISmartXSettingsNode> GetEnumerator()
            {
                return m_Nodes.Cast<ISmartXSettingsNode>().GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
