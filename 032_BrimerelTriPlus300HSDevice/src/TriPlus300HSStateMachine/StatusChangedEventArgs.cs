/*
 * Event data wrapping one TriPlus300HSStatusParameters instance, stored as given, so holders can
 * still change its settable properties.
 */
using System;

namespace Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine
{
    public class StatusChangedEventArgs : EventArgs
    {
        public StatusChangedEventArgs(TriPlus300HSStatusParameters statusParameters)
        {
            this.StatusParameters = statusParameters;
        }

        public TriPlus300HSStatusParameters StatusParameters { get; private set; }
    }
}
