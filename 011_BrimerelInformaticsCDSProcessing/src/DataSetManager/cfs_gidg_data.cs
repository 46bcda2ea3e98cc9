using System;
using System.IO;
using System.Globalization;
using ADODB;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.Informatics.CDS.Processing.Common;


namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
    /// <summary>
    /// Class representing the gidg Processing data structure.
    /// </summary>
    [Serializable]
    internal class cfs_gidg_data
    {
        /// <summary>
        /// Each field holds one GIDG column, declared in the same order that WriteValues and
        /// ExportInitializer emit them.
        /// </summary>
        private string _gp_name;
        private double _area;
        private double _tot_pk_hght;
        private double _amt_abs_hght;
        private double _amt_pc_hght;
        private double _amt_norm_hght;
        private double _amt_mod_hght;
        private double _amt_abs_area;
        private double _amt_pc_area;
        private double _amt_norm_area;
        private double _amt_mod_area;
        private uint _quant_warn_hght;
        private uint _quant_warn_area;
        private int _reject_flag;
        private double _amt_grp_norm_area;
        private double _amt_grp_norm_hght;
        private uint _user_eq_warn;
        private double _amt_mod_user3;
        private double _amt_mod_user4;
        private double _amt_mod_user5;

        /// <summary>
        /// Get/Set name of GP
        /// </summary>
        public string gp_name
        {
            set { _gp_name = value; }
            get { return _gp_name; }
        }

        /// <summary>
        /// Get/Set area of the GP
        /// </summary>
        public double area
        {
            set { _area = value; }
            get { return _area; }
        }

        /// <summary>
        /// Get/Set total peak hgith for GP
        /// </summary>
        public double tot_pk_hght
        {
            set { _tot_pk_hght = value; }
            get { return _tot_pk_hght; }
        }

        /// <summary>
        /// Get/Set tabsolute calibrated height for GP.
        /// </summary>
        public double amt_abs_hght
        {
            set { _amt_abs_hght = value; }
            get { return _amt_abs_hght; }
        }

        /// <summary>
        /// Get/Set percent height for GP.
        /// </summary>
        public double amt_pc_hght
        {
            set { _amt_pc_hght = value; }
            get { return _amt_pc_hght; }
        }

        /// <summary>
        /// Get/Set norm height for GP.
        /// </summary>
        public double amt_norm_hght
        {
            set { _amt_norm_hght = value; }
            get { return _amt_norm_hght; }
        }

        /// <summary>
        /// Get/Set modified height for GP.
        /// </summary>
        public double amt_mod_hght
        {
            set { _amt_mod_hght = value; }
            get { return _amt_mod_hght; }
        }

        /// <summary>
        /// Get/Set calibrated area for GP.
        /// </summary>
        public double amt_abs_area
        {
            set { _amt_abs_area = value; }
            get { return _amt_abs_area; }
        }

        /// <summary>
        /// Get/Set percent area for GP.
        /// </summary>
        public double amt_pc_area
        {
            set { _amt_pc_area = value; }
            get { return _amt_pc_area; }
        }

        /// <summary>
        /// Get/Set normailized area for GP.
        /// </summary>
        public double amt_norm_area
        {
            set { _amt_norm_area = value; }
            get { return _amt_norm_area; }
        }

        /// <summary>
        /// Get/Set modified area for GP.
        /// </summary>
        public double amt_mod_area
        {
            set { _amt_mod_area = value; }
            get { return _amt_mod_area; }
        }

        /// <summary>
        /// Get/Set quant warning height for GP.
        /// </summary>
        public uint quant_warn_hght
        {
            set { _quant_warn_hght = value; }
            get { return _quant_warn_hght; }
        }

        /// <summary>
        /// Get/Set quant warning over area for GP.
        /// </summary>
        public uint quant_warn_area
        {
            set { _quant_warn_area = value; }
            get { return _quant_warn_area; }
        }

        /// <summary>
        /// Get/Set reject flag for GP.
        /// </summary>
        public int reject_flag
        {
            set { _reject_flag = value; }
            get { return _reject_flag; }
        }

        /// <summary>
        /// Get/Set group norm area.
        /// </summary>
        public double amt_grp_norm_area
        {
            set { _amt_grp_norm_area = value; }
            get { return _amt_grp_norm_area; }
        }

        /// <summary>
        /// Get/Set group norm height.
        /// </summary>
        public double amt_grp_norm_hght
        {
            set { _amt_grp_norm_hght = value; }
            get { return _amt_grp_norm_hght; }
        }

        /// <summary>
        /// Get/Set user equation warning flag.
        /// </summary>
        public uint user_eq_warn
        {
            set { _user_eq_warn = value; }
            get { return _user_eq_warn; }
        }

        /// <summary>
        /// Get/Set third modified user field
        /// </summary>
        public double amt_mod_user3
        {
            set { _amt_mod_user3 = value; }
            get { return _amt_mod_user3; }
        }

        /// <summary>
        /// Get/Set fourth modified user field
        /// </summary>
        public double amt_mod_user4
        {
            set { _amt_mod_user4 = value; }
            get { return _amt_mod_user4; }
        }

        /// <summary>
        /// Get/Set fifth modified user field
        /// </summary>
        public double amt_mod_user5
        {
            set { _amt_mod_user5 = value; }
            get { return _amt_mod_user5; }
        }

        /// <summary>
        /// method to initialize the values from Datarow to the gidg data structure
        /// </summary>
        /// <param name="gidgRset">corresponding Datarow</param>

        public void ReadValues(Recordset gidgRset)
        {
            // Any exception is written to the console and passed on to the caller, including a missing column,
            // a DBNull value or a column of another type. Fields read before the failure keep
            // their new values and the later ones keep their old values, so a failed read can
            // leave a mix of two rows.
            try
            {
                //Read the values off the recordset given to this function.
                object tempVal;
                tempVal = gidgRset.Fields["gp_name"].Value;
                // A DBNull name turns into an empty string through ToString, while a null Value
                // throws and ends the read here.
                gp_name = tempVal.ToString();
                tempVal = gidgRset.Fields["area"].Value;
                // Unboxing needs the exact boxed type, so this column must arrive as a
                // single-precision float, and a double or decimal throws instead of converting.
                // Widening keeps the float's rounding, e.g. 0.1f reads back as 0.100000001490116.
                area = (float)tempVal;
                tempVal = gidgRset.Fields["tot_pk_hght"].Value;
                tot_pk_hght = (float)tempVal;
                tempVal = gidgRset.Fields["amt_abs_hght"].Value;
                amt_abs_hght = (float)tempVal;
                tempVal = gidgRset.Fields["amt_pc_hght"].Value;
                amt_pc_hght = (float)tempVal;
                tempVal = gidgRset.Fields["amt_norm_hght"].Value;
                amt_norm_hght = (float)tempVal;
                tempVal = gidgRset.Fields["amt_mod_hght"].Value;
                amt_mod_hght = (float)tempVal;
                tempVal = gidgRset.Fields["amt_abs_area"].Value;
                amt_abs_area = (float)tempVal;
                tempVal = gidgRset.Fields["amt_pc_area"].Value;
                amt_pc_area = (float)tempVal;
                tempVal = gidgRset.Fields["amt_norm_area"].Value;
                amt_norm_area = (float)tempVal;
                tempVal = gidgRset.Fields["amt_mod_area"].Value;
                amt_mod_area = (float)tempVal;
                tempVal = gidgRset.Fields["quant_warn_hght"].Value;
                // The column must hold a boxed Int32. In an unchecked context the cast to uint
                // keeps the bits, so -1 becomes 4294967295.
                quant_warn_hght = (uint)((int)tempVal);
                tempVal = gidgRset.Fields["quant_warn_area"].Value;
                quant_warn_area = (uint)((int)tempVal);
                tempVal = gidgRset.Fields["reject_flag"].Value;
                // This column must arrive as a 16-bit integer, and an Int32 value here throws.
                reject_flag = (short)tempVal;
                tempVal = gidgRset.Fields["amt_grp_norm_area"].Value;
                amt_grp_norm_area = (float)tempVal;
                tempVal = gidgRset.Fields["amt_grp_norm_hght"].Value;
                amt_grp_norm_hght = (float)tempVal;
                tempVal = gidgRset.Fields["user_eq_warn"].Value;
                user_eq_warn = (uint)((int)tempVal);
                tempVal = gidgRset.Fields["amt_mod_user3"].Value;
                amt_mod_user3 = (float)tempVal;
                tempVal = gidgRset.Fields["amt_mod_user4"].Value;
                amt_mod_user4 = (float)tempVal;
                tempVal = gidgRset.Fields["amt_mod_user5"].Value;
                amt_mod_user5 = (float)tempVal;
            }
            catch (Exception exe)
            {
                Console.Write(exe);
                throw;
            }
        }

        /// <summary>
        /// method to write the header(if required) and the vlues to the currently pointed CSV file.
        /// </summary>
        /// <param name="strmWrite">strmWrie currently pointing to the file.</param>
        /// <param name="writeHeader">whether the header is to be written on the file.</param>
        public bool WriteValues(StreamWriter strmWrite, bool writeHeader)
        {
            // The return value tells the caller whether a header is still owed. It is false once
            // the header is written and stays true if writing it failed. Passing it back into the
            // next call puts the header on the file only once.
            bool retVal = writeHeader;
            try
            {
                //check and write the header first.
                string fieldLine;
                if (writeHeader == true)
                {
                    // Header names and their order must match the value line below, column for
                    // column.
                    fieldLine = "gp_name,";
                    fieldLine += "area,";
                    fieldLine += "tot_pk_hght,";
                    fieldLine += "amt_abs_hght,";
                    fieldLine += "amt_pc_hght,";
                    fieldLine += "amt_norm_hght,";
                    fieldLine += "amt_mod_hght,";
                    fieldLine += "amt_abs_area,";
                    fieldLine += "amt_pc_area,";
                    fieldLine += "amt_norm_area,";
                    fieldLine += "amt_mod_area,";
                    fieldLine += "quant_warn_hght,";
                    fieldLine += "quant_warn_area,";
                    fieldLine += "reject_flag,";
                    fieldLine += "amt_grp_norm_area,";
                    fieldLine += "amt_grp_norm_hght,";
                    fieldLine += "user_eq_warn ,";
                    fieldLine += "amt_mod_user3,";
                    fieldLine += "amt_mod_user4,";
                    fieldLine += "amt_mod_user5,";
                    strmWrite.WriteLine(fieldLine);
                    retVal = false;
                }

                //Write the actual data to the file.
                fieldLine = "\"" + gp_name + "\",";
                fieldLine += area.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += tot_pk_hght.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += amt_abs_hght.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += amt_pc_hght.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += amt_norm_hght.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += amt_mod_hght.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += amt_abs_area.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += amt_pc_area.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += amt_norm_area.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += amt_mod_area.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += quant_warn_hght.ToString() + ",";
                fieldLine += quant_warn_area.ToString() + ",";
                fieldLine += reject_flag.ToString() + ",";
                fieldLine += amt_grp_norm_area.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += amt_grp_norm_hght.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += user_eq_warn.ToString() + ",";
                fieldLine += amt_mod_user3.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += amt_mod_user4.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += amt_mod_user5.ToString(CultureInfo.InvariantCulture) + ",";

                strmWrite.WriteLine(fieldLine);
            }
            catch (Exception exe)
            {
                // A failure after the header is written still returns false, so the header is not
                // repeated.
                Console.Write(exe);
            }
            return retVal;
        }

        /// <summary>
        /// Writes C# source for a constructor call with every field as an argument in declaration
        /// order, e.g. new cfs_gidg_data(@"A", 1.5, ...). The name goes into a verbatim string, so
        /// backslashes in it need no escaping.
        /// </summary>
        public void ExportInitializer(ExportUtility writer)
        {
            writer.Write("new cfs_gidg_data(");
            writer.Write("@\"" + _gp_name + "\", ");
            writer.Write(DoubleLiteral(_area)+ ", ");
            writer.Write(DoubleLiteral(_tot_pk_hght) + ", ");
            writer.Write(DoubleLiteral(_amt_abs_hght) + ", ");
            writer.Write(DoubleLiteral(_amt_pc_hght) + ", ");
            // The number text may carry an exponent marker, such as 1E+20, which reads as a
            // valid literal.
            writer.Write(DoubleLiteral(_amt_norm_hght) + ", ");
            writer.Write(DoubleLiteral(_amt_mod_hght) + ", ");
            writer.Write(DoubleLiteral(_amt_abs_area) + ", ");
            writer.Write(DoubleLiteral(_amt_pc_area) + ", ");
            writer.Write(DoubleLiteral(_amt_norm_area) + ", ");
            writer.Write(DoubleLiteral(_amt_mod_area) + ", ");
            // ToLower leaves the digits of an unsigned integer unchanged.
            writer.Write(_quant_warn_hght.ToString().ToLower() + ", ");
            writer.Write(_quant_warn_area.ToString() + ", ");
            writer.Write(_reject_flag.ToString()+ ", ");
            writer.Write(DoubleLiteral(_amt_grp_norm_area) + ", ");
            writer.Write(DoubleLiteral(_amt_grp_norm_hght) + ", ");
            writer.Write(_user_eq_warn.ToString() + ", ");
            writer.Write(DoubleLiteral(_amt_mod_user3) + ", ");
            writer.Write(DoubleLiteral(_amt_mod_user4) + ", ");
            writer.Write(DoubleLiteral(_amt_mod_user5) + ")");
        }

        private static string DoubleLiteral(double value)
        {
            if (double.IsNaN(value)) return "double.NaN";
            if (double.IsPositiveInfinity(value)) return "double.PositiveInfinity";
            if (double.IsNegativeInfinity(value)) return "double.NegativeInfinity";
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        //Class constructor.
        public cfs_gidg_data()
        {
        }
    }
}
