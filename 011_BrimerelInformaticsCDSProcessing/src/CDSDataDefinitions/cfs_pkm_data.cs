/*
 * Holds a pk_name string, a pk_max_x value and an is_group flag, and its ExportInitializer writes
 * those three, in constructor order, as C# source for a new cfs_pkm_data call.
 */
using System;
using System.Globalization;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    [Serializable]
    internal class cfs_pkm_data
    {
        private string _pk_name;
        private double _pk_max_x;
        private bool _is_group;

        public string pk_name
        {
            get { return _pk_name; }
            set { _pk_name = value; }
        }

        public double pk_max_x
        {
            get { return _pk_max_x; }
            set { _pk_max_x = value; }
        }

        public bool is_group
        {
            get { return _is_group; }
            set { _is_group = value; }
        }

        public cfs_pkm_data()
        {
        }

        public cfs_pkm_data(
            string pk_name,
            double pk_max_x,
            bool is_group)
        {
            _pk_name = pk_name;
            _pk_max_x = pk_max_x;
            _is_group = is_group;
        }

        public cfs_pkm_data(cfs_pkm_data from)
        {
            _pk_name = from.pk_name;
            _pk_max_x = from.pk_max_x;
            _is_group = from.is_group;
        }

        public void ExportInitializer(ExportUtility writer)
        {
            writer.Write("new cfs_pkm_data(");
            // The name goes into a verbatim string literal, so backslashes in it stay literal; a
            // null name concatenates as empty text and comes back as an empty string.
            writer.Write("@\"" + _pk_name + "\", ");
            writer.Write(_pk_max_x.ToString(CultureInfo.InvariantCulture) + ", ");
            // bool.ToString gives "True" or "False", and lowering it yields the C# keywords true
            // and false.
            writer.Write(_is_group.ToString().ToLower() + ")");
        }
    }
}
