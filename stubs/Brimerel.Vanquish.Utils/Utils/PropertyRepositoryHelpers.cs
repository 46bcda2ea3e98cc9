// Stand-in for the Vanquish framework's grid helpers: configuration nodes into grid rows and back, and the
// grids' shared cell events.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Brimerel.Vanquish.Utils
{
    public static class PropertyRepositoryHelpers
    {
        /// <summary>One row per node; hidden nodes (hidden="true") only in debug mode.</summary>
        public static void FillBindingList(XmlNodeList nodes, BindingList<PropertyRepository> list, bool debugMode)
        {
            list.Clear();
            foreach (XmlNode node in nodes)
            {
                XmlAttribute hidden = node.Attributes["hidden"];
                if (!debugMode && hidden != null && hidden.Value.ToLowerInvariant() == "true")
                    continue;
                list.Add(new PropertyRepository(node));
            }
        }

        /// <summary>Writes every row's values back into its nodes.</summary>
        public static void ApplyBindingListConfiguration(BindingList<PropertyRepository> list)
        {
            foreach (PropertyRepository row in list)
                foreach (PropertyData data in row.Properties)
                    data.Apply();
        }
    }

    public static class DataGridEventHelpers
    {
        /// <summary>A disabled row (Enabled false) shows grey.</summary>
        public static void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            var grid = (DataGridView)sender;
            var rows = grid.DataSource as BindingList<PropertyRepository>;
            if (rows == null || e.RowIndex < 0 || e.RowIndex >= rows.Count)
                return;
            PropertyData enabled = rows[e.RowIndex].FindProperty("Enabled");
            if (enabled != null && enabled.Value is bool && !(bool)enabled.Value)
                e.CellStyle.ForeColor = SystemColors.GrayText;
        }

        /// <summary>An edit that was accepted clears the row's error.</summary>
        public static void DataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            ((DataGridView)sender).Rows[e.RowIndex].ErrorText = string.Empty;
        }
    }
}
