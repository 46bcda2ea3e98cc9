/*
 * Holds on/off switches, text settings and EmailOption choices as paired inj_ and ana_ values,
 * each behind a property that stores and returns it unchanged. An instance is made empty, from all
 * 36 values at once, or as a copy of another instance. There is no other behavior, so any rule
 * tying a switch to its text setting, such as inj_CSV to inj_CSVFolder, is left to the callers.
 */
using System;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// [Serializable] stores every private field by name, so renaming a field such as
    /// _inj_email_option changes the saved form even though its property name stays the same.
    /// </summary>
    [Serializable]
    internal class cfs_scm_data
    {
        /// <summary>
        /// The twelve bools from _inj_sub to _inj_specproc are independent switches; nothing here
        /// makes one depend on another.
        /// </summary>
        private bool _inj_sub;
        private bool _inj_integ;
        private bool _inj_ident;
        private bool _inj_cal;
        private bool _inj_quant;
        private bool _inj_rept;
        private bool _inj_exp;
        private bool _ana_cal;
        private bool _ana_quant;
        private bool _ana_rept;
        private bool _ana_exp;
        private bool _inj_specproc;
        /// <summary>
        /// These save, no-print and email switches are declared ana_ first, then inj_, and the long
        /// constructor takes them in that same order.
        /// </summary>
        private bool _ana_save_report;
        private bool _inj_save_report;
        private bool _ana_no_print;
        private bool _inj_no_print;
        private bool _ana_email_report;
        private bool _inj_email_report;
        /// <summary>
        /// In the long constructor these six strings come right after inj_specproc, before the six
        /// switches declared above them; they start as null and stay null unless set.
        /// </summary>
        private string _inj_printer_name;
        private string _int_report_method;
        private string _inj_export_method;
        private string _ana_printer_name;
        private string _ana_report_method;
        private string _ana_export_method;
        /// <summary>
        /// The two EmailOption fields are exposed as InjEmailOption and AnaEmailOption rather than
        /// by their field names, and the long constructor takes the ana_ option before the inj_
        /// one, the reverse of the field order.
        /// </summary>
        private EmailOption _inj_email_option;
        private EmailOption _ana_email_option;
        /// <summary>
        /// The email-user strings also come ana_ first in the long constructor; each is stored as
        /// one string that nothing here splits or checks.
        /// </summary>
        private string _inj_email_users;
        private string _ana_email_users;
        /// <summary>
        /// Each export switch has a folder string of the same prefix, inj_ANDI with inj_ANDIFolder
        /// and so on; a folder is stored even when its switch is false, and may stay null.
        /// </summary>
        private bool _inj_ANDI;
        private bool _inj_CSV;
        private string _inj_ANDIFolder;
        private string _inj_CSVFolder;
        private bool _ana_ANDI;
        private bool _ana_CSV;
        private string _ana_ANDIFolder;
        private string _ana_CSVFolder;

        public bool inj_sub
        {
            get { return _inj_sub; }
            set { _inj_sub = value; }
        }

        public bool inj_integ
        {
            get { return _inj_integ; }
            set { _inj_integ = value; }
        }

        public bool inj_ident
        {
            get { return _inj_ident; }
            set { _inj_ident = value; }
        }

        public bool inj_cal
        {
            get { return _inj_cal; }
            set { _inj_cal = value; }
        }

        public bool inj_quant
        {
            get { return _inj_quant; }
            set { _inj_quant = value; }
        }

        public bool inj_rept
        {
            get { return _inj_rept; }
            set { _inj_rept = value; }
        }

        public bool inj_exp
        {
            get { return _inj_exp; }
            set { _inj_exp = value; }
        }

        public bool ana_cal
        {
            get { return _ana_cal; }
            set { _ana_cal = value; }
        }

        public bool ana_quant
        {
            get { return _ana_quant; }
            set { _ana_quant = value; }
        }

        public bool ana_rept
        {
            get { return _ana_rept; }
            set { _ana_rept = value; }
        }

        public bool ana_exp
        {
            get { return _ana_exp; }
            set { _ana_exp = value; }
        }

        public bool inj_specproc
        {
            get { return _inj_specproc; }
            set { _inj_specproc = value; }
        }

        public bool ana_save_report
        {
            get { return _ana_save_report; }
            set { _ana_save_report = value; }
        }

        public bool inj_save_report
        {
            get { return _inj_save_report; }
            set { _inj_save_report = value; }
        }

        public string inj_printer_name
        {
            get { return _inj_printer_name; }
            set { _inj_printer_name = value; }
        }

        public string int_report_method
        {
            get { return _int_report_method; }
            set { _int_report_method = value; }
        }

        public string inj_export_method
        {
            get { return _inj_export_method; }
            set { _inj_export_method = value; }
        }

        public string ana_printer_name
        {
            get { return _ana_printer_name; }
            set { _ana_printer_name = value; }
        }

        public string ana_report_method
        {
            get { return _ana_report_method; }
            set { _ana_report_method = value; }
        }

        public string ana_export_method
        {
            get { return _ana_export_method; }
            set { _ana_export_method = value; }
        }

        public bool ana_no_print
        {
            get { return _ana_no_print; }
            set { _ana_no_print = value; }
        }

        public bool inj_no_print
        {
            get { return _inj_no_print; }
            set { _inj_no_print = value; }
        }

        public bool ana_email_report
        {
            get { return _ana_email_report; }
            set { _ana_email_report = value; }
        }

        public bool inj_email_report
        {
            get { return _inj_email_report; }
            set { _inj_email_report = value; }
        }

        /// <summary>
        /// These property names use PascalCase, while the backing fields and the constructor
        /// parameters use the inj_ and ana_ spelling.
        /// </summary>
        public EmailOption InjEmailOption
        {
            get { return _inj_email_option; }
            set { _inj_email_option = value; }
        }

        public EmailOption AnaEmailOption
        {
            get { return _ana_email_option; }
            set { _ana_email_option = value; }
        }

        public string inj_email_users
        {
            get { return _inj_email_users; }
            set { _inj_email_users = value; }
        }

        public string ana_email_users
        {
            get { return _ana_email_users; }
            set { _ana_email_users = value; }
        }

        public bool inj_ANDI
        {
            get { return _inj_ANDI; }
            set { _inj_ANDI = value; }
        }

        public bool inj_CSV
        {
            get { return _inj_CSV; }
            set { _inj_CSV = value; }
        }

        public string inj_ANDIFolder
        {
            get { return _inj_ANDIFolder; }
            set { _inj_ANDIFolder = value; }
        }

        public string inj_CSVFolder
        {
            get { return _inj_CSVFolder; }
            set { _inj_CSVFolder = value; }
        }

        public bool ana_ANDI
        {
            get { return _ana_ANDI; }
            set { _ana_ANDI = value; }
        }

        public bool ana_CSV
        {
            get { return _ana_CSV; }
            set { _ana_CSV = value; }
        }

        public string ana_ANDIFolder
        {
            get { return _ana_ANDIFolder; }
            set { _ana_ANDIFolder = value; }
        }

        public string ana_CSVFolder
        {
            get { return _ana_CSVFolder; }
            set { _ana_CSVFolder = value; }
        }

        /// <summary>
        /// Leaves every bool false, every string null and both EmailOption fields at their type's
        /// default until the setters run.
        /// </summary>
        public cfs_scm_data()
        {
        }

        /// <summary>
        /// Parameter order follows neither the field order nor the property order: inj_specproc is
        /// followed by the six strings, then the six save, print and email switches ana_ first,
        /// then the EmailOption and email-user pairs ana_ first, then the eight export values.
        /// Adjacent parameters of the same type are told apart only by position, so a swapped pair
        /// still compiles.
        /// </summary>
        public cfs_scm_data(
            bool inj_sub,
            bool inj_integ,
            bool inj_ident,
            bool inj_cal,
            bool inj_quant,
            bool inj_rept,
            bool inj_exp,
            bool ana_cal,
            bool ana_quant,
            bool ana_rept,
            bool ana_exp,
            bool inj_specproc,
            string inj_printer_name,
            string int_report_method,
            string inj_export_method,
            string ana_printer_name,
            string ana_report_method,
            string ana_export_method,
            bool ana_save_report,
            bool inj_save_report,
            bool ana_no_print,
            bool inj_no_print,
            bool ana_email_report,
            bool inj_email_report,
            EmailOption ana_email_option,
            EmailOption inj_email_option,
            string ana_email_users,
            string inj_email_users,
            bool inj_ANDI,
            bool inj_CSV,
            string inj_ANDIFolder,
            string inj_CSVFolder,
            bool ana_ANDI,
            bool ana_CSV,
            string ana_ANDIFolder,
            string ana_CSVFolder)
        {
            // Each argument is stored unchanged; null strings are kept as null, not turned into
            // empty text.
            _inj_sub = inj_sub;
            _inj_integ = inj_integ;
            _inj_ident = inj_ident;
            _inj_cal = inj_cal;
            _inj_quant = inj_quant;
            _inj_rept = inj_rept;
            _inj_exp = inj_exp;
            _ana_cal = ana_cal;
            _ana_quant = ana_quant;
            _ana_rept = ana_rept;
            _ana_exp = ana_exp;
            _inj_specproc = inj_specproc;
            _inj_printer_name = inj_printer_name;
            _int_report_method = int_report_method;
            _inj_export_method = inj_export_method;
            _ana_printer_name = ana_printer_name;
            _ana_report_method = ana_report_method;
            _ana_export_method = ana_export_method;
            _ana_save_report = ana_save_report;
            _inj_save_report = inj_save_report;
            _ana_no_print = ana_no_print;
            _inj_no_print = inj_no_print;
            _ana_email_report = ana_email_report;
            _inj_email_report = inj_email_report;
            // The ana_ option is assigned before the inj_ one, matching the parameter order, so
            // each value still reaches the field of its own name.
            _ana_email_option = ana_email_option;
            _inj_email_option = inj_email_option;
            _ana_email_users = ana_email_users;
            _inj_email_users = inj_email_users;
            _inj_ANDI = inj_ANDI;
            _inj_CSV = inj_CSV;
            _inj_ANDIFolder = inj_ANDIFolder;
            _inj_CSVFolder = inj_CSVFolder;
            _ana_ANDI = ana_ANDI;
            _ana_CSV = ana_CSV;
            _ana_ANDIFolder = ana_ANDIFolder;
            _ana_CSVFolder = ana_CSVFolder;
        }

        /// <summary>
        /// Copies all 36 values through the source's public properties, reading the email options
        /// through AnaEmailOption and InjEmailOption; the strings are shared by reference, which
        /// leaves the two objects independent because .NET strings cannot be changed. A null source
        /// throws NullReferenceException.
        /// </summary>
        public cfs_scm_data(
            cfs_scm_data from)
        {
            _inj_sub = from.inj_sub;
            _inj_integ = from.inj_integ;
            _inj_ident = from.inj_ident;
            _inj_cal = from.inj_cal;
            _inj_quant = from.inj_quant;
            _inj_rept = from.inj_rept;
            _inj_exp = from.inj_exp;
            _ana_cal = from.ana_cal;
            _ana_quant = from.ana_quant;
            _ana_rept = from.ana_rept;
            _ana_exp = from.ana_exp;
            _inj_specproc = from.inj_specproc;
            _inj_printer_name = from.inj_printer_name;
            _int_report_method = from.int_report_method;
            _inj_export_method = from.inj_export_method;
            _ana_printer_name = from.ana_printer_name;
            _ana_report_method = from.ana_report_method;
            _ana_export_method = from.ana_export_method;
            _ana_save_report = from.ana_save_report;
            _inj_save_report = from.inj_save_report;
            _ana_no_print = from.ana_no_print;
            _inj_no_print = from.inj_no_print;
            _ana_email_report = from.ana_email_report;
            _inj_email_report = from.inj_email_report;
            // A field added to the class must also be added to this list and to the long
            // constructor, or copies will leave it at its default.
            _ana_email_option = from.AnaEmailOption;
            _inj_email_option = from.InjEmailOption;
            _ana_email_users = from.ana_email_users;
            _inj_email_users = from.inj_email_users;
            _inj_ANDI = from.inj_ANDI;
            _inj_CSV = from.inj_CSV;
            _inj_ANDIFolder = from.inj_ANDIFolder;
            _inj_CSVFolder = from.inj_CSVFolder;
            _ana_ANDI = from.ana_ANDI;
            _ana_CSV = from.ana_CSV;
            _ana_ANDIFolder = from.ana_ANDIFolder;
            _ana_CSVFolder = from.ana_CSVFolder;
        }
    }
}
