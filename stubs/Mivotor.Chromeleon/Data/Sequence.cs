// Stand-in for the host's sequence (Mivotor.Chromeleon.Data): its processing methods and injections.
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    public interface ISequence : IParentItem
    {
        ProcessingMethodCollection ProcessingMethods { get; }
        ICollection<IInjection> Injections { get; }
    }

    public interface IProcessingMethod : IDataItem
    {
        new string Name { get; set; }
    }

    public class Sequence : DataItem, ISequence
    {
        public Sequence()
        {
            Name = "Sequence";
            ProcessingMethods = new ProcessingMethodCollection(this);
            Injections = new InjectionCollection(this);
        }

        public ProcessingMethodCollection ProcessingMethods { get; private set; }
        public ICollection<IInjection> Injections { get; private set; }

        private class InjectionCollection : List<IInjection>, ICollection<IInjection>
        {
            private readonly Sequence m_Sequence;

            public InjectionCollection(Sequence sequence)
            {
                m_Sequence = sequence;
            }

            void ICollection<IInjection>.Add(IInjection injection)
            {
                if (!Contains(injection))
                    Add(injection);
                injection.Parent = m_Sequence;
            }
        }
    }

    public class ProcessingMethodCollection : List<IProcessingMethod>
    {
        private readonly Sequence m_Sequence;

        internal ProcessingMethodCollection(Sequence sequence)
        {
            m_Sequence = sequence;
        }

        /// <summary>A new, unnamed processing method of the sequence.</summary>
        public IDataItem AddNew()
        {
            var method = new ProcessingMethod();
            Add(method);
            m_Sequence.Children.Add(method);
            return method;
        }
    }

    public class ProcessingMethod : DataItem, IProcessingMethod
    {
    }
}
