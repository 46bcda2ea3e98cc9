// Stand-in for the host's data tree (Mivotor.Chromeleon.Data): items with their children, as the host stores what an import creates.
using System.Collections.Generic;
using System.IO;

namespace Mivotor.Chromeleon.Data
{
    public partial interface IDataItem
    {
    }

    public partial interface IParentItem : IDataItem
    {
        IChildCollection Children { get; }
    }

    public abstract partial class DataItem : IParentItem
    {
        /// <summary>The item version every current host reads.</summary>
        public static int CommonMinimumTypeVersion { get { return 1; } }

        public string Name { get; set; }
        public IChildCollection Children { get; } = new ChildCollection();

        /// <summary>What the item holds, in one line.</summary>
        public virtual string Describe()
        {
            return GetType().Name + " '" + Name + "'";
        }

        /// <summary>Writes the item and, indented, its children.</summary>
        public void Write(TextWriter writer, string indent = "")
        {
            writer.WriteLine(indent + Describe());
            foreach (var child in Children)
            {
                var item = child as DataItem;
                if (item != null)
                    item.Write(writer, indent + "  ");
                else
                    writer.WriteLine(indent + "  " + child.Name);
            }
        }

        /// <summary>Moves the item below another parent.</summary>
        protected static void Reparent(IDataItem item, ref IParentItem field, IParentItem parent)
        {
            field?.Children.Remove(item);
            field = parent;
            if (parent != null && !parent.Children.Contains(item))
                parent.Children.Add(item);
        }
    }

    /// <summary>A folder of the data tree: where the host puts an import.</summary>
    public class Folder : DataItem
    {
        public Folder(string name)
        {
            Name = name;
        }
    }
}
