/*
 * Holds, as string constants, the symbol names that UDP commands are built on, so every caller
 * uses one spelling. Each constant's text is identical to its identifier, so the name seen in code
 * is the exact string sent or looked up. Because they are const, the values are compiled into each
 * caller, and changing one requires those callers to be rebuilt. The struct has no instance
 * fields, so any instance is empty.
 */
namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
  /// <summary>
  /// List of symbol names UDP commands are built-on
  /// </summary>
  internal struct CMSymbolName
  {
    /// <summary>
    /// Parameter names start here; renaming a constant without changing its string would make the
    /// identifier and the symbol text differ.
    /// </summary>
    public const string Amplitude 
                      = "Amplitude";

    public const string Blank 
                      = "Blank";

    public const string CommandString 
                      = "CommandString";
    public const string Cycles 
                      = "Cycles";
    public const string Depth 
                      = "Depth";
    public const string DispenseSpeed 
                      = "DispenseSpeed";
    public const string DispenseNeedleHeight
                      = "DispenseNeedleHeight";
    public const string DrawSpeed 
                      = "DrawSpeed";
    public const string DrawNeedleHeight
                      = "DrawNeedleHeight";
    public const string Duration 
                      = "Duration";

    public const string Error 
                      = "Error";

    public const string ExternalRackTransferStatus
                      = "ExternalRackTransferStatus";

    public const string ExternalTransferCompleted
                      = "ExternalTransferCompleted";

    public const string Filter 
                      = "Filter";

    public const string Inject 
                      = "Inject";
    public const string InjectMode 
                      = "InjectMode";
    public const string InjectWashMode 
                      = "InjectWashMode";
    public const string Mode 
                      = "Mode";
    public const string NeedleHeight 
                      = "NeedleHeight";
    public const string Port 
                      = "Port";
    public const string Position 
                      = "Position";
    public const string PosOffset 
                      = "PosOffset";
    /// <summary>
    /// The Next and This pair in these Prepare names matches InjectionReference.Next and
    /// InjectionReference.This.
    /// </summary>
    public const string PrepareExternalTransfer
                      = "PrepareExternalTransfer";
    public const string PrepareNextInjection 
                      = "PrepareNextInjection";
    public const string PrepareThisInjection
                      = "PrepareThisInjection";
    public const string Pump 
                      = "Pump";
    public const string PunctureOffset
                      = "PunctureOffset";

    public const string RackType 
                      = "RackType";
    public const string Speed 
                      = "Speed";
    public const string State 
                      = "State";
    public const string TimeScope 
                      = "TimeScope";

    /// <summary>
    /// From UDP_Begin through UDP_Execute every name has the UDP_ prefix; UDP_Draw, UDP_Dispense
    /// and UDP_InVialMix correspond to the UdpDraw, UdpDispense and UdpInVialMix cases of
    /// PositionGenerationType.
    /// </summary>
    public const string UDP_Begin 
                      = "UDP_Begin";
    public const string UDP_End 
                      = "UDP_End";
    public const string UDP_Draw 
                      = "UDP_Draw";
    public const string UDP_Dispense 
                      = "UDP_Dispense";
    public const string UDP_InVialMix 
                      = "UDP_InVialMix";
    public const string UDP_InNeedleMix 
                      = "UDP_InNeedleMix";
    public const string UDP_Output 
                      = "UDP_Output";
    public const string UDP_WaitInput 
                      = "UDP_WaitInput";
    public const string UDP_RackShakeMix
                      = "UDP_RackShakeMix";
    public const string UDP_SwitchValve 
                      = "UDP_SwitchValve";
    public const string UDP_Wait 
                      = "UDP_Wait";
    public const string UDP_NeedleWash 
                      = "UDP_NeedleWash";

    public const string UDP_PrepareLiquidHandling 
                      = "UDP_PrepareLiquidHandling";
    public const string UDP_PrepareInject 
                      = "UDP_PrepareInject";

    public const string UDP_Execute 
                      = "UDP_Execute";

    /// <summary>
    /// The names from here to the end of the struct have no prefix.
    /// </summary>
    public const string Volume 
                      = "Volume";

    /// <summary>
    /// WashSpeed is the property bounded by WashSpeedLimits, from 4.3 to 140.0.
    /// </summary>
    public const string WashSpeed 
                      = "WashSpeed";
    public const string WashTime 
                      = "WashTime";
    public const string IdleVolume
                      = "IdleVolume";

    public const string WashPortPurgeSpeed
                      = "WashPortPurgeSpeed";
    /// <summary>
    /// InjectWashUpSpeed names the speed used when InjectWashUpMode is
    /// ControlledByInjectWashUpSpeed.
    /// </summary>
    public const string InjectWashUpSpeed
                      = "InjectWashUpSpeed";
    public const string InjectWashUpMode
                      = "InjectWashUpMode";
  }//CMSymbolName
}//Brimerel.Vanquish.Autosampler
