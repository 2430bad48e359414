/*
 * Tests the SEPA direct-debit path in FaturacaoService: building a remittance from invoices,
 * validating bank details and collection dates, producing ISO 20022 pain.008.001.02 XML and
 * writing it to disk. The helpers save the creditor and mandates in the shared database. Instead
 * of clearing tables, each test draws fresh random NIFs from Nif so that rows from earlier runs do
 * not match. Remittances linked to a file through RemessasBanco.UpdateIdFicheiro form the
 * collection history that ValidaDataCobranca checks. V walks the namespaced XML the generator
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Faturacao.API.V2;
using Faturacao.ExternalServices.Domain;
using Faturacao.Services;
using Xunit;

namespace Faturacao.Tests
{
    public class SepaTests
    {
        const string IbanCredor = "PT50000201231234567890154";
        const string IbanDevedor = "DE89370400440532013000";
        /// <summary>
        /// Namespace of every element V reads; elements in any other namespace would not be found.
        /// </summary>
        static readonly XNamespace Ns = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02";
        /// <summary>
        /// Mandate signature date, expected back in the XML as DtOfSgntr 2030-09-01.
        /// </summary>
        static readonly DateTime Assinatura = new DateTime(2030, 9, 1);
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own service.
        /// </summary>
        readonly FaturacaoService Fs = new FaturacaoService();

        static string Nif()
        {
            // Nine hex characters of a new GUID, distinct enough to keep one test's rows apart;
            // they are not valid NIFs.
            return Guid.NewGuid().ToString("N").Substring(0, 9);
        }

        static void Credor(string iban = IbanCredor, string bic = "CGDIPTPL")
        {
            // Always saves creditor Id 1, so the last call decides the IBAN and BIC being
            // validated.
            new DadosDoCredor(Ambiente.Cnn).Save(new DadosCredor { Id = 1, NumSEPA = "PT12ZZZ100000", NomeCredor = "Escola", IBAN = iban, BIC = bic });
        }

        /// <summary>
        /// The defaults give an active mandate with no send state yet, which the remittance treats
        /// as a first collection.
        /// </summary>
        static Mandatos Mandato(string nif, string estadoEnvio = "", string iban = IbanDevedor, string bic = "DEUTDEFFXXX", bool ativo = true)
        {
            return new MandatosCliente(Ambiente.Cnn).Save(new Mandatos
            {
                NIF = nif, NomeCliente = "Cliente " + nif, IBAN = iban, BIC = bic,
                EstadoEnvio = estadoEnvio, TipoCobranca = "RCUR", AutorizacaoAtiva = ativo, DataAutorizacao = Assinatura
            });
        }

        static Documento Fatura(string nif, int numero, double total, DateTime vencimento, string modoPag = "DD", string tipo = "FA")
        {
            return new Documento
            {
                TipoDocumento = tipo, Serie = "A", Numero = numero, ModoPag = modoPag, TotalDocumento = total, DataVencimento = vencimento,
                Cliente = new DadosCliente { Nif = nif, Nome = "Cliente " + nif }
            };
        }

        RemessaBancaria Remessa(params Documento[] docs)
        {
            return Fs.CriaRemessaComBaseDocumentos(docs.ToList(), 2030, Ambiente.Cnn);
        }

        static LinhaRemessa Linha(Mandatos mand, string estado)
        {
            // Carries just the mandate string, NIF and collection state, which the date checks
            // below rely on.
            return new LinhaRemessa { Mandato = mand.GetMandatoStr(), NIF = mand.NIF, EstadoCobranca = estado };
        }

        /// <summary>Saves a remittance of the given lines already linked to a file.</summary>
        static void Cobrada(DateTime data, params LinhaRemessa[] linhas)
        {
            var rem = new RemessaBancaria { DataCobranca = data, LinhasRem = linhas.ToList() };
            // Linking file id 1 marks the remittance as sent, so the date checks count it as a
            // past collection.
            new RemessasBanco(Ambiente.Cnn).UpdateIdFicheiro(rem, 1);
        }

        static string V(XElement e, params string[] caminho)
        {
            foreach (var nome in caminho)
            {
                // Each name descends one child in the pain.008 namespace; a missing step leaves e
                // null and the next access throws, failing the test.
                e = e.Element(Ns + nome);
            }
            return e.Value;
        }

        static decimal Montante(string texto)
        {
            // Parsed with the invariant culture because the XML writes amounts with a dot.
            return decimal.Parse(texto, CultureInfo.InvariantCulture);
        }

        [Fact]
        public void CriaRemessa_UmaLinhaPorFaturaDDComMandatoAtivo_FRSTSoNaPrimeiraCobranca()
        {
            string a = Nif(), b = Nif(), inativo = Nif();
            var mA = Mandato(a);
            var mB = Mandato(b, "RCUR");
            Mandato(inativo, ativo: false);
            var venc = new DateTime(2030, 10, 5);

            // Only FA invoices paid by DD with an active mandate become lines: invoice 4 is paid
            // NU, invoice 5 is an NC, and invoice 6 has an inactive mandate.
            var rem = Remessa(
                Fatura(a, 1, 30.5, venc),
                Fatura(a, 2, 12, venc.AddDays(9)),
                Fatura(b, 3, 40, venc),
                Fatura(a, 4, 99, venc, "NU"),
                Fatura(b, 5, 99, venc, "DD", "NC"),
                Fatura(inativo, 6, 99, venc));

            // The collection date is expected to be venc, the earliest due date and also that of
            // the first line.
            Assert.Equal(venc, rem.DataCobranca);
            Assert.Equal(new[] { "FA A/1", "FA A/2", "FA A/3" }, rem.LinhasRem.Select(x => x.Referencia));
            // Both lines of mandate A are FRST because it has no send state yet; B, already RCUR,
            // stays RCUR.
            Assert.Equal(new[] { "FRST", "FRST", "RCUR" }, rem.LinhasRem.Select(x => x.EstadoCobranca));
            var l = rem.LinhasRem[0];
            Assert.Equal((mA.GetMandatoStr(), a, "Cliente " + a, IbanDevedor, "DEUTDEFFXXX", 30.5, Assinatura),
                (l.Mandato, l.NIF, l.NomeCliente, l.IBAN, l.SwiftBIC, l.TotalDocumento, l.DataAutorizacao));
            Assert.Equal(mB.GetMandatoStr(), rem.LinhasRem[2].Mandato);
            using (var db = DAL.DB.GetSession())
            {
                // The remittance is stored with its three lines, not only returned.
                Assert.Equal(3, db.GetById<RemessaBancaria>(rem.Id).LinhasRem.Count);
            }
            // With no eligible invoice, a remittance is still returned, but it has no lines.
            Assert.Empty(Remessa(Fatura(a, 7, 1, venc, "NU")).LinhasRem);
        }

        [Fact]
        public void ValidaContasBancarias_UmaMensagemPorIBANouBICInvalidoDosNIFsPedidos()
        {
            Credor();
            string bom = Nif(), ibanMau = Nif(), bicMau = Nif(), foraDaLista = Nif();
            Mandato(bom);
            // IBAN with its final digit changed, so its check fails.
            var mIban = Mandato(ibanMau, iban: "DE89370400440532013001");
            // Nine-character BIC, neither 8 nor 11 characters.
            Mandato(bicMau, bic: "DEUTDEFF5");
            Mandato(foraDaLista, iban: "X", bic: "Y");

            // The last NIF has no mandate and foraDaLista is not requested, so neither yields a
            // message; messages follow the request order.
            var erros = Fs.ValidaContasBancarias(new List<string> { bom, ibanMau, bicMau, Nif() }, Ambiente.Cnn);

            Assert.Equal(2, erros.Count);
            Assert.Equal("O Cliente Cliente " + ibanMau + ", NIF " + ibanMau + ", Nº Autorizacao " + mIban.GetMandatoStr() + ", Tem o IBAN inválido.", erros[0]);
            Assert.Contains(bicMau, erros[1]);
            Assert.EndsWith("Tem o B.I.C inválido.", erros[1]);
            // An empty NIF list gives a single message instead of an empty list.
            Assert.Equal(new[] { "Não há dados para validar." }, Fs.ValidaContasBancarias(new List<string>(), Ambiente.Cnn));
        }

        /// <summary>
        /// Spaces and lowercase are accepted in the IBAN, while swapping its last two digits or
        /// cutting it short fails the check. A BIC must have 8 or 11 characters, and one starting
        /// with a digit is rejected.
        /// </summary>
        [Theory]
        [InlineData("PT50 0002 0123 1234 5678 9015 4", "CGDIPTPL", "")]
        [InlineData("gb82west12345698765432", "CGDIPTPLXXX", "")]
        [InlineData("PT50000201231234567890145", "CGDIPTPL", "IBAN")]
        [InlineData("PT5000020123", "CGDIPTPL", "IBAN")]
        [InlineData(IbanCredor, "CGDIPTP", "B.I.C")]
        [InlineData(IbanCredor, "CGDIPTPLXX", "B.I.C")]
        [InlineData(IbanCredor, "1GDIPTPL", "B.I.C")]
        public void ValidaContasBancarias_IBANmod97EBICcom8ou11(string iban, string bic, string invalido)
        {
            Credor(iban, bic);

            // The requested NIF has no mandate, so only the creditor's details can produce a
            // message.
            var erros = Fs.ValidaContasBancarias(new List<string> { Nif() }, Ambiente.Cnn);

            Assert.Equal(invalido == "" ? new string[0] : new[] { "O " + invalido + " do Credor Escola é inválido." }, erros);
        }

        [Fact]
        public void ValidaDataCobranca_ComparaComAUltimaCobrancaEmFicheiroDeCadaMandato()
        {
            var d = new DateTime(2031, 3, 10);
            string a = Nif(), b = Nif();
            var mA = Mandato(a);
            var mB = Mandato(b, "RCUR");
            var api = new RemessasBanco(Ambiente.Cnn);
            // File-linked history: A collected FRST on d. B collected on d+1 and then on d in a
            // later file, so B's last collection is taken by date, 11-03-2031, not by file id.
            api.UpdateIdFicheiro(Remessa(Fatura(a, 1, 10, d)), 7);
            api.UpdateIdFicheiro(Remessa(Fatura(b, 2, 10, d.AddDays(1))), 8);
            api.UpdateIdFicheiro(Remessa(Fatura(b, 3, 10, d)), 9);
            // This later remittance for A is not linked to a file, so the checks ignore it.
            Remessa(Fatura(a, 4, 10, d.AddDays(20)));

            // The new date is 13-03-2031. A in RCUR is too soon after its initial collection on
            // 10-03, which the test expects to be allowed only from 14-03. B is marked FRST
            // although it already has RCUR history.
            var nova = new RemessaBancaria { DataCobranca = d.AddDays(3), LinhasRem = { Linha(mA, "RCUR"), Linha(mB, "FRST") } };
            // nifs is passed by ref and replaced, not appended to: afterwards it holds just the
            // NIFs with errors, in line order.
            var nifs = new List<string> { "antigo" };
            var erros = Fs.ValidaDataCobranca(nova, Ambiente.Cnn, ref nifs);

            Assert.Equal(2, erros.Count);
            Assert.Contains("cobrança inicial em 10-03-2031", erros[0]);
            Assert.EndsWith("a partir de 14-03-2031", erros[0]);
            Assert.Contains("o estado RCUR, na data 11-03-2031", erros[1]);
            Assert.Equal(new[] { a, b }, nifs);

            // Moving to 14-03-2031, d+4, clears A's error and empties nifs.
            nova = new RemessaBancaria { DataCobranca = d.AddDays(4), LinhasRem = { Linha(mA, "RCUR") } };
            Assert.Empty(Fs.ValidaDataCobranca(nova, Ambiente.Cnn, ref nifs));
            Assert.Empty(nifs);
        }

        [Fact]
        public void ValidaDataCobranca_FRSTSoUmaVezERCURNaoRecua()
        {
            var d = new DateTime(2031, 5, 10);
            Mandatos frst = Mandato(Nif()), rcur = Mandato(Nif(), "RCUR"), novo = Mandato(Nif());
            // Both mandates were collected on d in a file, as FRST and as RCUR.
            Cobrada(d, Linha(frst, "FRST"), Linha(rcur, "RCUR"));

            var nifs = new List<string>();
            // On the same day, novo appears twice as FRST and frst repeats its initial collection;
            // the test expects the duplicate message first.
            var mesmoDia = new RemessaBancaria { DataCobranca = d, LinhasRem = { Linha(frst, "FRST"), Linha(novo, "FRST"), Linha(novo, "FRST") } };
            var erros = Fs.ValidaDataCobranca(mesmoDia, Ambiente.Cnn, ref nifs);

            Assert.Equal(2, erros.Count);
            Assert.StartsWith("O Mandato Nº" + novo.GetMandatoStr() + ", tem mais que uma cobrança INICIAL", erros[0]);
            Assert.EndsWith("já tem uma cobrança inicial nesta data e não pode ser cobrado.", erros[1]);

            // A later FRST for a mandate that already had one is rejected, with the advice to
            // switch to RCUR.
            var depois = new RemessaBancaria { DataCobranca = d.AddDays(7), LinhasRem = { Linha(frst, "FRST") } };
            Assert.EndsWith("Deve alterar este estado para RCUR, ou criar um novo mandato.", Fs.ValidaDataCobranca(depois, Ambiente.Cnn, ref nifs).Single());

            // An RCUR collection may not be dated before the mandate's last collection.
            var antes = new RemessaBancaria { DataCobranca = d.AddDays(-1), LinhasRem = { Linha(rcur, "RCUR") } };
            Assert.EndsWith("A data de cobrança deve ser superior ou igual a 10-05-2031", Fs.ValidaDataCobranca(antes, Ambiente.Cnn, ref nifs).Single());
            // Only the NIF that failed in the last call remains.
            Assert.Equal(new[] { rcur.NIF }, nifs);
        }

        [Fact]
        public void GerarSepaXMLCobrancaPrevisao_Pain008ComUmBlocoPorSequenciaESomasDeControlo()
        {
            // The creditor IBAN is given with spaces; the XML is expected to carry it without
            // them.
            Credor("PT50 0002 0123 1234 5678 9015 4");
            string a = Nif(), b = Nif(), c = Nif();
            var mA = Mandato(a);
            Mandato(b, "RCUR");
            Mandato(c, "RCUR");
            var venc = new DateTime(2030, 11, 8);
            // Amounts 0.1, 1234.5 and 0.2 add to 1234.80. As doubles, 0.1 + 0.2 is not exactly
            // 0.3, so the 0.30 block total also checks rounding to two decimals.
            var rem = Remessa(Fatura(b, 11, 0.1, venc), Fatura(a, 12, 1234.5, venc), Fatura(c, 13, 0.2, venc));

            var cultura = CultureInfo.CurrentCulture;
            string texto;
            try
            {
                // pt-PT uses a decimal comma, so this checks that the XML amounts keep a dot
                // whatever the current culture; finally restores the culture for other tests.
                CultureInfo.CurrentCulture = new CultureInfo("pt-PT");
                texto = Fs.GerarSepaXMLCobrancaPrevisao(ref rem, Ambiente.Cnn);
            }
            finally
            {
                CultureInfo.CurrentCulture = cultura;
            }

            var raiz = XDocument.Parse(texto).Root.Element(Ns + "CstmrDrctDbtInitn");
            var cab = raiz.Element(Ns + "GrpHdr");
            var msgId = V(cab, "MsgId");
            // Seventeen timestamp digits, as in FicheiroSEPA.MsgId, followed by -0.
            Assert.Matches(@"^\d{17}-0$", msgId);
            Assert.Equal(("3", "1234.80", "Escola"), (V(cab, "NbOfTxs"), V(cab, "CtrlSum"), V(cab, "InitgPty", "Nm")));

            var blocos = raiz.Elements(Ns + "PmtInf").ToList();
            // One PmtInf block per sequence type, RCUR first: b and c in RCUR, and a as FRST.
            Assert.Equal(new[] { "RCUR", "FRST" }, blocos.Select(x => V(x, "PmtTpInf", "SeqTp")));
            Assert.Equal(new[] { "0.30", "1234.50" }, blocos.Select(x => V(x, "CtrlSum")));
            foreach (var bloco in blocos)
            {
                var txs = bloco.Elements(Ns + "DrctDbtTxInf").ToList();
                Assert.Equal(txs.Count.ToString(), V(bloco, "NbOfTxs"));
                Assert.Equal(Montante(V(bloco, "CtrlSum")), txs.Sum(x => Montante(V(x, "InstdAmt"))));
                // PmtInfId joins MsgId, sequence type and remittance id, and the requested date is
                // the due date in ISO form.
                Assert.Equal((msgId + "-" + V(bloco, "PmtTpInf", "SeqTp") + "-" + rem.Id, "DD", "SEPA", "CORE", "2030-11-08"),
                    (V(bloco, "PmtInfId"), V(bloco, "PmtMtd"), V(bloco, "PmtTpInf", "SvcLvl", "Cd"), V(bloco, "PmtTpInf", "LclInstrm", "Cd"), V(bloco, "ReqdColltnDt")));
                Assert.Equal(("Escola", IbanCredor, "CGDIPTPL", "SLEV", "PT12ZZZ100000"),
                    (V(bloco, "Cdtr", "Nm"), V(bloco, "CdtrAcct", "Id", "IBAN"), V(bloco, "CdtrAgt", "FinInstnId", "BIC"), V(bloco, "ChrgBr"), V(bloco, "CdtrSchmeId", "Id", "PrvtId", "Othr", "Id")));
            }
            // The header CtrlSum must equal the sum of the block sums.
            Assert.Equal(Montante(V(cab, "CtrlSum")), blocos.Sum(x => Montante(V(x, "CtrlSum"))));

            var tx = blocos[1].Element(Ns + "DrctDbtTxInf");
            Assert.Equal(("FA A/12", "1234.50", "EUR", mA.GetMandatoStr(), "2030-09-01"),
                (V(tx, "PmtId", "EndToEndId"), V(tx, "InstdAmt"), (string)tx.Element(Ns + "InstdAmt").Attribute("Ccy"), V(tx, "DrctDbtTx", "MndtRltdInf", "MndtId"), V(tx, "DrctDbtTx", "MndtRltdInf", "DtOfSgntr")));
            Assert.Equal(("DEUTDEFFXXX", "Cliente " + a, IbanDevedor, "FA A/12"),
                (V(tx, "DbtrAgt", "FinInstnId", "BIC"), V(tx, "Dbtr", "Nm"), V(tx, "DbtrAcct", "Id", "IBAN"), V(tx, "RmtInf", "Ustrd")));

            RemessaBancaria nula = null;
            // A null remittance yields an empty string.
            Assert.Equal("", Fs.GerarSepaXMLCobrancaPrevisao(ref nula, Ambiente.Cnn));
        }

        [Fact]
        public void GerarSepaCobranca_GravaFicheiroLigaARemessaEReutilizaORegisto()
        {
            Credor();
            string a = Nif(), b = Nif();
            Mandato(a);
            Mandato(b, "RCUR");
            var rem = Remessa(Fatura(a, 21, 10, new DateTime(2030, 12, 1)), Fatura(b, 22, 5, new DateTime(2030, 12, 1)));
            var dir = Path.Combine(Path.GetTempPath(), "sepa-" + Guid.NewGuid().ToString("N"));
            try
            {
                // Writes the XML under dir/FICHEIROS_SEPA, records a FicheiroSEPA and links its id
                // to the remittance passed by ref.
                var fich = Fs.GerarSepaCobranca(ref rem, dir, Ambiente.Cnn);

                var pasta = Path.Combine(dir, "FICHEIROS_SEPA");
                Assert.True(fich.Id > 0);
                // The file name is 14 timestamp digits followed by PAIN008.xml.
                Assert.Matches(@"^\d{14}PAIN008\.xml$", fich.NomeFicheiro);
                Assert.Equal(Path.Combine(pasta, fich.NomeFicheiro), fich.PathFile);
                Assert.Equal(fich.MsgId, new FichSEPA(Ambiente.Cnn).Get(fich.Id).MsgId);
                Assert.Equal(fich.Id, rem.IdFicheiro);
                // Once the remittance is linked to a file, the first line's mandate shows FRST as
                // its last collection state.
                Assert.Equal("FRST", new RemessasBanco(Ambiente.Cnn).GetInformacaoMandatosUltimaCobranca()[rem.LinhasRem[0].Mandato].EstadoTipoCobranca);
                var raiz = XDocument.Load(fich.PathFile).Root.Element(Ns + "CstmrDrctDbtInitn");
                Assert.Equal((fich.MsgId, "2", "15.00"), (V(raiz, "GrpHdr", "MsgId"), V(raiz, "GrpHdr", "NbOfTxs"), V(raiz, "GrpHdr", "CtrlSum")));

                rem.LinhasRem.RemoveAt(1);
                // Generating again for the same remittance reuses the record and path and
                // overwrites the file: same MsgId, one file in the folder, now one transaction.
                var outra = Fs.GerarSepaCobranca(ref rem, dir, Ambiente.Cnn);

                Assert.Equal((fich.Id, fich.PathFile), (outra.Id, outra.PathFile));
                Assert.Single(Directory.GetFiles(pasta));
                raiz = XDocument.Load(fich.PathFile).Root.Element(Ns + "CstmrDrctDbtInitn");
                Assert.Equal((fich.MsgId, "1"), (V(raiz, "GrpHdr", "MsgId"), V(raiz, "GrpHdr", "NbOfTxs")));

                // Creates the FICHEIROS_SEPA subfolder under a path that does not exist yet and
                // returns true.
                Assert.True(Fs.CriaCaminhoSEPA(Path.Combine(dir, "outro")));
                Assert.True(Directory.Exists(Path.Combine(dir, "outro", "FICHEIROS_SEPA")));
            }
            finally
            {
                // The recursive delete in finally removes the temporary folder even when an
                // assertion fails.
                Directory.Delete(dir, true);
            }
        }
    }
}
