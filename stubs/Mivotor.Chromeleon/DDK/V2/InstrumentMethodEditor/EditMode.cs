// Stand-in for the host kit's edit mode of a method editor session (V2).
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public enum EditMode
    {
        /// <summary>A new instrument method made with the wizard.</summary>
        InstrumentMethod,
        /// <summary>An instrument method opened for editing.</summary>
        EditMethod,
        /// <summary>The name some plug-ins give InstrumentMethod.</summary>
        Create = InstrumentMethod,
        /// <summary>The name some plug-ins give InstrumentMethod.</summary>
        Standard = InstrumentMethod,
        /// <summary>The name some plug-ins give EditMethod.</summary>
        Edit = EditMethod,
        /// <summary>The name some plug-ins give EditMethod.</summary>
        Editing = EditMethod,
        /// <summary>A device's settings edited from its configuration.</summary>
        ConfigureDevice,
        /// <summary>The method is only looked at (data analysis).</summary>
        Analysis,
        /// <summary>A new method, as the MS editor plug-ins (041) ask for it.</summary>
        NewMethod,
        /// <summary>The method of a running instrument.</summary>
        Operation,
        /// <summary>The instrument part of a quantitation (processing) method.</summary>
        QuantitationMethod,
        /// <summary>A device's own settings, edited outside a method.</summary>
        Device,
        /// <summary>A device's view of a method, opened from the method.</summary>
        DeviceView,
        /// <summary>The settings of a running instrument, watched and changed.</summary>
        Monitor,
        /// <summary>The instrument's setup, when a device is added to it.</summary>
        Setup,
        /// <summary>The defaults a new method starts with.</summary>
        Defaults,
        UserDefined,
        OnlineMethod,
    }
}
