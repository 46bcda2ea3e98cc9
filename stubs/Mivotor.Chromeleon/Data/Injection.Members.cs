// Stand-in for the host's injection (Mivotor.Chromeleon.Data): the rest of its properties, kept as set; its signals are the Signal items below it; what the host's store does beyond that (acquisition, locks, moves) is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    public partial interface IInjection
    {
        IAuditTrail AuditTrail { get; }
        StringValue Category { get; set; }
        StringValue Comment { get; set; }
        StringValue ConcentrationLevel { get; set; }
        ICustomFieldValueCollection CustomFieldValues { get; }
        NumericValue DilutionFactor { get; set; }
        StringValue Guid { get; set; }
        StringValue Identification { get; set; }
        DateTimeOffsetValue InjectTime { get; set; }
        NumericValue InjectVolume { get; set; }
        IInstrumentMethod InstrumentMethod { get; set; }
        StringValue InstrumentMethodName { get; set; }
        NumericValue IstdAmount { get; set; }
        IMSRawItemList MSRawItems { get; }
        NumericValue NumberOfReinjections { get; set; }
        NumericValue AutoDilutionRatio { get; set; }
        bool IsRetentionTimeStandard { get; set; }
        StringValue Position { get; set; }
        IProcessingMethod ProcessingMethod { get; set; }
        StringValue ProcessingMethodName { get; set; }
        StringValue ReplicateId { get; set; }
        void ResetAcquisitionState(bool implicitUpdate);
        ISignalList Signals { get; }
        ITransactionLogEntry SingleInjectionLockLogEntry { get; }
        bool SingleInjectionLocked { get; set; }
        ISpectralFieldList SpectralFields { get; }
        StringValue SpikeGroup { get; set; }
        NumericValue Status { get; set; }
        NumericValue Type { get; set; }
        NumericValue Weight { get; set; }
        bool HasRawData();
        void LoadData(bool bulkLoad);
        NumericValue TargetTolerance { get; set; }
        StringValue TargetChemicalFormula { get; set; }
        StringValue TargetPositiveAdducts { get; set; }
        StringValue TargetNegativeAdducts { get; set; }
        StringValue InstrumentName { get; set; }
        void MoveTo(int index, IParentItem parent, bool skipTypeChecks = false);
        int RelativeId { get; }
        bool Copied { get; }
        bool Inserted { get; }
    }

    public partial class Injection
    {
        public IAuditTrail AuditTrail { get; protected set; }
        public StringValue Category { get; set; }
        public StringValue ConcentrationLevel { get; set; }
        public ICustomFieldValueCollection CustomFieldValues { get; protected set; }
        public NumericValue DilutionFactor { get; set; }
        public StringValue Guid { get; set; }
        public StringValue Identification { get; set; }
        public NumericValue InjectVolume { get; set; }
        public IInstrumentMethod InstrumentMethod { get; set; }
        public StringValue InstrumentMethodName { get; set; }
        public NumericValue IstdAmount { get; set; }
        public IMSRawItemList MSRawItems { get; protected set; }
        public NumericValue NumberOfReinjections { get; set; }
        public NumericValue AutoDilutionRatio { get; set; }
        public bool IsRetentionTimeStandard { get; set; }
        public StringValue ProcessingMethodName { get; set; }
        public StringValue ReplicateId { get; set; }
        public void ResetAcquisitionState(bool implicitUpdate) { throw new NotSupportedException(); }
        public ISignalList Signals { get { return new SignalList(Children.OfType<ISignal>()); } }
        public ITransactionLogEntry SingleInjectionLockLogEntry { get; protected set; }
        public bool SingleInjectionLocked { get; set; }
        public ISpectralFieldList SpectralFields { get; protected set; }
        public StringValue SpikeGroup { get; set; }
        public NumericValue Weight { get; set; }
        public bool HasRawData() { return Signals.Count > 0; }
        public void LoadData(bool bulkLoad) { throw new NotSupportedException(); }
        public NumericValue TargetTolerance { get; set; }
        public StringValue TargetChemicalFormula { get; set; }
        public StringValue TargetPositiveAdducts { get; set; }
        public StringValue TargetNegativeAdducts { get; set; }
        public StringValue InstrumentName { get; set; }
        public void MoveTo(int index, IParentItem parent, bool skipTypeChecks = false) { throw new NotSupportedException(); }
        public int RelativeId { get; protected set; }
        public bool Copied { get; protected set; }
        public bool Inserted { get; protected set; }
    }
}
