/*
 * Builds a SEPA direct debit initiation message (pain.008.001.02) as XML from a
 * DadosFicheiroBanco, and can write it to a file. The group header counts and sums the movements
 * of all payment blocks. Each PmtInf block repeats the count and sum for its own movements, then
 * lists one DrctDbtTxInf per movement. Every amount, block sum and header sum goes through the
 * same cent rounding, so all totals agree with the amounts written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Faturacao.ExternalServices.Domain;

namespace Faturacao.Services
{
    /// <summary>
    /// Geração dos ficheiros SEPA de débito direto (pain.008).
    /// </summary>
    public class CEPAservice
    {
        /// <summary>
        /// Every element is created in this namespace. Serialised, it becomes the default xmlns on
        /// Document, so no prefixes appear.
        /// </summary>
        private static readonly XNamespace Ns = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02";

        /// <summary>
        /// Mensagem CustomerDirectDebitInitiation (pain.008.001.02): cabeçalho com os totais e um bloco PmtInf por tipo de sequência
        /// </summary>
        public string GeraFicheiroSEPA_XML(DadosFicheiroBanco dados)
        {
            // Flattens the movements of all blocks so the header covers the whole file, e.g.
            // blocks with 3 and 2 movements give NbOfTxs 5.
            var Movs = dados.Pagamentos.SelectMany(x => x.Movs).ToList();

            var Doc = new XDocument(new XDeclaration("1.0", "UTF-8", null),
                new XElement(Ns + "Document",
                    new XElement(Ns + "CstmrDrctDbtInitn",
                        new XElement(Ns + "GrpHdr",
                            new XElement(Ns + "MsgId", dados.MsgId),
                            new XElement(Ns + "CreDtTm", dados.DataCriacao.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)),
                            new XElement(Ns + "NbOfTxs", Movs.Count),
                            new XElement(Ns + "CtrlSum", Texto(Soma(Movs))),
                            new XElement(Ns + "InitgPty", new XElement(Ns + "Nm", dados.NomeCredor))),
                        dados.Pagamentos.Select(Pag => InformacaoPagamento(Pag)))));

            // XDocument.ToString leaves out the declaration, so it is prepended here and the text
            // states UTF-8.
            return Doc.Declaration + Environment.NewLine + Doc.ToString();
        }

        /// <summary>
        /// Grava a mensagem pain.008 no caminho indicado
        /// </summary>
        public void GeraFicheiroSEPA(DadosFicheiroBanco dados, string path)
        {
            // File.WriteAllText writes UTF-8 without a byte order mark, matching the declaration.
            // Any existing file at the path is replaced.
            File.WriteAllText(path, GeraFicheiroSEPA_XML(dados));
        }

        private XElement InformacaoPagamento(DadosFicheiroBanco.InformacaoPagamento Pag)
        {
            // Children follow the pain.008 schema sequence, so reordering them breaks validation.
            // PmtMtd DD, CORE, SEPA service level and SLEV charges are fixed for every block.
            return new XElement(Ns + "PmtInf",
                new XElement(Ns + "PmtInfId", Pag.PmtInfId),
                new XElement(Ns + "PmtMtd", "DD"),
                new XElement(Ns + "NbOfTxs", Pag.Movs.Count),
                new XElement(Ns + "CtrlSum", Texto(Soma(Pag.Movs))),
                new XElement(Ns + "PmtTpInf",
                    new XElement(Ns + "SvcLvl", new XElement(Ns + "Cd", "SEPA")),
                    new XElement(Ns + "LclInstrm", new XElement(Ns + "Cd", "CORE")),
                    new XElement(Ns + "SeqTp", Pag.SeqTipo)),
                new XElement(Ns + "ReqdColltnDt", Data(Pag.DataCobranca)),
                new XElement(Ns + "Cdtr", new XElement(Ns + "Nm", Pag.NomeCredor)),
                new XElement(Ns + "CdtrAcct", new XElement(Ns + "Id", new XElement(Ns + "IBAN", Iban(Pag.IBAN)))),
                new XElement(Ns + "CdtrAgt", new XElement(Ns + "FinInstnId", new XElement(Ns + "BIC", Pag.BIC))),
                new XElement(Ns + "ChrgBr", "SLEV"),
                new XElement(Ns + "CdtrSchmeId", new XElement(Ns + "Id", new XElement(Ns + "PrvtId", new XElement(Ns + "Othr",
                    new XElement(Ns + "Id", Pag.NumSEPA),
                    new XElement(Ns + "SchmeNm", new XElement(Ns + "Prtry", "SEPA")))))),
                Pag.Movs.Select(Mov => new XElement(Ns + "DrctDbtTxInf",
                    new XElement(Ns + "PmtId", new XElement(Ns + "EndToEndId", Mov.Referencia)),
                    new XElement(Ns + "InstdAmt", new XAttribute("Ccy", "EUR"), Texto(Valor(Mov))),
                    new XElement(Ns + "DrctDbtTx", new XElement(Ns + "MndtRltdInf",
                        new XElement(Ns + "MndtId", Mov.Mandato),
                        new XElement(Ns + "DtOfSgntr", Data(Mov.DataAutorizacao)))),
                    new XElement(Ns + "DbtrAgt", new XElement(Ns + "FinInstnId", new XElement(Ns + "BIC", Mov.SwiftBic))),
                    new XElement(Ns + "Dbtr", new XElement(Ns + "Nm", Mov.NomeCliente)),
                    new XElement(Ns + "DbtrAcct", new XElement(Ns + "Id", new XElement(Ns + "IBAN", Iban(Mov.IBAN)))),
                    new XElement(Ns + "RmtInf", new XElement(Ns + "Ustrd", Mov.Referencia)))));
        }

        /// <summary>
        /// Valor em cêntimos exatos, para que os totais de controlo sejam a soma dos valores escritos
        /// </summary>
        private static decimal Valor(DadosFicheiroBanco.InformacaoPagamento.Movimentos Mov)
        {
            // Rounds halves away from zero, e.g. 12.345 becomes 12.35, where banker's rounding
            // would give 12.34.
            return Math.Round((decimal)Mov.Valor, 2, MidpointRounding.AwayFromZero);
        }

        private static decimal Soma(List<DadosFicheiroBanco.InformacaoPagamento.Movimentos> Movs)
        {
            // Sums the already rounded amounts, so CtrlSum equals the total of the written
            // InstdAmt values. For example, 0.005 + 0.005 gives 0.02 here, but 0.01 if the raw
            // values were summed first. An empty list gives "0.00".
            return Movs.Sum(x => Valor(x));
        }

        private static string Texto(decimal Montante)
        {
            // Invariant culture always writes a dot and two decimals with no grouping, e.g. 1234.5
            // gives "1234.50".
            return Montante.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static string Data(DateTime Dia)
        {
            // Date only, with no time, as ReqdColltnDt and DtOfSgntr expect.
            return Dia.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private static string Iban(string IBAN)
        {
            // IBANs written in groups of four lose their spaces and are uppercased before being
            // written.
            return IBAN.Replace(" ", "").ToUpper();
        }
    }
}
