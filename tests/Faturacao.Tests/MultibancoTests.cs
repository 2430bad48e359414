/*
 * Tests generating and storing MB payment references, and turning received payments into receipt
 * lines, against the shared test database. Config leaves at most one provider configuration row.
 * Gera asks the helper to generate and store a reference for a document, and Referencia reads back
 * what was stored for that document id, so each test configures first, generates second and reads
 * last. The payment tests point PagamentosService.Url, a static, at the local BackOfficeTeste
 * server and script its responses. They then check which payments become receipt lines and what
 * query the provider call carried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Faturacao.DBASE;
using Faturacao.DBASE.Models;
using Faturacao.ExternalServices.Domain;
using Faturacao.ExternalServices.IFTHENPAY;
using Faturacao.ExternalServices.WebServiceFaturacao;
using Faturacao.Services;
using Newtonsoft.Json;
using Xunit;

namespace Faturacao.Tests
{
    public class MultibancoTests
    {
        /// <summary>
        /// Stores one provider setting, or none when ativo is null.
        /// </summary>
        static void Config(bool? ativo, string entidade = "10000", string subentidade = "001")
        {
            using (var db = DAL.DB.GetSession())
            {
                // Every row is removed first, so the Insert below is the only configuration and an
                // active setting from an earlier test cannot leak into the null or inactive cases.
                db.Clear<IFTHENPAYConfig>();
                if (ativo.HasValue)
                    db.Insert(new IFTHENPAYConfig() { Ativo = ativo.Value, Enidade = entidade, Subentidade = subentidade, APIKEY = "chave-bo" });
            }
        }

        /// <summary>
        /// Returns null when nothing was stored for the document, which is how these tests detect
        /// that generation was skipped.
        /// </summary>
        static ReferenciaGeradaDocFat Referencia(string idDoc)
        {
            return new ReferenciasDocService().DaInfoReferenciaMBDoDocumento(idDoc);
        }

        /// <summary>
        /// Date 2024-03-05, series A and user teste are fixed, so only document id, number and
        /// total vary between calls.
        /// </summary>
        static void Gera(string idDoc, string numero, decimal total)
        {
            IFTHENHELPER.GeraReferencia(Ambiente.Cnn, idDoc, numero, total, new DateTime(2024, 3, 5), "A", "teste");
        }

        [Fact]
        public void GeraReferenciaSoComConfiguracaoAtivaEGuardaAgrupada()
        {
            // With no configuration row, and then with an inactive one, nothing is stored; only
            // the third, active case yields a reference.
            Config(null);
            Gera("mb-sem-config", "1", 1.00m);
            Assert.Null(Referencia("mb-sem-config"));

            Config(false);
            Gera("mb-inativo", "1", 1.00m);
            Assert.Null(Referencia("mb-inativo"));

            Config(true);
            Gera("mb-ativo", "1", 1.00m);

            // 10000 001 0001 00000100, weights from the right 3,30,9,...: 1*9 + 1*49 + 1*53 + 1*51 = 162;
            // 162 mod 97 = 65; 98 - 65 = 33 -> 001 0001 33.
            var guardada = Referencia("mb-ativo");
            // The stored reference is its nine digits split into groups of three, so sub-entity
            // 001, number 0001 and check digits 33 read as 001 000 133.
            Assert.Equal("001 000 133", guardada.ReferenciaGerada);
            // Number and series are stored beside the reference as they were passed to Gera.
            Assert.Equal("1", guardada.Numero);
            Assert.Equal("A", guardada.Serie);
        }

        [Fact]
        public void DigitosDeControloUsamOsUltimos4DigitosEOsCentimosEValorInvalidoNaoGeraNada()
        {
            // Sub-entity 12 is expected to be left-padded to 012 in the reference.
            Config(true, "11604", "12");

            // Number 123456 contributes only its last four digits, 3456, and 25.50 enters the
            // check-digit input as cents, 00002550.
            Gera("mb-regra", "123456", 25.50m);
            Gera("mb-invalido", "3", 0.99m);

            // 11604 012 3456 00002550, digits from the right times 3,30,9,90,27,76,81,34,49,5,50,15,53,45,62,38,89,17,73,51:
            // 5*30 + 5*9 + 2*90 + 6*49 + 5*5 + 4*50 + 3*15 + 2*53 + 1*45 + 4*38 + 6*17 + 1*73 + 1*51 = 1468;
            // 1468 mod 97 = 13; 98 - 13 = 85 -> 012 3456 85.
            Assert.Equal("012 345 685", Referencia("mb-regra").ReferenciaGerada);
            // A total of 0.99 leaves no stored reference, while 1.00 in the previous test produced
            // one.
            Assert.Null(Referencia("mb-invalido"));
        }

        [Fact]
        public void GeraReferenciaMZGuardaReferenciaTotaisComMultaDoDia11ECambio()
        {
            // GeraReferenciaMZ is expected to read its entity from this variable; it is
            // process-wide, so it stays set for later tests.
            Environment.SetEnvironmentVariable("ERVMZ_ENTIDADE_1", "54321");
            var multas = new MultasServices(Ambiente.Cnn);
            using (var db = DAL.DB.GetSession())
            {
                // All fine rows are cleared, so the two bands saved next are the only ones
                // consulted.
                db.Clear<Multa>();
            }
            multas.SaveMulta(new Multa() { DiaDe = 1, DiaAte = 10, Taxa = 2 });
            // The generation date below is day 15, which the test expects to fall in this band
            // with DiaAte 0 rather than in the day 1–10 band.
            multas.SaveMulta(new Multa() { DiaDe = 11, DiaAte = 0, Taxa = 5 });

            IFTHENHELPER.GeraReferenciaMZ(Ambiente.Cnn, "mz-1", "42", 1000.00m, new DateTime(2024, 3, 15), "A", 63.5m, "teste");

            var guardada = Referencia("mz-1");
            // Document 00042, month 03, then two check digits.
            Assert.Matches(@"^000 420 3\d\d$", guardada.ReferenciaGerada);
            Assert.Equal(1000.00m, guardada.ValorTotalReferenciaGerada);
            // Worked value: 1000.00 plus the 5% of the day-11 band gives 1050.00, stored apart
            // from the plain total.
            Assert.Equal(1050.00m, guardada.ValorTotalReferenciaGeradaAuxUm);
            // The exchange rate passed to generation is stored unchanged.
            Assert.Equal(63.5m, guardada.TaxaDeCambio);
        }

        [Fact]
        public void CriaDocumentoGeraEGuardaAReferenciaDaFatura()
        {
            // BackOfficeTeste answers at the URL given to Ambiente.Acesso and is disposed when the
            // block ends.
            using (var bo = new BackOfficeTeste())
            {
                var acesso = Ambiente.Acesso(bo.Url);
                Config(true);
                var doc = new Documento() { TipoDocumento = "FA", IDdoc = "mb-cria", Numero = 7, Serie = "A", TotalDocumento = 30, DataDoc = new DateTime(2024, 3, 5) };

                // Creating an FA document with an active configuration is expected to generate its
                // reference as a side effect: sub-entity 001, then 000 7 from number 7, then two
                // check digits.
                var res = new WsFaturacaoDocumentosV2(acesso).CriaDocumento(doc, Ambiente.Cnn, "teste");

                Assert.True(res.Success);
                Assert.Matches(@"^001 000 7\d\d$", Referencia("mb-cria").ReferenciaGerada);
            }
        }

        [Fact]
        public void PagamentosRecebidosDaoUmaLinhaPorPagamentoDeFaturaAbertaSemErro()
        {
            using (var bo = new BackOfficeTeste())
            {
                var acesso = Ambiente.Acesso(bo.Url);
                Config(true);
                // Three references for totals 10, 20 and 30; the payment feed below pairs each one
                // with a different outcome.
                Gera("mb-pago", "811", 10m);
                Gera("mb-erro", "812", 20m);
                Gera("mb-anulado", "813", 30m);
                // The payment feed carries references without the display spaces, so the stored
                // form is stripped to match.
                string Sem(string id) => Referencia(id).ReferenciaGerada.Replace(" ", "");
                // PagamentosService.Url is static, so this redirection holds for every later use
                // in the process until it is set again.
                PagamentosService.Url = bo.Url + "ifthenpay/pagamentos";
                // Of the four payments, one is clean, one carries an error message, one belongs to
                // a document marked Anulado below, and one matches no stored reference.
                bo.Responde("GET", "ifthenpay/pagamentos", JsonConvert.SerializeObject(new List<PagamentoMB>()
                {
                    new PagamentoMB() { Referencia = Sem("mb-pago"), Valor = "10.00", DtHrPagamento = "06-03-2024 10:00:00" },
                    new PagamentoMB() { Referencia = Sem("mb-erro"), Valor = "20.00", MensagemErro = "Referência inválida" },
                    new PagamentoMB() { Referencia = Sem("mb-anulado"), Valor = "30.00", DtHrPagamento = "06-03-2024 11:00:00" },
                    new PagamentoMB() { Referencia = "999999999", Valor = "5.00", DtHrPagamento = "06-03-2024 12:00:00" }
                }));
                // History records for the three generated documents, looked up by document id,
                // each with its pending amount equal to its total.
                bo.Ok("POST", "api/Primavera/Documentosv2/Historico", new List<DocumentosHistorico>()
                {
                    new DocumentosHistorico() { Iddoc = "mb-pago", TipoDoc = "FA", NumDoc = 811, Serie = "A", ValorTotal = 10, ValorPendente = 10, NomeEnt = "Ana", NIF = "211111111" },
                    new DocumentosHistorico() { Iddoc = "mb-erro", TipoDoc = "FA", NumDoc = 812, Serie = "A", ValorTotal = 20, ValorPendente = 20 },
                    new DocumentosHistorico() { Iddoc = "mb-anulado", TipoDoc = "FA", NumDoc = 813, Serie = "A", ValorTotal = 30, ValorPendente = 30, Anulado = true }
                });

                // Only the clean payment, for a document that is not annulled and whose reference
                // is known, should survive the filters.
                var linhas = new PagamentosMBService(acesso, Ambiente.Cnn).GetListaPagamaentosParaRecibo(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31));

                var linha = Assert.Single(linhas);
                Assert.Equal("mb-pago", linha.IDDocumento);
                Assert.Equal(Referencia("mb-pago").ReferenciaGerada, linha.Referencia);
                Assert.Equal("FA 811/A", linha.Documento);
                Assert.Equal("10.00", linha.Valor);
                Assert.Equal("06-03-2024 10:00:00", linha.DataPagamento);
                // Each receipt line carries the matched history document, with its payment mode
                // set to MB.
                Assert.Equal("MB", linha.DocumentoPrimavera.ModoPag);
                // The provider request must send the configuration's APIKEY as chavebackoffice and
                // its entity as entidade in the query string.
                var pedido = bo.Pedidos().First(x => x.Route.EndsWith("pagamentos"));
                Assert.Contains("chavebackoffice=chave-bo", pedido.Query);
                Assert.Contains("entidade=10000", pedido.Query);
            }
        }

        [Fact]
        public void PagamentosRecebidosDoisExigemOValorDaReferencia()
        {
            using (var bo = new BackOfficeTeste())
            {
                var acesso = Ambiente.Acesso(bo.Url);
                Config(true);
                // Set again here so this test does not rely on the MZ test having run first.
                Environment.SetEnvironmentVariable("ERVMZ_ENTIDADE_1", "54321");
                IFTHENHELPER.GeraReferenciaMZ(Ambiente.Cnn, "mz-pago", "901", 1000.00m, new DateTime(2024, 3, 5), "A", 1m, "teste");
                // The second reference is for 500.00 but is paid only 400.00 in the feed below.
                IFTHENHELPER.GeraReferenciaMZ(Ambiente.Cnn, "mz-outro-valor", "902", 500.00m, new DateTime(2024, 3, 5), "A", 1m, "teste");
                string Sem(string id) => Referencia(id).ReferenciaGerada.Replace(" ", "");
                PagamentosService.Url = bo.Url + "ifthenpay/pagamentos";
                bo.Responde("GET", "ifthenpay/pagamentos", JsonConvert.SerializeObject(new List<PagamentoMB>()
                {
                    new PagamentoMB() { Referencia = Sem("mz-pago"), Valor = "1000.00", DtHrPagamento = "06-03-2024 10:00:00" },
                    new PagamentoMB() { Referencia = Sem("mz-outro-valor"), Valor = "400.00", DtHrPagamento = "06-03-2024 11:00:00" }
                }));
                bo.Ok("POST", "api/Primavera/Documentosv2/Historico", new List<DocumentosHistorico>()
                {
                    new DocumentosHistorico() { Iddoc = "mz-pago", TipoDoc = "FA", NumDoc = 901, Serie = "A", ValorTotal = 1000, ValorPendente = 1000 },
                    new DocumentosHistorico() { Iddoc = "mz-outro-valor", TipoDoc = "FA", NumDoc = 902, Serie = "A", ValorTotal = 500, ValorPendente = 500 }
                });

                // This listing variant drops payments whose amount differs from the reference's
                // stored total, so only mz-pago, paid 1000.00 against 1000.00, remains.
                var linhas = new PagamentosMBService(acesso, Ambiente.Cnn).GetListaPagamaentosParaReciboDois(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31));

                Assert.Equal("mz-pago", Assert.Single(linhas).IDDocumento);
            }
        }
    }
}
