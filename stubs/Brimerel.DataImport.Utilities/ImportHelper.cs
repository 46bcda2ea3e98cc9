// Stand-in for the maker's data import utilities: import events, grouping and ordering of source files, the injection comment check.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Brimerel.DataImport.Utilities
{
    public static class ImportHelper
    {
        /// <summary>The longest injection comment the host stores.</summary>
        public const int MaxCommentLength = 256;

        /// <summary>Every event an importer raises; the host shows them to the user.</summary>
        public static event EventHandler<ImportEventArgs> ImportEvent;

        public static void RaiseImportEvent(object sender, ImportEventArgs args)
        {
            ImportEvent?.Invoke(sender, args);
        }

        /// <summary>The files by folder (full path), folders in the order first met.</summary>
        public static IEnumerable<KeyValuePair<string, IEnumerable<FileInfo>>> GroupByFolder(IEnumerable<FileInfo> files)
        {
            return files.GroupBy(f => f.DirectoryName).Select(g => new KeyValuePair<string, IEnumerable<FileInfo>>(g.Key, g.ToArray()));
        }

        /// <summary>The files by the date the function gives, earliest first; equal dates keep their order.</summary>
        public static IEnumerable<FileInfo> SortByDate(IEnumerable<FileInfo> files, Func<FileInfo, DateTime> date)
        {
            return files.OrderBy(date).ToArray();
        }

        /// <summary>The comment as the injection can hold it: a longer one is cut to MaxCommentLength, with an event naming the injection.</summary>
        public static string CheckInjectionComment(object sender, string comment, string injectionName)
        {
            if (comment == null || comment.Length <= MaxCommentLength)
                return comment;
            RaiseImportEvent(sender, ImportEventArgs.GeneralError(string.Format(Properties.Resources.CommentShortened, injectionName, MaxCommentLength)));
            return comment.Substring(0, MaxCommentLength);
        }
    }
}
