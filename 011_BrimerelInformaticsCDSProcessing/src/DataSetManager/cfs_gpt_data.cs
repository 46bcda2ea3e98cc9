using System;
using System.IO;
using System.Globalization;
using ADODB;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.Informatics.CDS.Processing.Common;


namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
    /// <summary>
    /// Class representing the GPT Processing data structure.
    /// </summary>
    internal class cfs_gpt_data
    {
        /// <summary>
        /// Each field holds one GPT column, declared in the same order that WriteValues emits them.
        /// </summary>
        private string _total_id;
        private int _num_gps;
        private double _area;
        private double _hght;
        private double _amt_abs_area;
        private double _amt_pc_area;
        private double _amt_norm_area;
        private double _amt_mod_area;
        private double _amt_abs_hght;
        private double _amt_pc_hght;
        private double _amt_norm_hght;
        private double _amt_mod_hght;
        private double _amt_mod_user3;
        private double _amt_mod_user4;
        private double _amt_mod_user5;

        /// <summary>
        /// Get/Set total Id.
        /// </summary>
        public string total_id
        {
            set { _total_id = value; }
            get { return _total_id; }
        }

        /// <summary>
        /// Get/Set number of GPs.
        /// </summary>
        public int num_gps
        {
            set { _num_gps = value; }
            get { return _num_gps; }
        }

        /// <summary>
        /// Get/Set area of the GP.
        /// </summary>
        public double area
        {
            set { _area = value; }
            get { return _area; }
        }

        /// <summary>
        /// Get/Set height of the GP.
        /// </summary>
        public double hght
        {
            set { _hght = value; }
            get { return _hght; }
        }

        /// <summary>
        /// Get/Set calibrated area of the GP.
        /// </summary>
        public double amt_abs_area
        {
            set { _amt_abs_area = value; }
            get { return _amt_abs_area; }
        }

        /// <summary>
        /// Get/Set percent area of the GP.
        /// </summary>
        public double amt_pc_area
        {
            set { _amt_pc_area = value; }
            get { return _amt_pc_area; }
        }

        /// <summary>
        /// Get/Set normailzed area of the GP.
        /// </summary>
        public double amt_norm_area
        {
            set { _amt_norm_area = value; }
            get { return _amt_norm_area; }
        }

        /// <summary>
        /// Get/Set modified area of the GP.
        /// </summary>
        public double amt_mod_area
        {
            set { _amt_mod_area = value; }
            get { return _amt_mod_area; }
        }

        /// <summary>
        /// Get/Set calibrated height of the GP.
        /// </summary>
        public double amt_abs_hght
        {
            set { _amt_abs_hght = value; }
            get { return _amt_abs_hght; }
        }

        /// <summary>
        /// Get/Set percent height of the GP.
        /// </summary>
        public double amt_pc_hght
        {
            set { _amt_pc_hght = value; }
            get { return _amt_pc_hght; }
        }

        /// <summary>
        /// Get/Set normalized height of the GP.
        /// </summary>
        public double amt_norm_hght
        {
            set { _amt_norm_hght = value; }
            get { return _amt_norm_hght; }
        }

        /// <summary>
        /// Get/Set modified height of the GP.
        /// </summary>
        public double amt_mod_hght
        {
            set { _amt_mod_hght = value; }
            get { return _amt_mod_hght; }
        }

        /// <summary>
        /// Get/Set third user modified field.
        /// </summary>
        public double amt_mod_user3
        {
            set { _amt_mod_user3 = value; }
            get { return _amt_mod_user3; }
        }

        /// <summary>
        /// Get/Set fourth user modified field.
        /// </summary>
        public double amt_mod_user4
        {
            set { _amt_mod_user4 = value; }
            get { return _amt_mod_user4; }
        }

        /// <summary>
        /// Get/Set fifth user modified field.
        /// </summary>
        public double amt_mod_user5
        {
            set { _amt_mod_user5 = value; }
            get { return _amt_mod_user5; }
        }

        /// <summary>
        /// method to initialize the values from Datarow to the gpt data structure
        /// </summary>
        /// <param name="gptRset">corresponding Recordset</param>

        public void ReadValues(Recordset gptRset)
        {
            // Any exception is written to the console and passed on to the caller. Fields read before the
            // failure keep their new values and the later ones keep their old values, so a failed
            // read can leave a mix of two rows.
            try
            {
                //Read the values off the recordset given to this function.
                object tempVal;
                tempVal = gptRset.Fields["total_id"].Value;
                // A DBNull id turns into an empty string through ToString, while a null Value
                // throws and ends the read here.
                total_id = tempVal.ToString();
                tempVal = gptRset.Fields["num_gps"].Value;
                // num_gps must arrive as a 16-bit integer. Widening to int means every Int16 value
                // fits, from -32768 to 32767.
                num_gps = (short)tempVal;
                tempVal = gptRset.Fields["area"].Value;
                // Unboxing needs a boxed single-precision float. A double or decimal in this
                // column throws instead of converting.
                area = (float)tempVal;
                tempVal = gptRset.Fields["hght"].Value;
                hght = (float)tempVal;
                tempVal = gptRset.Fields["amt_abs_area"].Value;
                amt_abs_area = (float)tempVal;
                tempVal = gptRset.Fields["amt_pc_area"].Value;
                amt_pc_area = (float)tempVal;
                tempVal = gptRset.Fields["amt_norm_area"].Value;
                amt_norm_area = (float)tempVal;
                tempVal = gptRset.Fields["amt_mod_area"].Value;
                amt_mod_area = (float)tempVal;
                tempVal = gptRset.Fields["amt_abs_hght"].Value;
                amt_abs_hght = (float)tempVal;
                tempVal = gptRset.Fields["amt_pc_hght"].Value;
                amt_pc_hght = (float)tempVal;
                tempVal = gptRset.Fields["amt_norm_hght"].Value;
                amt_norm_hght = (float)tempVal;
                tempVal = gptRset.Fields["amt_mod_hght"].Value;
                amt_mod_hght = (float)tempVal;
                tempVal = gptRset.Fields["amt_mod_user3"].Value;
                amt_mod_user3 = (float)tempVal;
                tempVal = gptRset.Fields["amt_mod_user4"].Value;
                amt_mod_user4 = (float)tempVal;
                tempVal = gptRset.Fields["amt_mod_user5"].Value;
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
            // The return value is false once the header is written and stays true if writing it
            // failed. Passing it back into the next call puts the header on the file only once.
            bool retVal = writeHeader;
            try
            {
                //check and write the header first.
                string fieldLine;
                if (writeHeader == true)
                {
                    // Header names and their order must match the value line below, column for
                    // column.
                    fieldLine = "total_id,";
                    fieldLine += "num_gps,";
                    fieldLine += "area,";
                    fieldLine += "hght,";
                    fieldLine += "amt_abs_area,";
                    fieldLine += "amt_pc_area,";
                    fieldLine += "amt_norm_area,";
                    fieldLine += "amt_mod_area,";
                    fieldLine += "amt_abs_hght,";
                    fieldLine += "amt_pc_hght,";
                    fieldLine += "amt_norm_hght,";
                    fieldLine += "amt_mod_hght,";
                    fieldLine += "amt_mod_user3,";
                    fieldLine += "amt_mod_user4,";
                    fieldLine += "amt_mod_user5,";
                    strmWrite.WriteLine(fieldLine);
                    retVal = false;
                }

                //Write the actual data to the file.
                fieldLine = "\"" + total_id + "\",";
                fieldLine += num_gps.ToString() + ",";
                fieldLine += area.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += hght.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += amt_abs_area.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += amt_pc_area.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += amt_norm_area.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += amt_mod_area.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += amt_abs_hght.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += amt_pc_hght.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += amt_norm_hght.ToString(CultureInfo.InvariantCulture) + ",";
                fieldLine += amt_mod_hght.ToString(CultureInfo.InvariantCulture) + ",";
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

        //Class constructor.
        public cfs_gpt_data()
        {
        }
    }
}
