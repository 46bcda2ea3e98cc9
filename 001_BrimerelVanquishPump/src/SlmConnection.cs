using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Symbols;
using System.Linq;
using System.Xml;
using CmHelpers;
using Brimerel.Vanquish.Pump.Properties;
using Brimerel.Vanquish.Utils;
using Mivotor.Chromeleon.DDK;
using PhysUnitEnum = CmHelpers.UnitConversion.PhysUnitEnum;

namespace Brimerel.Vanquish.Pump
{
    // this class provides the connection to the SLM Device. It observes the Call
    // back changes for slm channels.
    // will be used by pump ddk and should be added as member there
    internal class SlmConnection
    {
        public delegate void ChannelMappingChangeDelegate(ChannelMappingChangedEventArgs args);

        public delegate void SolventLevelChangeDelegate(SolventLevelChangedEventArgs args);

        public delegate void WarningLimitChangeDelegate(WarningLimitChangedEventArgs args);

        public delegate void ErrorLimitChangeDelegate(ErrorLimitChangedEventArgs args);

        public delegate void BottleUnconfirmedChangedDelegate(BottleUnconfirmedChangedEventArgs args);
        
        // fired when mapping changed. mapping changes also when a new slm system comes up at third party side
        public event ChannelMappingChangeDelegate ChannelMappingChanged;

        // fired when solvent level of one pump channel changed
        public event SolventLevelChangeDelegate SolventLevelChanged;

        // fired when warning limit of one pump channel changed
        public event WarningLimitChangeDelegate WarningLimitChanged;

        // fired when error limit of one pump channel changed
        public event ErrorLimitChangeDelegate ErrorLimitChanged;

        /// <summary>
        /// Fired when the unconfirmed bottle change state of one pump channel changes.
        /// </summary>
        public event BottleUnconfirmedChangedDelegate BottleUnconfirmedChanged;

        /// <summary>
        /// Holds its own copy of the mapping, keyed by pump channel symbol, with the slm channel as
        /// value.
        /// </summary>
        internal class ChannelMappingChangedEventArgs : EventArgs
        {
            // the dictionary contains for each pump channel the slm channel according to the mapping
            // if a pump symbol is not mapped to SLM then the dictionary does not include any entry
            internal Dictionary<string, string> ChannelMapping { get; set; }

            /// <summary>
            /// Copies each entry so that the caller's dictionary can change after the event is
            /// created.
            /// </summary>
            internal ChannelMappingChangedEventArgs(Dictionary<string, string> mapping)
            {
                ChannelMapping = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> pair in mapping)
                {
                    ChannelMapping[pair.Key] = pair.Value;
                }
            }
        }

        internal class SolventLevelChangedEventArgs : EventArgs
        {
            // the pump channel symbol for which the solvent level is changed
            internal string PumpChannel { get; private set; }

            // the slm channel of the pump channel
            internal string SlmChannel { get; private set; }


            // the solvent level of the solvent in the bottle
            internal double? SolventLevel { get; private set; }

            internal SolventLevelChangedEventArgs(string pumpChannel, string slmChannel, double? solventLevel)
            {
                PumpChannel = pumpChannel;
                SlmChannel = slmChannel;
                SolventLevel = solventLevel;
            }
        }

        internal class WarningLimitChangedEventArgs : EventArgs
        {
            // the pump channel symbol for which the warning limit is changed
            internal string PumpChannel { get; private set; }

            // the slm channel of the pump channel
            internal string SlmChannel { get; private set; }


            // the warning limit of the level in the bottle
            internal double? WarningLimit { get; private set; }

            internal WarningLimitChangedEventArgs(string pumpChannel, string slmChannel, double? warningLimit)
            {
                PumpChannel = pumpChannel;
                SlmChannel = slmChannel;
                WarningLimit = warningLimit;
            }
        }

        internal class ErrorLimitChangedEventArgs : EventArgs
        {
            // the pump channel symbol for which the error limit is changed
            internal string PumpChannel { get; private set; }

            // the slm channel of the pump channel
            internal string SlmChannel { get; private set; }


            // the error limit of the level in the bottle
            internal double? ErrorLimit { get; private set; }

            internal ErrorLimitChangedEventArgs(string pumpChannel, string slmChannel, double? errorLimit)
            {
                PumpChannel = pumpChannel;
                SlmChannel = slmChannel;
                ErrorLimit = errorLimit;
            }
        }

        /// <summary>
        /// Carries the unconfirmed state converted to a bool. See the constructor for the
        /// conversion rule.
        /// </summary>
        internal class BottleUnconfirmedChangedEventArgs : EventArgs
        {
            // the pump channel symbol for which the bottle change state is changed
            internal string PumpChannel { get; private set; }

            // the slm channel of the pump channel
            internal string SlmChannel { get; private set; }


            // indicates whether the bottle change is unconfirmed
            internal bool BottleChangeUnconfirmed { get; private set; }

            internal BottleUnconfirmedChangedEventArgs(string pumpChannel, string slmChannel, double? bottleChangeUnconfirmed)
            {
                PumpChannel = pumpChannel;
                SlmChannel = slmChannel;
                // Only a value of exactly 1 means unconfirmed. Null and any other number give
                // false.
                BottleChangeUnconfirmed = bottleChangeUnconfirmed == 1;
            }
        }

        private readonly object m_Lock = new object();

       
        // indicates a not configured channel
        internal static string NotUsed = "NotUsed";



        // reference to the _driver (VanquishPump_DriverInfo)
        private readonly IVanquishPump_DriverInfo m_Driver;

        // reference to the property observer
        private readonly PropertyObserver m_Observer;

        // the instrument id for subscription
        private readonly InstrumentID m_instrumentId;

        // the complete slm source list for call back. This IList must be protected by lock
        private IList<string> m_slmSources;

        // the current slm mapping for each pump channel. This list must be protected by lock
        // each entry of this list is a pair of pump channel symbol and slm channel.
        // if a pump symbol is not mapped with SLM then the entry is not contained in this list.
        private Dictionary<string,string> m_PumpSlmChannelMapping;

        // indicates whether the mapping has been changed and the mapping event must be sent. This var must be protected by lock
        private bool m_mappingHasBeenChanged;

        // collects the solvent level for each slm channel. The event contain the mapping that will never changed once the event was sent
        // this list must be protected by lock
        private Dictionary<string,double?> m_SlmSolventLevels;

        // collects the warning limit for each slm channel. The event contain the mapping that will never changed once the event was sent
        // this list must be protected by lock
        private Dictionary<string,double?> m_SlmWarningLimit;

        // collects the error limit for each slm channel. The event contain the mapping that will never changed once the event was sent
        // this list must be protected by lock
        private Dictionary<string,double?> m_SlmErrorLimit;

        // collects the Bottle change unconfirmed for each slm channel. The event contain the mapping that will never changed once the event was sent
        // this list must be protected by lock
        private Dictionary<string,double?> m_SlmBottleChangeUnconfirmed;

        private const string SystemDevice = "System";
        private const string TotalFluidics = "TotalFluidics";
        private const string PumpChannel = "PumpChannel";
        private const string FluidLevel = "FluidLevel";
        private const string WarningLimitInLiter = "FluidLevel.Warning";
        private const string ErrorLimitInLiter = "FluidLevel.Limit";
        private const string BottleChangeUnconfirmed = "BottleChangeUnconfirmed";
        /// <summary>
        /// Tolerance in liters, used after unit conversion.
        /// </summary>
        private const double EpsilonFluidicLevel = 0.000001;

        /// <summary>
        /// Only the fluidics is subscribed here. The per-channel subscriptions follow from
        /// CallbackTotalFluidics.
        /// </summary>
        public SlmConnection(IVanquishPump_DriverInfo driver, InstrumentID instrument)
        {
            m_Driver = driver;
            m_instrumentId = instrument;
            m_PumpSlmChannelMapping = new Dictionary<string, string>();
            m_SlmSolventLevels = new Dictionary<string, double?>();
            m_SlmWarningLimit = new Dictionary<string, double?>();
            m_SlmErrorLimit = new Dictionary<string, double?>();
            m_SlmBottleChangeUnconfirmed = new Dictionary<string, double?>();
            // Starts as true so that the first FireMappingChangeEvent call sends the mapping even
            // when it is still empty.
            m_mappingHasBeenChanged = true;
            // get property service
            m_Observer = m_Driver.PropertyObserverInstance;
            // subscribe for fluidics
            m_Observer.Subscribe(m_instrumentId, SystemDevice, TotalFluidics, new TimeSpan(0, 0, 10),
                                 CallbackTotalFluidics);
        }

        // this Callback will be informed when SLM source changed. It subscribes all the pump channels
        // for all the SLM existing in the fluidics
        private void CallbackTotalFluidics(PropertyValueChangedEventArgs args)
        {
            // every time the callback is called it indicates that something was changed
            // but first check if in the fluidics something has really changed for the pump
            
            // in case of error do nothing (the _driver will be informed in callback function
            if (!args.Found)
            {
                // A failed fluidics read keeps the current sources and subscriptions.
                return;
            }
            bool sourceChanged = false;
            // The XML is parsed outside the lock. Only the comparison with the stored list needs
            // it.
            List<String> newSources = GetSlmSources(args.Value);
            lock (m_Lock)
            {
                // if nothing exist fill it with new values
                if (m_slmSources == null)
                {
                    sourceChanged = true;
                }
                else if (newSources.Count != m_slmSources.Count)
                {
                    sourceChanged = true;
                }
                else
                {
                    foreach (string curSource in m_slmSources)
                    {
                        if (!newSources.Contains(curSource))
                        {
                            sourceChanged = true;
                            break;
                        }
                    }
                }
            }

            // nothing changed => return
            if (!sourceChanged)
            {
                return;
            }

            // so we subscribe all the devices with pump channel. If we do this subscription
            // then we also have for all slm channels a corresponding value. We use this answer
            // to create the mapping  
            // first lock and delete all entries
            lock (m_Lock)
            {
                // The old mapping is discarded. It is rebuilt as CallbackPumpChannel answers
                // arrive for the new sources.
                m_slmSources = newSources;
                m_mappingHasBeenChanged = true;
                m_PumpSlmChannelMapping.Clear();
                m_SlmSolventLevels.Clear();
                // unsubscribe all pump channels, just in case if this was done before
                m_Observer.UnSubscribe(CallbackPumpChannel);
                m_Observer.UnSubscribe(CallbackSolventLevel);
                m_Observer.UnSubscribe(CallbackWarningLimit);
                m_Observer.UnSubscribe(CallbackErrorLimit);
                m_Observer.UnSubscribe(CallbackBottleChangeUnconfirmed);

                // now fill it with new list
                foreach (string curSlm in newSources)
                {
                    // subscribe pump channel to get the mapping for this SLM
                    m_Observer.Subscribe(m_instrumentId, curSlm, PumpChannel, new TimeSpan(0, 0, 10), CallbackPumpChannel);
                    // subscribe for solvent level
                    m_Observer.Subscribe(m_instrumentId, curSlm, FluidLevel, new TimeSpan(0, 0, 1), CallbackSolventLevel);
                    // subscribe for warning limit
                    m_Observer.Subscribe(m_instrumentId, curSlm, WarningLimitInLiter, new TimeSpan(0, 0, 1), CallbackWarningLimit);
                    // subscribe for error limit
                    m_Observer.Subscribe(m_instrumentId, curSlm, ErrorLimitInLiter, new TimeSpan(0, 0, 1), CallbackErrorLimit);
                    // subscribe for unconfirmed bottle change
                    m_Observer.Subscribe(m_instrumentId, curSlm, BottleChangeUnconfirmed, new TimeSpan(0, 0, 1), CallbackBottleChangeUnconfirmed);
                }
            }

            // now fire the mapping change event. The fire function takes care that it
            // will be fired only if somebody subscribe this event
            FireMappingChangeEvent();
        }

        // this function will be called in case of changes in the channel mapping for pump channel
        private void CallbackPumpChannel(PropertyValueChangedEventArgs args)
        {
            // if error occurs, then we do nothing. The error will be bubbled to the _driver
            // in callback function. 
            if (args.Found)
            {
                // get the slm channel from the device path
                string slmChannel = args.DevicePath;
                // A pump channel property can list several pump channels, separated by any of
                // these characters, and all of them are mapped to the same slm channel.
                char[] separator = new char[] { ' ', ',', ';', '/', '\\' };
                string[] pumpChannels = args.Value.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                if (pumpChannels.Length == 0)
                {
                    pumpChannels = new string[] { string.Empty };
                }
                lock (m_Lock)
                {
                    // pump channels no longer listed for this slm channel are set to NotUsed
                    List<String> droppedPumpChannels = m_PumpSlmChannelMapping
                        .Where(pair => pair.Value == slmChannel && !pumpChannels.Contains(pair.Key))
                        .Select(pair => pair.Key).ToList();
                    foreach (string droppedChannel in droppedPumpChannels)
                    {
                        m_PumpSlmChannelMapping[droppedChannel] = NotUsed;
                        m_mappingHasBeenChanged = true;
                    }
                    foreach (string pumpChannel in pumpChannels)
                    {
                        // empty string stands for the case that the slm channel is not mapped with PUMP
                        if (string.IsNullOrEmpty(pumpChannel))
                        {
                            // in this case we have to clear all the dictionary entries that
                            // contain the SLM Channel
                            List<String> removePumpChannels = new List<String>();
                            foreach(KeyValuePair<string,string> pair in m_PumpSlmChannelMapping)
                            {
                                if (pair.Value == slmChannel)
                                {
                                    removePumpChannels.Add(pair.Key);
                                }
                            }
                            // Keys are collected first and changed afterwards because changing a
                            // Dictionary while enumerating it throws InvalidOperationException.
                            // The pump channel is kept with the value NotUsed rather than dropped,
                            // so subscribers see it as not configured.
                            foreach(string removeChannel in removePumpChannels)
                            {
                                m_PumpSlmChannelMapping.Remove(removeChannel);
                                m_PumpSlmChannelMapping.Add(removeChannel, NotUsed);
                            }
                            m_mappingHasBeenChanged = true;
                        }
                        // here the mapping has been changed
                        // we remove the current entry with the same Pump channel
                        // if exists and insert the new one
                        else if (!m_PumpSlmChannelMapping.ContainsKey(pumpChannel) ||
                                 m_PumpSlmChannelMapping[pumpChannel] != slmChannel)
                        {
                            // This either adds the pump channel or moves it from its previous slm
                            // channel.
                            m_PumpSlmChannelMapping[pumpChannel] = slmChannel;
                            m_mappingHasBeenChanged = true;
                        }
                    }
                }
                // now fire the mapping change event. The fire function takes care that it
                // will be fired only if somebody subscribe this event
                FireMappingChangeEvent();
                // now also fire solvent level change events
                FireSolventLevelChangeEvent(slmChannel);
                // also fire warning level change events
                FireWarningLimitChangeEvent(slmChannel);
                // also fire error level change events
                FireErrorLimitChangeEvent(slmChannel);
                // also fire unconfirmed bottle change events
                FireBottleUnconfirmedChangedEvent(slmChannel);
            }
        }

        // this function will be called in case of changes in the solvent level of SLM channel
        private void CallbackSolventLevel(PropertyValueChangedEventArgs args)
        {
            bool changed = UpdateSLMChannelValueDictionary(args, m_SlmSolventLevels, PhysUnitEnum.LITER);
            if (changed)
            {
                FireSolventLevelChangeEvent(args.DevicePath);
            }
        }

        // this function will be called in case of changes in the warning limit of SLM channel
        private void CallbackWarningLimit(PropertyValueChangedEventArgs args)
        {
            bool changed = UpdateSLMChannelValueDictionary(args, m_SlmWarningLimit, PhysUnitEnum.LITER);
            if (changed)
            {
                FireWarningLimitChangeEvent(args.DevicePath);
            }
        }

        // this function will be called in case of changes in the error limit of SLM channel
        private void CallbackErrorLimit(PropertyValueChangedEventArgs args)
        {
            bool changed = UpdateSLMChannelValueDictionary(args, m_SlmErrorLimit, PhysUnitEnum.LITER);
            if (changed)
            {
                FireErrorLimitChangeEvent(args.DevicePath);
            }
        }

        // this function will be called in case of changes in the bottle unconfirmed of SLM channel
        private void CallbackBottleChangeUnconfirmed(PropertyValueChangedEventArgs args)
        {
            bool changed = UpdateSLMChannelValueDictionary(args, m_SlmBottleChangeUnconfirmed, PhysUnitEnum.QUANTITY);
            if (changed)
            {
                FireBottleUnconfirmedChangedEvent(args.DevicePath);
            }
        }

        /// <summary>
        /// Stores the reading for args.DevicePath in the given dictionary and returns true only
        /// when the stored value changed.
        /// </summary>
        private bool UpdateSLMChannelValueDictionary(PropertyValueChangedEventArgs args,
            Dictionary<string, double?> slmChannelValue, PhysUnitEnum UnitToConvertTo)
        {
            bool changed = false;
            // in case of error set the value in the dictionary to null
            lock (m_Lock)
            {
                double newValue;
                if (args.Found &&  double.TryParse(args.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out newValue))
                {
                    // Level and limit readings are converted from the unit reported with the value
                    // to liters. The bottle flag is a plain count and is stored unconverted.
                    if (UnitToConvertTo != PhysUnitEnum.QUANTITY)
                    {
                        PhysUnitEnum originalUnit = args.Unit.PhysUnitFindName();
                        newValue = UnitConversionEx.PhysUnitConvert(originalUnit, UnitToConvertTo, newValue);
                    }
                    if (slmChannelValue.ContainsKey(args.DevicePath))
                    {
                        // A null stored value always counts as a change. Otherwise values closer
                        // than EpsilonFluidicLevel count as equal. For example, 2.0000004 l
                        // against 2.0 l raises no event.
                        if (slmChannelValue[args.DevicePath] != null &&
                            IsFluidLevelNearlyEqual(newValue, (double)(slmChannelValue[args.DevicePath])))
                        {
                            return false;
                        }
                    }
                    slmChannelValue[args.DevicePath] = newValue;
                    changed = true;
                }
                else if (!slmChannelValue.ContainsKey(args.DevicePath) ||
                         slmChannelValue[args.DevicePath] != null)
                {
                    slmChannelValue[args.DevicePath] = null;
                    changed = true;
                }
            }
            return changed;
        }

        // fires the mapping change event if needed
        private void FireMappingChangeEvent()
        {
            // in case no one has registered for this event, then
            // we don't have to create event fields
            if (!m_mappingHasBeenChanged || ChannelMappingChanged == null)
            {
                return;
            }
            ChannelMappingChangedEventArgs args;
            lock (m_Lock)
            {
                // The mapping is copied inside the lock, so later changes to
                // m_PumpSlmChannelMapping do not reach args that have already been handed out.
                args = new ChannelMappingChangedEventArgs(m_PumpSlmChannelMapping);
                m_mappingHasBeenChanged = false;
            }
            // Handlers run after the lock is released, so a handler can call back into this class
            // without waiting on m_Lock.
            ChannelMappingChanged.Invoke(args);
        }

        // fires the solvent level change event if needed
        private void FireSolventLevelChangeEvent(string slmChannel)
        {
            if (SolventLevelChanged == null)
            {
                return;
            }
            // Args are built under the lock and raised after it is released, for the same reason
            // as in FireMappingChangeEvent.
            List<SolventLevelChangedEventArgs> eventList = new List<SolventLevelChangedEventArgs>();
            lock (m_Lock)
            {
                // only if a solvent level exists for this channel
                if (m_SlmSolventLevels.ContainsKey(slmChannel))
                {
                    // Several pump channels can share one slm channel, and each of them gets its
                    // own event.
                    foreach (KeyValuePair<string, string> curPair in m_PumpSlmChannelMapping)
                    {
                        if (curPair.Value == slmChannel)
                        {
                            // create an own args class to avoid dispose issues
                            eventList.Add(new SolventLevelChangedEventArgs(curPair.Key, slmChannel, m_SlmSolventLevels[slmChannel]));
                        }
                    }
                }
            }
            foreach (var curArgs in eventList)
            {
                SolventLevelChanged.Invoke(curArgs);
            }            
        }

        // fires the warning limit change event if needed
        private void FireWarningLimitChangeEvent(string slmChannel)
        {
            if (WarningLimitChanged == null)
            {
                return;
            }
            List<WarningLimitChangedEventArgs> eventList = new List<WarningLimitChangedEventArgs>();
            lock (m_Lock)
            {
                if (m_SlmWarningLimit.ContainsKey(slmChannel))
                {
                    foreach (KeyValuePair<string, string> curPair in m_PumpSlmChannelMapping)
                    {
                        if (curPair.Value == slmChannel)
                        {
                            // create an own args class to avoid dispose issues
                            eventList.Add(new WarningLimitChangedEventArgs(curPair.Key, slmChannel, m_SlmWarningLimit[slmChannel]));
                        }
                    }
                }
            }
            foreach (var curArgs in eventList)
            {
                WarningLimitChanged.Invoke(curArgs);
            }
        }


        // fires the error limit change event if needed
        private void FireErrorLimitChangeEvent(string slmChannel)
        {
            if (ErrorLimitChanged == null)
            {
                return;
            }
            List<ErrorLimitChangedEventArgs> eventList = new List<ErrorLimitChangedEventArgs>();
            lock (m_Lock)
            {
                if (m_SlmErrorLimit.ContainsKey(slmChannel))
                {
                    foreach (KeyValuePair<string, string> curPair in m_PumpSlmChannelMapping)
                    {
                        if (curPair.Value == slmChannel)
                        {
                            // create an own args class to avoid dispose issues
                            eventList.Add(new ErrorLimitChangedEventArgs(curPair.Key, slmChannel, m_SlmErrorLimit[slmChannel]));
                        }
                    }
                }
            }
            foreach (var curArgs in eventList)
            {
                ErrorLimitChanged.Invoke(curArgs);
            }
        }

        // fires the bottle change unconfirmed change event if needed
        private void FireBottleUnconfirmedChangedEvent(string slmChannel)
        {
            if (BottleUnconfirmedChanged == null)
            {
                return;
            }
            var eventList = new List<BottleUnconfirmedChangedEventArgs>();
            lock (m_Lock)
            {
                if (m_SlmBottleChangeUnconfirmed.ContainsKey(slmChannel))
                {
                    foreach (KeyValuePair<string, string> curPair in m_PumpSlmChannelMapping)
                    {
                        if (curPair.Value == slmChannel)
                        {
                            // create an own args class to avoid dispose issues
                            eventList.Add(new BottleUnconfirmedChangedEventArgs(curPair.Key, slmChannel, m_SlmBottleChangeUnconfirmed[slmChannel]));
                        }
                    }
                }
            }
            foreach (var curArgs in eventList)
            {
                BottleUnconfirmedChanged.Invoke(curArgs);
            }
        }

        // collects the source and drain devices of the fluidics XML
        private List<string> GetSlmSources(string fluidicsXml)
        {
            List<string> slmSources = new List<string>();
            try
            {
                if (!string.IsNullOrEmpty(fluidicsXml))
                {
                    XmlDocument doc = new XmlDocument();
                    // Malformed XML throws here, and an empty list is returned. Compared with a
                    // non-empty earlier list this counts as a change, so all channel subscriptions
                    // are dropped. A null or empty string also gives an empty list.
                    doc.LoadXml(fluidicsXml);
                    XmlElement root = doc.DocumentElement;
                    if (root != null)
                    {
                        // use a XMLPathExpression to find all source symbol devices in the XML
                        XmlNodeList result = root.SelectNodes("/Fluidics/Driver/Objects/Source/Symbol/@device");
                        // Drain devices are collected as well, and all of them are subscribed like
                        // sources.
                        XmlNodeList result2 = root.SelectNodes("/Fluidics/Driver/Objects/Drain/Symbol/@device");
                        
                        if (result != null)
                        {
                            foreach (var node in result)
                            {
                                var attribute = node as XmlAttribute;
                                if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
                                {
                                    slmSources.Add(attribute.Value);
                                }
                            }
                            if (result2 != null)
                            {
                                foreach (var node in result2)
                                {
                                    var attribute = node as XmlAttribute;
                                    if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
                                    {
                                        slmSources.Add(attribute.Value);
                                    }
                                }
                            }                            
                        }
                    }
                }
            }
            catch( Exception ex)
            {
                // this should never happens, but if then a audit message but the software will continue
                m_Driver.DDKMainDevice.AuditMessage(AuditLevel.Warning, Resources.Error_Invalid_Fluidics);
                // The exception is reported and not rethrown, so the subscription callback keeps
                // running.
                m_Driver.DumpException("SLMConnection", ex);
            }
            return slmSources;
        }

        private bool IsFluidLevelNearlyEqual(double value1, double value2)
        {
            return Math.Abs(value1 - value2) < EpsilonFluidicLevel;
        }
    }
}
