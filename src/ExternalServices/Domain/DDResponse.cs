/*
 * DDResponse1 nests plain property classes that together form one object tree: RootObject holds a
 * Document, whose CstmrPmtStsRpt carries a GrpHdr, an OrgnlGrpInfAndSts and an OrgnlPmtInfAndSts,
 * and the last of these holds a list of TxInfAndSt. Each TxInfAndSt has an OrgnlTxRef that reaches
 * down to amounts, mandate data, parties, agents and accounts. None of the classes has behaviour
 * or validation, so any reference property at any level can be null and a reader must check each
 * level before going deeper. ContasBancarias, declared beside it, is a separate two-string pair
 * that the tree does not reference.
 */
using System.Collections.Generic;
namespace Faturacao.ExternalServices.Domain
{
    public class DDResponse1
    { 
        /// <summary>
        /// Has no members, so a mapper that fills RootObject by property name has nothing to store
        /// here beyond the object itself.
        /// </summary>
        public class Xml
        {
        }

        public class GrpHdr
        {
            /// <summary>
            /// Dates and identifiers are kept as raw strings here and across the whole tree, and
            /// nothing parses or checks them, so callers must convert CreDtTm and similar values
            /// themselves.
            /// </summary>
            public string MsgId { get; set; }
            public string CreDtTm { get; set; }
        }

        public class Rsn
        {
            public string Prtry { get; set; }
        }

        public class StsRsnInf
        {
            public Rsn Rsn { get; set; }
        }

        public class NbOfTxsPerSts
        {
            /// <summary>
            /// Counts and sums are strings too, so DtldNbOfTxs and DtldCtrlSum must be parsed
            /// before any arithmetic or comparison.
            /// </summary>
            public string DtldNbOfTxs { get; set; }
            public string DtldSts { get; set; }
            public string DtldCtrlSum { get; set; }
        }

        public class OrgnlGrpInfAndSts
        {
            public string OrgnlMsgId { get; set; }
            public string OrgnlMsgNmId { get; set; }
            public string OrgnlCreDtTm { get; set; }
            public string OrgnlNbOfTxs { get; set; }
            public string OrgnlCtrlSum { get; set; }
            public StsRsnInf StsRsnInf { get; set; }
            public NbOfTxsPerSts NbOfTxsPerSts { get; set; }
        }

        /// <summary>
        /// Has the same shape as Rsn but is a distinct type, so a value of one cannot be assigned
        /// to a property typed as the other; StsRsnInf2 uses this one.
        /// </summary>
        public class Rsn2
        {
            public string Prtry { get; set; }
        }

        public class StsRsnInf2
        {
            public Rsn2 Rsn { get; set; }
        }

        public class NbOfTxsPerSts2
        {
            public string DtldNbOfTxs { get; set; }
            public string DtldSts { get; set; }
            public string DtldCtrlSum { get; set; }
        }

        /// <summary>
        /// Unlike Rsn and Rsn2, this reason carries Cd instead of Prtry, which is why the
        /// per-transaction StsRsnInf3 needs its own type.
        /// </summary>
        public class Rsn3
        {
            public string Cd { get; set; }
        }

        public class StsRsnInf3
        {
            public Rsn3 Rsn { get; set; }
        }

        public class Amt
        {
            /// <summary>
            /// Typed as object, so it holds whatever the mapper produces for this node, whether a
            /// plain value or a nested structure; callers must check the runtime type before
            /// reading an amount from it.
            /// </summary>
            public object InstdAmt { get; set; }
        }

        public class Othr
        {
            public string Id { get; set; }
        }

        public class PrvtId
        {
            public Othr Othr { get; set; }
        }

        public class Id
        {
            public PrvtId PrvtId { get; set; }
        }

        public class CdtrSchmeId
        {
            public Id Id { get; set; }
        }

        public class SvcLvl
        {
            public string Cd { get; set; }
        }

        public class LclInstrm
        {
            public string Cd { get; set; }
        }

        public class PmtTpInf
        {
            public SvcLvl SvcLvl { get; set; }
            public LclInstrm LclInstrm { get; set; }
            public string SeqTp { get; set; }
        }

        public class MndtRltdInf
        {
            public string MndtId { get; set; }
            public string DtOfSgntr { get; set; }
            public string AmdmntInd { get; set; }
        }

        public class Dbtr
        {
            public string Nm { get; set; }
        }

        public class Id2
        {
            public string IBAN { get; set; }
        }

        public class DbtrAcct
        {
            public Id2 Id { get; set; }
        }

        public class FinInstnId
        {
            public string BIC { get; set; }
        }

        public class DbtrAgt
        {
            public FinInstnId FinInstnId { get; set; }
        }

        public class FinInstnId2
        {
            public string BIC { get; set; }
        }

        public class CdtrAgt
        {
            public FinInstnId2 FinInstnId { get; set; }
        }

        public class PstlAdr
        {
            public string Ctry { get; set; }
        }

        public class Cdtr
        {
            public string Nm { get; set; }
            public PstlAdr PstlAdr { get; set; }
        }

        public class Id3
        {
            public string IBAN { get; set; }
        }

        public class CdtrAcct
        {
            public Id3 Id { get; set; }
        }

        public class OrgnlTxRef
        {
            public Amt Amt { get; set; }
            public string ReqdColltnDt { get; set; }
            public CdtrSchmeId CdtrSchmeId { get; set; }
            public PmtTpInf PmtTpInf { get; set; }
            public string PmtMtd { get; set; }
            public MndtRltdInf MndtRltdInf { get; set; }
            public Dbtr Dbtr { get; set; }
            public DbtrAcct DbtrAcct { get; set; }
            public DbtrAgt DbtrAgt { get; set; }
            public CdtrAgt CdtrAgt { get; set; }
            public Cdtr Cdtr { get; set; }
            public CdtrAcct CdtrAcct { get; set; }
        }

        public class TxInfAndSt
        {
            public string StsId { get; set; }
            public string OrgnlEndToEndId { get; set; }
            public StsRsnInf3 StsRsnInf { get; set; }
            public string AcctSvcrRef { get; set; }
            public OrgnlTxRef OrgnlTxRef { get; set; }
        }

        public class OrgnlPmtInfAndSts
        {
            public string OrgnlPmtInfId { get; set; }
            public string OrgnlNbOfTxs { get; set; }
            public string OrgnlCtrlSum { get; set; }
            public StsRsnInf2 StsRsnInf { get; set; }
            public NbOfTxsPerSts2 NbOfTxsPerSts { get; set; }
            /// <summary>
            /// The only collection in the tree; it may be null when nothing was mapped into it, so
            /// check it before iterating.
            /// </summary>
            public List<TxInfAndSt> TxInfAndSts { get; set; }
        }

        public class CstmrPmtStsRpt
        {
            public GrpHdr GrpHdr { get; set; }
            public OrgnlGrpInfAndSts OrgnlGrpInfAndSts { get; set; }
            public OrgnlPmtInfAndSts OrgnlPmtInfAndSts { get; set; }
        }

        public class Document
        {
            public CstmrPmtStsRpt CstmrPmtStsRpt { get; set; }
        }

        public class RootObject
        {
            public Xml xml { get; set; }
            public Document Document { get; set; }
        }
    }

    public class ContasBancarias
    {
        public string Conta { get; set; }
        public string Descr { get; set; }

        /// <summary>
        /// Starts both strings as empty rather than null, so reading Length or calling string
        /// methods on a default instance does not throw.
        /// </summary>
        public ContasBancarias()
        {
            Conta = "";
            Descr = "";
        }

        /// <summary>
        /// The second argument is stored in Descr; neither argument is checked, so a null passes
        /// straight through.
        /// </summary>
        public ContasBancarias(string Conta, string Descricao)
        {
            this.Conta = Conta;
            this.Descr = Descricao;
        }
    }
}
