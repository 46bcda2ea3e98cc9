// Stand-in for the host maker's XMLStateMachine: runs a state table that the driver embeds as a manifest resource.
// Table form: <StateTable><State name="S"><Transition event="E" next="S2" action="A"/></State></StateTable>;
// an event a state does not list leaves the state as it is, with the empty action.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Mivotor.StateMachines
{
    public class XMLStateMachine
    {
        private readonly Dictionary<string, KeyValuePair<string, string>> m_Transitions = new Dictionary<string, KeyValuePair<string, string>>();
        private string m_StateTable;

        public XMLStateMachine()
        {
            Action = "";
        }

        /// <summary>Manifest resource name of the table, looked up in the caller's assembly first, then in every loaded one.</summary>
        public string StateTable
        {
            get { return m_StateTable; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Stream stream = Assembly.GetCallingAssembly().GetManifestResourceStream(value);
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    if (stream == null && !assembly.IsDynamic)
                        stream = assembly.GetManifestResourceStream(value);
                if (stream == null)
                    throw new FileNotFoundException("State table not found: " + value);
                XmlDocument table = new XmlDocument();
                using (stream)
                    table.Load(stream);
                m_Transitions.Clear();
                foreach (XmlElement state in table.SelectNodes("/StateTable/State"))
                    foreach (XmlElement transition in state.SelectNodes("Transition"))
                        m_Transitions[Key(state.GetAttribute("name"), transition.GetAttribute("event"))] =
                            new KeyValuePair<string, string>(transition.GetAttribute("next"), transition.GetAttribute("action"));
                m_StateTable = value;
            }
        }

        public string CurrentState { get; set; }

        /// <summary>The state before the last RunEvent.</summary>
        public string PreviouseState { get; private set; }

        /// <summary>The action of the transition the last RunEvent took ("" when none).</summary>
        public string Action { get; private set; }

        public void RunEvent(string eventName)
        {
            PreviouseState = CurrentState;
            KeyValuePair<string, string> transition;
            if (m_Transitions.TryGetValue(Key(CurrentState, eventName), out transition))
            {
                CurrentState = transition.Key;
                Action = transition.Value;
            }
            else
            {
                Action = "";
            }
        }

        private static string Key(string state, string eventName)
        {
            return state + "\n" + eventName;
        }
    }
}
