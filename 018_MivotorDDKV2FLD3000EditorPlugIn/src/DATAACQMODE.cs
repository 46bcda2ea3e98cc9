namespace Mivotor.DDK.V2.FLD3000.EditorPlugIn
{
    /// <summary>
    /// The data acquisition the general settings page chooses: 2D channels, the 3D field, or none.
    /// The values are passed on as int and compared in a switch, so they stay distinct.
    /// </summary>
    internal enum DATAACQMODE
    {
        TwoD,
        ThreeD,
        NoData
    }
}
