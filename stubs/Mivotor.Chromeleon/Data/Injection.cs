// Stand-in for the host's injection (Mivotor.Chromeleon.Data): its properties, processing method and data, and its commit.
using System;
using System.Globalization;
using System.Transactions;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>A property of a data item: its value, null when not set.</summary>
    public class DataProperty<T>
    {
        public T Value { get; set; }
    }

    public partial interface IInjection : IParentItem
    {
    }

    public static class InjectionImportExtensions
    {
        /// <summary>The import interface of an injection the host made.</summary>
        public static IInjectionImport CreateImportInterface(this IInjection injection)
        {
            return ((Injection)injection).CreateImportInterface();
        }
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

    public partial class Injection : DataItem, IInjection
    {
        public Injection(string name)
        {
            Name = name;
        }

        public StringValue Position { get; set; } = new StringValue();
        public NumericValue Type { get; set; } = new NumericValue();
        public StringValue Comment { get; set; } = new StringValue();
        public NumericValue Status { get; set; } = new NumericValue();
        public DateTimeOffsetValue InjectTime { get; set; } = new DateTimeOffsetValue();
        public IProcessingMethod ProcessingMethod { get; set; }
        /// <summary>Set by Commit: the cache transaction scope (numbered as opened) it was written in, 0 outside one.</summary>
        public int? CommittedInScope { get; private set; }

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
