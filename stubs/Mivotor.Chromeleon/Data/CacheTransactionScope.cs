// Stand-in for the host's data cache transactions (Mivotor.Chromeleon.Data): a transaction scope the host writes its cache in, numbered as opened, with its comment and versioning.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Transactions;

namespace Mivotor.Chromeleon.Data
{
    public sealed class CacheTransactionScope : IDisposable
    {
        private static readonly Stack<CacheTransactionScope> s_Open = new Stack<CacheTransactionScope>();
        private static int s_Count;
        private readonly TransactionScope m_Scope = new TransactionScope();

        public CacheTransactionScope()
        {
            Number = ++s_Count;
            s_Open.Push(this);
        }

        public int Number { get; private set; }
        /// <summary>Every scope completed so far, by number.</summary>
        public static IList<int> Completed { get; } = new List<int>();
        internal static CacheTransactionScope Innermost { get { return s_Open.Count == 0 ? null : s_Open.Peek(); } }

        public void Complete()
        {
            m_Scope.Complete();
            Completed.Add(Number);
        }

        public void Dispose()
        {
            if (s_Open.Count > 0 && s_Open.Peek() == this)
                s_Open.Pop();
            m_Scope.Dispose();
        }
    }

    /// <summary>Settings the host keeps on a transaction.</summary>
    public static class TransactionHelper
    {
        private static readonly ConditionalWeakTable<Transaction, Settings> s_Settings = new ConditionalWeakTable<Transaction, Settings>();

        public static void SetTransactionComment(Transaction transaction, string comment)
        {
            s_Settings.GetOrCreateValue(transaction).Comment = comment;
        }

        public static void SetVersioningEnabled(Transaction transaction, bool enabled)
        {
            s_Settings.GetOrCreateValue(transaction).Versioning = enabled;
        }

        /// <summary>The comment set on the transaction, or null.</summary>
        public static string GetTransactionComment(Transaction transaction)
        {
            Settings settings;
            return transaction != null && s_Settings.TryGetValue(transaction, out settings) ? settings.Comment : null;
        }

        private class Settings
        {
            public string Comment;
            public bool Versioning = true;
        }
    }
}
