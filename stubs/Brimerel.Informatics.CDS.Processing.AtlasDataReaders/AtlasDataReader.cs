// Stand-in for the maker's workbook reader (Brimerel.Informatics.CDS.Processing.AtlasDataReaders.AtlasDataReader):
// reads a workbook folder of plain text files, one per result set (see ResultSetFile), instead of the CDS database.
using System;
using System.Collections.Generic;
using System.IO;

namespace Brimerel.Informatics.CDS.Processing.AtlasDataReaders
{
    /// <summary>Result sets asked for by name.</summary>
    internal enum DRSID { ANA, VSAM, ANAST, INJST, FIELD, CPS, CALM, VCHANNEL, WBMT, EXDD, EXDM, EXDI, VHIST, AUDEVT }

    /// <summary>Result sets of the summary (Neo) side.</summary>
    internal enum ResultSets { eNeoOADetFileRS, eNeoOASumVChanPath }

    internal class AtlasDataReader
    {
        // Numbered result sets: the file name each is kept under and the table that holds its rows.
        static readonly Dictionary<int, Tuple<string, Func<ADRTableBase>>> Numbered = new Dictionary<int, Tuple<string, Func<ADRTableBase>>>
        {
            { 1, Rs("INJ", () => new ADR_INJTable()) },
            { 3, Rs("ISTD", () => new ADR_ISTDTable()) },
            { 9, Rs("STD", () => new ADR_STDTable()) },
            { 16777216, Rs("SCM", () => new ADR_SCMTable()) },
            { 16777219, Rs("CALM", () => new ADR_CALMTable()) },
            { 16777220, Rs("CALC", () => new ADR_CALCTable()) },
            { 16777221, Rs("CALV", () => new ADR_CALVTable()) },
            { 16777223, Rs("PPA", () => new ADR_PPATable()) },
            { 16777225, Rs("PIDP", () => new ADR_PIDPTable()) },
            { 16777229, Rs("CALS", () => new ADR_CALSTable()) },
            { 16777231, Rs("GIDM", () => new ADR_GIDMTable()) },
            { 16777273, Rs("PPA3", () => new ADR_PPA3Table()) },
            { 16777283, Rs("CHANNEL", () => new ADR_CHANNELTable()) },
            { 33554433, Rs("PK", () => new ADR_PKTable()) },
            { 33554434, Rs("PKG", () => new ADR_PKGTable()) },
            { 33554435, Rs("PKM", () => new ADR_PKMTable()) },
            { 33554436, Rs("GIDG", () => new ADR_GIDGTable()) },
            { 33554447, Rs("PKT", () => new ADR_PKTTable()) },
            { 33554449, Rs("LIBSRCHRES", () => new ADRTable<LIBSRCHRESData>()) },
            { 33554451, Rs("IRCRESULT", () => new ADRTable<IRCRESULTData>()) },
            { 184614925, Rs("V.PPA3", () => new ADR_PPA3Table()) },
            { 184614927, Rs("V.VTIE", () => new ADR_VTIETable()) },
            { 184614928, Rs("V.VTIC", () => new ADR_VTICTable()) },
            { 201326602, Rs("SU.INJ", () => new ADR_INJTable()) },
            { 201326612, Rs("SI.INJ", () => new ADR_INJTable()) },
            { 201326613, Rs("SI.PPA", () => new ADR_PPATable()) },
            { 201326622, Rs("SP.INJ", () => new ADR_INJTable()) },
            { 201326623, Rs("SP.PIDP", () => new ADR_PIDPTable()) },
            { 201326632, Rs("SC.INJ", () => new ADR_INJTable()) },
            { 201326633, Rs("SC.CALS", () => new ADR_CALSTable()) },
            { 201326634, Rs("SC.ISTD", () => new ADR_ISTDTable()) },
            { 201326642, Rs("SQ.INJ", () => new ADR_INJTable()) },
            { 201326643, Rs("SQ.CALM", () => new ADR_CALMTable()) },
            { 201326644, Rs("SQ.CALC", () => new ADR_CALCTable()) },
            { 201326645, Rs("SQ.CALV", () => new ADR_CALVTable()) },
            { 201326646, Rs("SQ.SQCST", () => new ADR_SQCSTTable()) },
            { 201326653, Rs("SU.PPA3", () => new ADR_PPA3Table()) },
        };

        static readonly Dictionary<DRSID, Func<ADRTableBase>> Named = new Dictionary<DRSID, Func<ADRTableBase>>
        {
            { DRSID.ANA, () => new ADR_ANATable() },
            { DRSID.VSAM, () => new ADR_VSAMTable() },
            { DRSID.ANAST, () => new ADRTable<ANASTData>() },
            { DRSID.INJST, () => new ADR_INJSTTable() },
            { DRSID.FIELD, () => new ADRTable<FIELDData>() },
            { DRSID.CPS, () => new ADR_CPSTable() },
            { DRSID.CALM, () => new ADR_CALMTable() },
            { DRSID.VCHANNEL, () => new ADR_VCHANNELTable() },
            { DRSID.WBMT, () => new ADR_WbMthTable() },
            { DRSID.EXDD, () => new ADRTable<EXDDData>() },
            { DRSID.EXDM, () => new ADRTable<EXDDData>() },
            { DRSID.EXDI, () => new ADRTable<EXDIData>() },
            { DRSID.VHIST, () => new AdrVhistTable() },
            { DRSID.AUDEVT, () => new AdrAudevtTable() },
        };

        static Tuple<string, Func<ADRTableBase>> Rs(string name, Func<ADRTableBase> table)
        {
            return Tuple.Create(name, table);
        }

        string _folder;

        /// <summary>Opens the workbook: its folder must hold the ANA result set.</summary>
        public bool Open(string shortId, string workbookFolder)
        {
            _folder = workbookFolder;
            return File.Exists(ResultSetFile("ANA"));
        }

        public void Close()
        {
            _folder = null;
        }

        public object GetSpecificRS(DRSID id, int sample, int injection, int channel)
        {
            return Read(id.ToString(), Named[id](), sample, injection, channel);
        }

        public object GetSpecificRS(ResultSets id, int sample, int injection, int channel)
        {
            if (id == ResultSets.eNeoOADetFileRS)
                return Read("DETFILE", new ADR_DETFILETable(), sample, injection, channel);
            return Read("VCHANNEL", new ADR_VCHANNELTable(), sample, injection, channel);
        }

        public object GetSpecificRS(int id, int sample, int injection, int channel)
        {
            Tuple<string, Func<ADRTableBase>> rs;
            if (!Numbered.TryGetValue(id, out rs))
                throw new ArgumentException("Unknown result set " + id);
            return Read(rs.Item1, rs.Item2(), sample, injection, channel);
        }

        /// <summary>
        /// The instrument the methods were acquired on: the first line of Instrument.txt, source 3 (folder name).
        /// </summary>
        public string GetInstrumentId(ref uint source)
        {
            string file = Path.Combine(_folder, "Instrument.txt");
            if (!File.Exists(file))
                return null;
            source = 3;
            return File.ReadAllLines(file)[0].Trim();
        }

        /// <summary>
        /// The instrument method (snapshot type 0) or state snapshot (type 1) of a sample and injection:
        /// the file InstrMethod.S.I.T.cfsml, whose first line is the method id.
        /// </summary>
        public string GetInstrMethodCfsml(string instrumentId, int sample, int injection, uint snapshotType, ref string methodId)
        {
            string file = Path.Combine(_folder, string.Format("InstrMethod.{0}.{1}.{2}.cfsml", sample, snapshotType == 0 ? 0 : injection, snapshotType));
            if (!File.Exists(file))
                throw new InvalidOperationException(string.Format("No instrument method on {0} for sample {1}, injection {2}", instrumentId, sample, injection));
            string[] lines = File.ReadAllLines(file);
            methodId = lines[0];
            return string.Join(Environment.NewLine, lines, 1, lines.Length - 1);
        }

        /// <summary>The file of a result set: NAME.txt in the workbook folder.</summary>
        string ResultSetFile(string name)
        {
            return Path.Combine(_folder, name + ".txt");
        }

        object Read(string name, ADRTableBase table, int sample, int injection, int channel)
        {
            if (_folder == null)
                throw new InvalidOperationException("The workbook is not open");
            string file = ResultSetFile(name);
            if (File.Exists(file))
                table.Load(File.ReadAllLines(file), sample, injection, channel);
            return table;
        }
    }
}
