/*
 * Holds one snapshot of the instrument's status as plain settable properties, with no validation
 * or change notification; StatusChangedEventArgs carries an instance of it. The constructor sizes
 * the oven vial list from DriverConstants.MaxOvenPosition, fills every slot and also creates a
 * TimeProgression, so both start non-null. Every other property starts at its type's default value
 * until a producer sets it.
 */
using System.Collections.ObjectModel;
using Brimerel.TriPlus300HS.Device.DeviceControl;
using Brimerel.TriPlus300HS.Device.StatusParameters;
using Brimerel.TriPlus300HS.Configuration;


namespace Brimerel.TriPlus300HS.Device
{
    public class TriPlus300HSStatusParameters
    {
        /// <summary>
        /// The array is wrapped before it is filled. ReadOnlyCollection keeps a reference to the
        /// array rather than a copy, so the VialInOven objects assigned in the loop are visible
        /// through the collection. Each slot gets its own instance, so changing one vial leaves the
        /// others unchanged.
        /// </summary>
        public TriPlus300HSStatusParameters()
        {
            int count = DriverConstants.MaxOvenPosition;  // number of vials in the oven
            VialInOven[] vialsInOven = new VialInOven[count];
            this.VialInOven = new ReadOnlyCollection<VialInOven>(vialsInOven);
            for (int i = 0; i < count; i++)
            {
                vialsInOven[i] = new VialInOven();
            }

            this.TimeProgression = new TimeProgression();
        }

        /// <summary>
        /// CarrierGasControl uses the configuration enum, while CarrierCtrl further down is a
        /// separate bool; this class does not link the two.
        /// </summary>
        public CarrierGasControlType CarrierGasControl { get; set;}

        public GasType AuxiliaryGas { get; set; }

        public GasType CarrierGas { get; set; }

        public double TempConditioning { get; set; }

        /// <summary>
        /// Oven, manifold and transfer line each use the same four fields: int Nominal, Control and
        /// Ready, plus a double Value. All are stored as given, with no range checks.
        /// </summary>
        public int OvenTemperatureControl { get; set; }

        public int OvenTemperatureNominal { get; set; }

        public int OvenTemperatureReady { get; set; }

        public double OvenTemperatureValue { get; set; }

        public int ManifoldTemperatureNominal { get; set; }

        public int ManifoldTemperatureControl { get; set; }

        public int ManifoldTemperatureReady { get; set; }

        public double ManifoldTemperatureValue { get; set; }

        public int TransferLineTemperatureNominal { get; set; }

        public int TransferLineTemperatureControl { get; set; }

        public int TransferLineTemperatureReady { get; set; }

        public double TransferLineTemperatureValue { get; set; }

        public int LoopFillMode { get; set; }

        public double LoopPressure { get; set; }

        public double LoopRate { get; set; }

        public double LoopFillTime { get; set; }

        public double LoopEquilibrationTime { get; set; }

        public double VialEquilibrationTime { get; set; }

        public ShakingFromDriver Shaking { get; set; }

        public double InjectTime { get; set; }

        public int InjectionMode { get; set; }

        public int VialVenting { get; set; }

        public int IsVialVenting { get; set; }

        public int Puncture { get; set; }

        public int InjectionNumber { get; set; }

        public double PurgeTime { get; set; }

        public double PurgeFlow { get; set; }

        public double GCCycleTime { get; set; }

        public int BarcodeReading { get; set; }

        public VialSizeFromDriver VialSize { get; set; }

        public int PressurizationMode { get; set; }

        public int AuxVolume { get; set; }

        public double AuxTime { get; set; }

        public double AuxPressure { get; set; }

        public int AuxFlow { get; set; }

        public double PressureEquilibrationTime { get; set; }

        public GCNotReadyActionFromDriver GCNotReady { get; set; }

        public BarcodeErrorActionFromDriver BarcodeReadErrorAction { get; set; }

        public int WaitForManifoldTempReady { get; set; }

        public int WaitForTransferLineTempReady { get; set; }

        public Status Status { get; set; }

        public AnalysisStatus AnalysisStatus { get; set; }

        public double CarrierPressure { get; set; }

        public double CarrierFlow { get; set; }

        public int SamplingPosition { get; set; }

        /// <summary>
        /// The private setter keeps the list fixed to the MaxOvenPosition slots created in the
        /// constructor; callers cannot add, remove or replace slots.
        /// </summary>
        public ReadOnlyCollection<VialInOven> VialInOven { get; private set; } 

        public double SHSCycleTime { get; set; }

        public double PiiTime { get; set; }

        /// <summary>
        /// Created in the constructor but publicly settable, so a caller can replace it, including
        /// with null.
        /// </summary>
        public TimeProgression TimeProgression { get; set; }

        public double CurrentVialPressure { get; set; }

        public double CurrentAuxFlow { get; set; }

        public int ErrorVialNumber { get; set; }

        public double ExpectedEquilibrationTimeForEachVial { get; set; }

        public bool CarrierCtrl { get; set; }

        public int CarrierColumnType { get; set; }

        public int CarrierColumnOutput { get; set; }

        public double ColumnDiameter { get; set; }

        public double ColumnLength { get; set; }

        public double FilmThickness { get; set; }

        public double MaxPressure { get; set; }

        public int FlowMode { get; set; }

        public double InjectionFlow { get; set; }

        public double InjectionTime { get; set; }

        public double SHSFlow { get; set; }

        public double SHSPressure { get; set; }

        public double GCFlow { get; set; }    

        public double GCPressure { get; set; }    
    }
}
