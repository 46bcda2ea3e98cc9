// Stand-in for the Vanquish framework's locking support: who holds the lock of a flow unit ("<prefix>.LockedBy"),
// and the manager that tells the main device whether instruments are locked by a remote user.
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.Vanquish.Utils.Modules
{
    public enum LockState
    {
        No = 0,
        Yes = 1,
        RemoteUserLocked = 2,
    }

    public class VanquishModule_LockingSupport : VanquishModule_Base
    {
        private readonly string m_Prefix;
        private Vanquish_PropertyString m_LockedBy;

        public class LockedByEventArgs : EventArgs
        {
            public LockedByEventArgs(string lockedBy)
            {
                LockedBy = lockedBy;
            }

            public string LockedBy { get; private set; }
        }

        public event EventHandler<LockedByEventArgs> LockedByPropertyChanged;

        public VanquishModule_LockingSupport(string prefix, bool demo)
        {
            m_Prefix = prefix;
        }

        public override void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            base.Init(driverInfo, commLink, owner);
            m_LockedBy = new Vanquish_PropertyString(driverInfo.DDK, owner, "LockedBy", "Who holds the lock of the module", AuditLevel.Normal, 64);
            m_LockedBy.InitSymbol(commLink, m_Prefix + ".LockedBy", true);
            m_LockedBy.ValueUpdated += (sender, args) =>
            {
                EventHandler<LockedByEventArgs> handler = LockedByPropertyChanged;
                if (handler != null)
                    handler(this, new LockedByEventArgs(m_LockedBy.Value));
            };
            m_Properties.Add(m_LockedBy);
        }

        /// <summary>Who holds the lock ("" or null: nobody).</summary>
        public string LockedBy { get { return m_LockedBy == null ? null : m_LockedBy.Value; } }

        public void ConnectToLockManager(LockingManager manager)
        {
            manager.Add(this);
        }
    }

    public class LockingManager
    {
        private readonly List<VanquishModule_LockingSupport> m_Supports = new List<VanquishModule_LockingSupport>();

        internal void Add(VanquishModule_LockingSupport support)
        {
            lock (m_Supports)
                m_Supports.Add(support);
        }

        /// <summary>Remote-user locked when a module is locked by someone.</summary>
        public LockState GetLockState()
        {
            lock (m_Supports)
                foreach (VanquishModule_LockingSupport s in m_Supports)
                    if (!string.IsNullOrEmpty(s.LockedBy))
                        return LockState.RemoteUserLocked;
            return LockState.No;
        }

        /// <summary>The lock state of the modules of one instrument (a bit of the instrument map).</summary>
        public LockState GetLockState(int instrument)
        {
            lock (m_Supports)
                foreach (VanquishModule_LockingSupport s in m_Supports)
                    if (!string.IsNullOrEmpty(s.LockedBy) && s.DDKDevice != null && (s.DDKDevice.InstrumentMap & instrument) != 0)
                        return LockState.RemoteUserLocked;
            return LockState.No;
        }
    }
}
