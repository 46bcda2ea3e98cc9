using System;
using System.Globalization;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// This internal class store the table cfs_cals (calibration standards).
    /// It also defines which peaks will be selected for autocalibration.
    /// </summary>
    [Serializable]
    internal class cfs_cals_data
    {
        // note: all fields must be written to the file in the order defined

        private string _pk_name;
        private double _conc;
        private string _std_id;
        private ComponentType _comp_type;

        public string pk_name
        {
            get { return _pk_name; }
            set { _pk_name = value; }
        }

        public double conc
        {
            get { return _conc; }
            set { _conc = value; }
        }

        public string std_id
        {
            get { return _std_id; }
            set { _std_id = value; }
        }

        public ComponentType comp_type
        {
            get { return _comp_type; }
            set { _comp_type = value; }
        }

        public cfs_cals_data()
        {
        }

        /// <summary>
        /// Parameter order is the order in which ExportInitializer writes the arguments; change
        /// both together.
        /// </summary>
        public cfs_cals_data(string pk_name, double conc, string std_id, ComponentType comp_type)
        {
            this._pk_name = pk_name;
            this._conc = conc;
            this._std_id = std_id;
            this._comp_type = comp_type;
        }

        public cfs_cals_data(cfs_cals_data from)
        {
            this.CopyValues(from);
        }

        /// <summary>
        /// from must not be null. Every field is overwritten.
        /// </summary>
        public void CopyValues(cfs_cals_data from)
        {
            this._pk_name = from.pk_name;
            this._conc = from.conc;
            this._std_id = from.std_id;
            this._comp_type = from.comp_type;
        }

        /// <summary>
        /// Print class as initializer statement (not supported in C++)
        /// </summary>
        /// <param name="writer">export utility to write to</param>
        public void ExportInitializer(ExportUtility writer)
        {
            writer.Write("new cfs_cals_data(");
            // Strings are written as verbatim literals. A null pk_name or std_id is exported as an
            // empty string, so it reads back as empty rather than null.
            writer.Write("@\"" + _pk_name + "\", ");
            writer.Write(_conc.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write("@\"" + _std_id + "\", ");
            writer.Write(ExportUtility.describe_enum(_comp_type) + ")");
        }
    }
}
