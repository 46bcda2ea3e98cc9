/*
 * Holds one record of gp_, curv_ and pk-range values plus a GroupFeaturesValues setting, and can
 * write itself out as C# source text that rebuilds an equal object. An instance is made empty and
 * filled through the properties, built in one call from all thirteen values, or cloned from
 * another instance field by field. ExportInitializer emits the values in exactly the order of the
 * thirteen-parameter constructor, so the generated text compiles only while those two lists stay
 * in step.
 */
using System;
using System.Globalization;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// [Serializable] lets runtime formatters save every private field below by name, so renaming
    /// or retyping a field changes the saved form and may stop previously saved data from loading.
    /// </summary>
    [Serializable]
    internal class cfs_pkg_data
    {
        private int _gp_no;
        private double _gp_left_x;
        private double _gp_left_y;
        private double _gp_right_x;
        private double _gp_right_y;
        private double _pk_gp_curv;
        private GroupFeaturesValues _features;
        /// <summary>
        /// start_pk and end_pk are plain ints; nothing here checks that start_pk is not greater
        /// than end_pk or that either lies in any range.
        /// </summary>
        private int _start_pk;
        private int _end_pk;
        private double _curv_left_x;
        private double _curv_left_y;
        private double _curv_right_x;
        private double _curv_right_y;

        public int gp_no
        {
            get { return _gp_no; }
            set { _gp_no = value; }
        }

        public double gp_left_x
        {
            get { return _gp_left_x; }
            set { _gp_left_x = value; }
        }

        public double gp_left_y
        {
            get { return _gp_left_y; }
            set { _gp_left_y = value; }
        }

        public double gp_right_x
        {
            get { return _gp_right_x; }
            set { _gp_right_x = value; }
        }

        public double gp_right_y
        {
            get { return _gp_right_y; }
            set { _gp_right_y = value; }
        }

        public double pk_gp_curv
        {
            get { return _pk_gp_curv; }
            set { _pk_gp_curv = value; }
        }

        public GroupFeaturesValues features
        {
            get { return _features; }
            set { _features = value; }
        }

        public int start_pk
        {
            get { return _start_pk; }
            set { _start_pk = value; }
        }

        public int end_pk
        {
            get { return _end_pk; }
            set { _end_pk = value; }
        }

        public double curv_left_x
        {
            get { return _curv_left_x; }
            set { _curv_left_x = value; }
        }

        public double curv_left_y
        {
            get { return _curv_left_y; }
            set { _curv_left_y = value; }
        }

        public double curv_right_x
        {
            get { return _curv_right_x; }
            set { _curv_right_x = value; }
        }

        public double curv_right_y
        {
            get { return _curv_right_y; }
            set { _curv_right_y = value; }
        }

        /// <summary>
        /// Leaves every number at 0 and features at its type's default until the setters run.
        /// </summary>
        public cfs_pkg_data()
        {
        }

        /// <summary>
        /// This parameter order is the contract ExportInitializer writes against; adding, removing
        /// or reordering a parameter must be mirrored there or the generated call will not match.
        /// </summary>
        public cfs_pkg_data(
            int gp_no,
            double gp_left_x,
            double gp_left_y,
            double gp_right_x,
            double gp_right_y,
            double pk_gp_curv,
            GroupFeaturesValues features,
            int start_pk,
            int end_pk,
            double curv_left_x,
            double curv_left_y,
            double curv_right_x,
            double curv_right_y)
        {
            _gp_no = gp_no;
            _gp_left_x = gp_left_x;
            _gp_left_y = gp_left_y;
            _gp_right_x = gp_right_x;
            _gp_right_y = gp_right_y;
            _pk_gp_curv = pk_gp_curv;
            _features = features;
            _start_pk = start_pk;
            _end_pk = end_pk;
            _curv_left_x = curv_left_x;
            _curv_left_y = curv_left_y;
            _curv_right_x = curv_right_x;
            _curv_right_y = curv_right_y;
        }

        /// <summary>
        /// Copies each of the thirteen values through the source's public getters; passing null
        /// throws NullReferenceException on the first read.
        /// </summary>
        public cfs_pkg_data(cfs_pkg_data from)
        {
            _gp_no = from.gp_no;
            _gp_left_x = from.gp_left_x;
            _gp_left_y = from.gp_left_y;
            _gp_right_x = from.gp_right_x;
            _gp_right_y = from.gp_right_y;
            _pk_gp_curv = from.pk_gp_curv;
            _features = from.features;
            _start_pk = from.start_pk;
            _end_pk = from.end_pk;
            _curv_left_x = from.curv_left_x;
            _curv_left_y = from.curv_left_y;
            _curv_right_x = from.curv_right_x;
            _curv_right_y = from.curv_right_y;
        }

        /// <summary>
        /// Appends one constructor-call expression to writer with no trailing semicolon or newline,
        /// so the caller decides what surrounds it.
        /// </summary>
        public void ExportInitializer(ExportUtility writer)
        {
            writer.Write("new cfs_pkg_data(");
            writer.Write(_gp_no.ToString() + ", ");
            // Doubles use the invariant culture so the decimal point is always a dot: under a
            // culture that writes 1.5 as "1,5", current-culture text would turn one argument into
            // two and break the generated call.
            writer.Write(_gp_left_x.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_gp_left_y.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_gp_right_x.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_gp_right_y.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_pk_gp_curv.ToString(CultureInfo.InvariantCulture) + ", ");
            // The enum's text comes from ExportUtility.describe_enum, so its form in the output is
            // whatever that helper returns.
            writer.Write(ExportUtility.describe_enum(_features) + ", ");
            writer.Write(_start_pk.ToString() + ", ");
            writer.Write(_end_pk.ToString() + ", ");
            writer.Write(_curv_left_x.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_curv_left_y.ToString(CultureInfo.InvariantCulture) + ", ");
            writer.Write(_curv_right_x.ToString(CultureInfo.InvariantCulture) + ", ");
            // The last value closes the parenthesis instead of adding a separator, giving output
            // shaped like "new cfs_pkg_data(3, 0.5, ..., 1.25)".
            writer.Write(_curv_right_y.ToString(CultureInfo.InvariantCulture) + ")");
        }
    }
}
