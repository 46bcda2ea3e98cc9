// Stand-in for the maker's VI library: the MS method editor that an MS driver installs and the host's MS page hosts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace BrimerelFisher.Janus.VI
{
    public interface IMethodEditor
    {
        /// <summary>Which of the two controls shows the editor.</summary>
        UserControlType UserControlType { get; }
        UserControl WinFormsControl { get; }
        System.Windows.FrameworkElement WPFControl { get; }

        MethodRuntimeType RuntimeType { get; }
        TimeSpan Runtime { get; set; }
        bool IsModified { get; }
        /// <summary>Reading it checks the method; each problem is raised as StatusChanged.</summary>
        bool IsValid { get; }
        event EventHandler<StatusMsgEventArgs> StatusChanged;

        /// <summary>The device's configuration (or null), whether the instrument is remote, and extensions.</summary>
        void Initialize(Stream configuration, bool isRemote, Dictionary<string, object> extensions);
        void LoadMethod(Dictionary<string, Stream> streams);
        void CreateNewMethod();
        /// <summary>Writes the method into the streams named by StreamNamesToSave.</summary>
        void SaveMethod(Dictionary<string, Stream> streams);
        IList<string> StreamNamesToSave { get; }
        /// <summary>The method as a report (CmFormattedData XML).</summary>
        string MethodReportText { get; }
    }
}
