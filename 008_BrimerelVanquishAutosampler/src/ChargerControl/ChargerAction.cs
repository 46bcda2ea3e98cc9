/*
 * Describes one charger step: either a prepared sampler command package, or an action atom with an
 * optional parameter object. Both kinds carry flags saying what to wait for afterwards. The
 * constructor used fixes the kind, and getters read the values back; nothing can be changed after
 * construction.
 */
using System;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Autosampler.ChargerControl
{
    internal class ChargerAction
    {
        VanquishCommPackage m_cmd;
        ChargerActionAtoms m_atom; 
        object m_atomParams;
        ChargerWaitFlags m_waitFlags;

        internal ChargerAction (VanquishCommPackage cmd, 
                                ChargerWaitFlags waitFlags)
        {
            m_cmd = cmd;
            // A command-based action always reports the atom None, so callers can tell the two
            // kinds apart.
            m_atom = ChargerActionAtoms.None;
            m_atomParams = null;
            m_waitFlags = waitFlags;
        }

        internal ChargerAction(ChargerActionAtoms atom, ChargerWaitFlags waitFlags)
            : this (atom, null, waitFlags)
        {
        }

        internal ChargerAction(ChargerActionAtoms atom, Object atomParams, ChargerWaitFlags waitFlags)
        {
            m_cmd = null;
            m_atom = atom;
            m_atomParams = atomParams;
            m_waitFlags = waitFlags;
        }

        internal bool WaitFor (ChargerWaitFlags flag)
        {
            // The flags are compared bitwise, so this is true as soon as any bit of the queried
            // flag is also stored; a multi-bit query therefore succeeds on a partial match.
            return (((int)flag) & ((int)m_waitFlags)) != 0;
        }

        internal bool Immediate
        {
            get
            {
                // This is an exact equality, not a bit test: any other flag combination makes the
                // action non-immediate.
                return (m_waitFlags == ChargerWaitFlags.NoWait);
            }
        }

        internal bool IsSamplerCommand
        {
            get
            {
                // Only the stored command decides this, so passing a null command gives an action
                // with no command and the atom None.
                return (m_cmd != null);
            }
        }

        internal VanquishCommPackage SamplerCommand
        {
            get
            {
                return (m_cmd);
            }
        }

        internal ChargerActionAtoms ActionAtom
        {
            get
            {
                return (m_atom);
            }
        }

        internal object ChargerActionParameter
        {
            get
            {
                return (m_atomParams);
            }
        }
    }
}
