using System;
using ADODB;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.Informatics.CDS.Processing.Common;

namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
    /// <summary>
    /// Class representing the PIDM Processing data structure.
    /// </summary>
    internal class cfs_pidm_data
    {
        /// <summary>
        /// Each field holds one PIDM column. This row class reads from a recordset but has no CSV
        /// or initializer writer.
        /// </summary>
        private int _pk_id_mode;
        private int _ref_pk;
        private double _abs_upper;
        private double _abs_lower;
        private double _abs_pc;
        private double _std_fixed_win_plus;
        private double _std_fixed_win_minus;
        private double _std_pc_win_plus;
        private double _std_pc_win_minus;
        private double _ref_fixed_win_plus;
        private double _ref_fixed_win_minus;
        private double _ref_pc_win_plus;
        private double _ref_pc_win_minus;
        private int _num_std_pks;
        private int _num_ref_pks;

        /// <summary>
        /// Get/Set PK id mode.
        /// </summary>
        public int pk_id_mode
        {
            set { _pk_id_mode = value; }
            get { return _pk_id_mode; }
        }

        /// <summary>
        /// Get/Set reference PK.
        /// </summary>
        public int ref_pk
        {
            set { _ref_pk = value; }
            get { return _ref_pk; }
        }

        /// <summary>
        /// Get/Set absolute upper value.
        /// </summary>
        public double abs_upper
        {
            set { _abs_upper = value; }
            get { return _abs_upper; }
        }

        /// <summary>
        /// Get/Set absolute lower value.
        /// </summary>
        public double abs_lower
        {
            set { _abs_lower = value; }
            get { return _abs_lower; }
        }

        /// <summary>
        /// Get/Set absolute percent.
        /// </summary>
        public double abs_pc
        {
            set { _abs_pc = value; }
            get { return _abs_pc; }
        }

        /// <summary>
        /// Get/Set standard fixed window plus value.
        /// </summary>

        public double std_fixed_win_plus
        {
            set { _std_fixed_win_plus = value; }
            get { return _std_fixed_win_plus; }
        }

        /// <summary>
        /// Get/Set standard fixed window minus value.
        /// </summary>
        public double std_fixed_win_minus
        {
            set { _std_fixed_win_minus = value; }
            get { return _std_fixed_win_minus; }
        }

        /// <summary>
        /// Get/Set standard percent window plus value.
        /// </summary>

        public double std_pc_win_plus
        {
            set { _std_pc_win_plus = value; }
            get { return _std_pc_win_plus; }
        }

        /// <summary>
        /// Get/Set standard percent window minus value.
        /// </summary>
        public double std_pc_win_minus
        {
            set { _std_pc_win_minus = value; }
            get { return _std_pc_win_minus; }
        }

        /// <summary>
        /// Get/Set reference fixed window plus value.
        /// </summary>
        public double ref_fixed_win_plus
        {
            set { _ref_fixed_win_plus = value; }
            get { return _ref_fixed_win_plus; }
        }

        /// <summary>
        /// Get/Set reference fixed window minus value.
        /// </summary>
        public double ref_fixed_win_minus
        {
            set { _ref_fixed_win_minus = value; }
            get { return _ref_fixed_win_minus; }
        }

        /// <summary>
        /// Get/Set reference percent window plus value.
        /// </summary>
        public double ref_pc_win_plus
        {
            set { _ref_pc_win_plus = value; }
            get { return _ref_pc_win_plus; }
        }

        /// <summary>
        /// Get/Set reference percent window minus value.
        /// </summary>
        public double ref_pc_win_minus
        {
            set { _ref_pc_win_minus = value; }
            get { return _ref_pc_win_minus; }
        }

        /// <summary>
        /// Get/Set number of standard peaks.
        /// </summary>
        public int num_std_pks
        {
            set { _num_std_pks = value; }
            get { return _num_std_pks; }
        }

        /// <summary>
        /// Get/Set number of reference peaks.
        /// </summary>
        public int num_ref_pks
        {
            set { _num_ref_pks = value; }
            get { return _num_ref_pks; }
        }

        /// <summary>
        /// method to initialize the values from Datarow to the pidm data structure
        /// </summary>
        /// <param name="pidmRset">corresponding Recordset</param>

        public void ReadValues(Recordset pidmRset)
        {
            // Any exception is written to the console and passed on to the caller. Fields read before the
            // failure keep their new values and the later ones keep their old values, so a failed
            // read can leave a mix of two rows.
            try
            {
                //Read the values off the recordset given to this function.
                object tempVal;
                tempVal = pidmRset.Fields["pk_id_mode"].Value;
                // Unboxing straight to int needs a boxed Int32. A 16-bit or DBNull value in this
                // column throws here.
                pk_id_mode = (int)tempVal;
                tempVal = pidmRset.Fields["ref_pk"].Value;
                ref_pk = (int)tempVal;
                tempVal = pidmRset.Fields["abs_upper"].Value;
                // Unboxing needs a boxed single-precision float. Widening keeps the float's
                // rounding, e.g. 0.1f reads back as 0.100000001490116.
                abs_upper = (float)tempVal;
                tempVal = pidmRset.Fields["abs_lower"].Value;
                abs_lower = (float)tempVal;
                tempVal = pidmRset.Fields["abs_pc"].Value;
                abs_pc = (float)tempVal;
                tempVal = pidmRset.Fields["std_fixed_win_plus"].Value;
                std_fixed_win_plus = (float)tempVal;
                tempVal = pidmRset.Fields["std_fixed_win_minus"].Value;
                std_fixed_win_minus = (float)tempVal;
                tempVal = pidmRset.Fields["std_pc_win_plus"].Value;
                std_pc_win_plus = (float)tempVal;
                tempVal = pidmRset.Fields["std_pc_win_minus"].Value;
                std_pc_win_minus = (float)tempVal;
                tempVal = pidmRset.Fields["ref_fixed_win_plus"].Value;
                ref_fixed_win_plus = (float)tempVal;
                tempVal = pidmRset.Fields["ref_fixed_win_minus"].Value;
                ref_fixed_win_minus = (float)tempVal;
                tempVal = pidmRset.Fields["ref_pc_win_plus"].Value;
                ref_pc_win_plus = (float)tempVal;
                tempVal = pidmRset.Fields["ref_pc_win_minus"].Value;
                ref_pc_win_minus = (float)tempVal;
                tempVal = pidmRset.Fields["num_std_pks"].Value;
                // Both peak counts must arrive as Int32, unlike num_gps in the GPT row, which is
                // read as a 16-bit value.
                num_std_pks = (int)tempVal;
                tempVal = pidmRset.Fields["num_ref_pks"].Value;
                num_ref_pks = (int)tempVal;
            }
            catch (Exception exe)
            {
                Console.Write(exe);
                throw;
            }
        }
    }

}
