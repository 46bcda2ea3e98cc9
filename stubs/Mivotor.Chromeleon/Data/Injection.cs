// Stand-in for the host's injection (Mivotor.Chromeleon.Data): its properties, processing method and data, and its commit.
using System;
using System.Globalization;
using System.Transactions;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>A property of a data item: its value, null when not set.</summary>
    public class DataProperty<T>
    {
        public T Value { get; set; }
    }

    public interface IInjection : IParentItem
    {
        DataProperty<string> Position { get; }
        /// <summary>The sample type (SampleType as a number).</summary>
        DataProperty<double?> Type { get; }
        DataProperty<string> Comment { get; }
        DataProperty<int?> Status { get; }
        DataProperty<DateTime?> InjectTime { get; }
        IParentItem Parent { get; set; }
        IProcessingMethod ProcessingMethod { get; set; }
        IInjectionImport CreateImportInterface();
    }

    /// <summary>Writes an imported injection and its data into the store.</summary>
    public interface IInjectionImport : IDisposable
    {
        void Commit();
    }

    public enum SampleType
    {
        Undefined,
        Sample,
        Standard,
        Blank,
    }

    public class Injection : DataItem, IInjection
    {
        private IParentItem m_Parent;

        public Injection(string name)
        {
            Name = name;
        }

        public DataProperty<string> Position { get; } = new DataProperty<string>();
        public DataProperty<double?> Type { get; } = new DataProperty<double?>();
        public DataProperty<string> Comment { get; } = new DataProperty<string>();
        public DataProperty<int?> Status { get; } = new DataProperty<int?>();
        public DataProperty<DateTime?> InjectTime { get; } = new DataProperty<DateTime?>();
        public IProcessingMethod ProcessingMethod { get; set; }
        /// <summary>Set by Commit: the cache transaction scope (numbered as opened) it was written in, 0 outside one.</summary>
        public int? CommittedInScope { get; private set; }

        public IParentItem Parent
        {
            get { return m_Parent; }
            set { Reparent(this, ref m_Parent, value); }
        }

        public IInjectionImport CreateImportInterface()
        {
            return new Import(this);
        }

        public override string Describe()
        {
            string type = Type.Value.HasValue ? ((SampleType)(int)Type.Value.Value).ToString() : "";
            return "Injection '" + Name + "' position=" + Position.Value + " type=" + type + " comment=" + Comment.Value + " status=" + Status.Value
                + " inject time=" + (InjectTime.Value.HasValue ? InjectTime.Value.Value.ToString("s", CultureInfo.InvariantCulture) : "")
                + " processing method=" + ProcessingMethod?.Name + (CommittedInScope.HasValue ? " committed in scope " + CommittedInScope : " not committed");
        }

        private sealed class Import : IInjectionImport
        {
            private readonly Injection m_Injection;

            public Import(Injection injection)
            {
                m_Injection = injection;
            }

            public void Commit()
            {
                m_Injection.CommittedInScope = Transaction.Current == null ? 0 : CacheTransactionScope.Innermost?.Number ?? 0;
            }

            public void Dispose()
            {
            }
        }
    }
}
