using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.TriPlus300HS.Device.SymbolsHandler
{
    #region ITriPlus300HSAllProperties
    /// <summary>
    /// Temperature nominal and ready values are integer properties, while the measured temperatures
    /// are double properties, so setpoints take whole numbers only. AuxFlowProperty is an integer,
    /// but CurrentAuxFlowProperty is a double. Most members are get-only property objects.
    /// CarrierFlowModePropertyValue is a plain int with a setter, and AbortAnalysis is a settable
    /// command.
    /// </summary>
    public interface ITriPlus300HSAllProperties
    {
        #region Properties
        /// <summary>
        /// Carrier gas control is an integer code, while the auxiliary gas that follows is a
        /// string.
        /// </summary>
        IIntProperty CarrierGasControlProperty { get; }
        IStringProperty AuxiliaryGasProperty { get; }
        /// <summary>
        /// Pressure units are a string property, not a numeric code.
        /// </summary>
        IStringProperty PressureUnitProperty { get; }
        /// <summary>
        /// This is a double, so it accepts fractional values, unlike the integer temperature
        /// setpoints.
        /// </summary>
        IDoubleProperty TemperatureConditioningProperty { get; }

        /// <summary>
        /// Oven temperature nominal value.
        /// </summary>
        IIntProperty OvenTemperatureNominalProperty { get; }

        /// <summary>
        /// Oven temperature ready value.
        /// </summary>
        IIntProperty OvenTemperatureReadyProperty { get; }

        /// <summary>
        /// Oven temperature value.
        /// </summary>
        IDoubleProperty OvenTemperatureValueProperty { get; }

        /// <summary>
        /// Oven temperature control mode value.
        /// </summary>
        IIntProperty OvenTemperatureControlProperty { get; }

        /// <summary>
        /// Manifold temperature control mode value.
        /// </summary>
        IIntProperty ManifoldTemperatureControlProperty { get; }

        /// <summary>
        /// Manifold temperature nominal value.
        /// </summary>
        IIntProperty ManifoldTemperatureNominalProperty { get; }

        /// <summary>
        /// Manifold temperature ready value.
        /// </summary>
        IIntProperty ManifoldTemperatureReadyProperty { get; }

        /// <summary>
        /// Manifold temperature value.
        /// </summary>
        IDoubleProperty ManifoldTemperatureValueProperty { get; }

        /// <summary>
        /// TransferLine temperature nominal value.
        /// </summary>
        IIntProperty TransferLineTemperatureNominalProperty { get; }

        /// <summary>
        /// TransferLine temperature ready value.
        /// </summary>
        IIntProperty TransferLineTemperatureReadyProperty { get; }

        /// <summary>
        /// TransferLine temperature value.
        /// </summary>
        IDoubleProperty TransferLineTemperatureValueProperty { get; }

        /// <summary>
        /// TransferLine temperature control mode value.
        /// </summary>
        IIntProperty TransferLineTemperatureControlProperty { get; }

        /// <summary>
        /// Loop fill mode value.
        /// </summary>
        IIntProperty LoopFillModeProperty { get; }

        /// <summary>
        /// Loop pressure value.
        /// </summary>
        IDoubleProperty LoopPressureProperty { get; }

        /// <summary>
        /// Loop rate value.
        /// </summary>
        IDoubleProperty LoopRateProperty { get; }

        /// <summary>
        /// Loop fill time value.
        /// </summary>
        IDoubleProperty LoopFillTimeProperty { get; }

        /// <summary>
        /// Loop equilibration time value.
        /// </summary>
        IDoubleProperty LoopEquilibrationTimeProperty { get; }

        /// <summary>
        /// Vial equilibration time value.
        /// </summary>
        IDoubleProperty VialEquilibrationTimeProperty { get; }

        /// <summary>
        /// Shaking value.
        /// </summary>
        IIntProperty ShakingProperty { get; }

        /// <summary>
        /// Inject time value.
        /// </summary>
        IDoubleProperty InjectTimeProperty { get; }

        /// <summary>
        /// Injection mode value.
        /// </summary>
        IIntProperty InjectionModeProperty { get; }

        /// <summary>
        /// Barcode value.
        /// </summary>
        IStringProperty BarcodeValueProperty { get; }

        /// <summary>
        /// Vial venting value.
        /// </summary>
        IIntProperty VialVentingProperty { get; }

        /// <summary>
        /// Is Vial venting value.
        /// </summary>
        IIntProperty IsVialVentingProperty { get; }

        /// <summary>
        /// Puncture value.
        /// </summary>
        IIntProperty PunctureProperty { get; }

        /// <summary>
        /// Injection number value.
        /// </summary>
        IIntProperty InjectionNumberProperty { get; }

        /// <summary>
        /// Purge time value.
        /// </summary>
        IDoubleProperty PurgeTimeProperty { get; }

        /// <summary>
        /// Purge flow value.
        /// </summary>
        IDoubleProperty PurgeFlowProperty { get; }

        /// <summary>
        /// GC cycle time value.
        /// </summary>
        IDoubleProperty GCCycleTimeProperty { get; }

        /// <summary>
        /// Barcode reading value.
        /// </summary>
        IIntProperty BarcodeReadingProperty { get; }

        /// <summary>
        /// Gets the VialSizeProperty value.     
        /// </summary>
        IIntProperty VialSizeProperty { get; }

        /// <summary>
        /// Gets the PressurizationModeProperty value.      
        /// </summary>
        IIntProperty PressurizationModeProperty { get; }

        /// <summary>
        /// AuxVolumeProperty
        /// </summary>
        IIntProperty AuxVolumeProperty { get; }

        /// <summary>
        /// Aux time value.
        /// </summary>        
        IDoubleProperty AuxTimeProperty { get; }

        /// <summary>
        /// Aux pressure value.
        /// </summary>
        IDoubleProperty AuxPressureProperty { get; }

        /// <summary>
        /// Aux flow value.
        /// </summary>
        IIntProperty AuxFlowProperty { get; }

        /// <summary>
        /// Pressure equilibration time value.
        /// </summary>
        IDoubleProperty PressureEquilibrationTimeProperty { get; }

        /// <summary>
        /// GC not ready action value.
        /// </summary>
        IIntProperty GCNotReadyActionProperty { get; }

        /// <summary>
        /// Barcode read error action value.
        /// </summary>
        IIntProperty BarcodeReadErrorActionProperty { get; }

        /// <summary>
        /// Status value.
        /// </summary>
        IIntProperty StatusProperty { get; }

        /// <summary>
        /// Ready value.
        /// </summary>
        IIntProperty ReadyProperty { get; }

        /// <summary>
        /// Carrier pressure value.
        /// </summary>
        IDoubleProperty CarrierPressureProperty { get; }

        /// <summary>
        /// Carrier flow value.
        /// </summary>
        IDoubleProperty CarrierFlowProperty { get; }

        /// <summary>
        /// Sampling position value.
        /// </summary>
        IIntProperty SamplingPositionProperty { get; }

        /// <summary>
        /// SHS cycle time value.
        /// </summary>
        IDoubleProperty SHSCycleTimeProperty { get; }

        /// <summary>
        /// Pii time value.
        /// </summary>
        IDoubleProperty PiiTimeProperty { get; }

        /// <summary>
        /// Wait for manifold temp ready value.
        /// </summary>
        IIntProperty WaitForManifoldTempReadyProperty { get; }

        /// <summary>
        /// Wait for transferLine temp ready value.
        /// </summary>
        IIntProperty WaitForTransferLineTempReadyProperty { get; }

        /// <summary>
        /// Cycle time value.
        /// </summary>
        IDoubleProperty CycleTimeProperty { get; }

        /// <summary>
        /// Total cycle time value.
        /// </summary>
        IDoubleProperty TotalCycleTimeProperty { get; }

        /// <summary>
        /// Current action elapsed time value.
        /// </summary>
        IDoubleProperty ActualActionElapsedTimeProperty { get; }

        /// <summary>
        /// Total equilibration time value.
        /// </summary>
        IDoubleProperty TotalEquilibrationTimeProperty { get; }

        /// <summary>
        /// Total pressurization time value.
        /// </summary>
        IDoubleProperty TotalPressurizationTimeProperty { get; }

        /// <summary>
        /// Total press equilibration time value.
        /// </summary>
        IDoubleProperty TotalPressEquilibrationTimeProperty { get; }

        /// <summary>
        /// Total loop fill time value.
        /// </summary>
        IDoubleProperty TotalLoopFillTimeProperty { get; }

        /// <summary>
        /// Total loop equilibration time value.
        /// </summary>
        IDoubleProperty TotalLoopEquilibrationTimeProperty { get; }

        /// <summary>
        /// Total injection time value.
        /// </summary>
        IDoubleProperty TotalInjectionTimeProperty { get; }

        /// <summary>
        /// Total vial venting time value
        /// </summary>
        IDoubleProperty TotalVialVentingTimeProperty { get; }

        /// <summary>
        /// Total purge time value.
        /// </summary>
        IDoubleProperty TotalPurgeTimeProperty { get; }

        /// <summary>
        /// Current vial presssure value.
        /// </summary>
        IDoubleProperty CurrentVialPressureProperty { get; }

        /// <summary>
        /// Current aux flow value.
        /// </summary>
        IDoubleProperty CurrentAuxFlowProperty { get; }

        /// <summary>
        /// GC carrier value.
        /// </summary>
        IIntProperty CarrierCtrlProperty { get; }

        /// <summary>
        /// GC nominal temperature value.
        /// </summary>
        IDoubleProperty GCNominalTemperatureProperty { get; }

        /// <summary>
        /// Carrier gas supply value.
        /// </summary>
        IIntProperty CarrierGasProperty { get; }

        /// <summary>
        /// Carrier column type value.
        /// </summary>
        IIntProperty CarrierColumnTypeProperty { get; }

        /// <summary>
        /// Column output value.
        /// </summary>
        IIntProperty CarrierColumnOutputProperty { get; }

        /// <summary>
        /// Column diameter value.
        /// </summary>
        IDoubleProperty ColumnDiameterProperty { get; }

        /// <summary>
        /// Column length value.
        /// </summary>
        IDoubleProperty ColumnLengthProperty { get; }

        /// <summary>
        /// Film thickness value.
        /// </summary>
        IDoubleProperty FilmThicknessProperty { get; }

        /// <summary>
        /// Max total pressure value.
        /// </summary>
        IDoubleProperty MaxPressureProperty { get; }

        /// <summary>
        /// Carrier flow mode value.
        /// </summary>
        IIntProperty FlowModeProperty { get; }

        /// <summary>
        /// Carrier flow mode value.
        /// </summary>
        int CarrierFlowModePropertyValue { get; set; }

        /// <summary>
        /// Injection flow value.
        /// </summary>
        IDoubleProperty InjectionFlowProperty { get; }

        /// <summary>
        /// Injection time value.
        /// </summary>
        IDoubleProperty InjectionTimeProperty { get; }

        /// <summary>
        /// Carrier nominal flow value.
        /// </summary>        
        /// <remarks>
        /// Read only
        /// </remarks>
        IDoubleProperty CarrierNominalFlowProperty { get; }

        /// <summary>
        /// Carrier nominal pressure value.
        /// </summary>
        IDoubleProperty CarrierNominalPressureProperty { get; }

        /// <summary>
        /// GC flow value.
        /// </summary>
        IDoubleProperty GCFlowProperty { get; }

        /// <summary>
        /// GC pressure value.
        /// </summary>
        IDoubleProperty GCPressureProperty { get; }

        /// <summary>
        /// Gets the Inject Method Command
        /// </summary>
        IInjectHandler Inject { get; }

        /// <summary>
        /// Gets the vial datas for each vials in the tray
        /// </summary>
        System.Collections.ObjectModel.ReadOnlyCollection<VialInOvenProperties> VialsInOvenProperties { get; }

        /// <summary>
        /// Understands if the barcode reader is installed and activated in the configuration.
        /// </summary>
        Boolean BarcodeActiveInConfiguration { get; }

        /// <summary>
        /// Gets the allowed positions.
        /// </summary>
        Dictionary<Int32, String> SupportedVialPositions { get; }

        /// <summary>
        /// Returns the tray description.
        /// </summary>        
        IStringProperty TrayDescriptionProperty { get; }

        /// <summary>
        /// Returns the autosampler tray capacity.
        /// </summary>        
        IStringProperty AsTrayCapacityProperty { get; }
        #endregion

        /// <summary>
        /// This is the only command on the interface, and unlike the properties it has a setter.
        /// Implementers must allow it to be assigned after construction.
        /// </summary>
        ICommand AbortAnalysis { get; set; }

    }
    #endregion
}
