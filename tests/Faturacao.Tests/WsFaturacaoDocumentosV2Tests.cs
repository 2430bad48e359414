/*
 * Tests WsFaturacaoDocumentosV2 against the fake back office. The service is set up with pairs of
 * program and back-office document types. Outgoing documents travel with the back-office code, and
 * answers are expected back in the program's code. Other details travel in headers, the query
 * string or a JSON body, and the tests read them from the recorded requests. The cases cover
 * creating, cancelling and reversing documents, queries, configuration, SAF-T export, and
 * printing, including merging several PDFs into one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Faturacao.ExternalServices;
using Faturacao.ExternalServices.Domain;
using Faturacao.ExternalServices.WebServiceFaturacao;
using Newtonsoft.Json;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Faturacao.Tests
{
    public class WsFaturacaoDocumentosV2Tests
    {
        /// <summary>
        /// Routes are registered without a leading slash, but recorded Route values start with
        /// "/api/", as the asserts below show.
        /// </summary>
        const string R = "api/Primavera/Documentosv2/";

        /// <summary>
        /// Every test builds its service here, so each type code asserted in this class passes
        /// through these pairs.
        /// </summary>
        static WsFaturacaoDocumentosV2 Cliente(BackOfficeTeste bo)
        {
            // The back office knows invoices as FAP, invoice-receipts as FRX, receipts as REX and auto-liquidations as AULX.
            return new WsFaturacaoDocumentosV2(Ambiente.Acesso(bo.Url, a =>
            {
                a.TipoDocs.Add(new ConfigTipoDoc("FA", "FAP", "Fatura", ""));
                a.TipoDocs.Add(new ConfigTipoDoc("FR", "FRX", "Fatura Recibo", ""));
                a.TipoDocs.Add(new ConfigTipoDoc("RE", "REX", "Recibo", ""));
                a.TipoDocs.Add(new ConfigTipoDoc("AUL", "AULX", "Auto-Liquidação", ""));
                // PEN is registered as a current-account document type. The pending-document test
                // sends exactly this type.
                a.TipoDocsCC.Add(new TipoDocNatureza { Documento = "PEN" });
            }));
        }

        [Fact]
        public void CriaDocumentoMapeiaOTipoNosDoisSentidos()
        {
            using var bo = new BackOfficeTeste();
            var ws = Cliente(bo);
            // The answer carries the back-office codes FRX and AULX, so the test can see both
            // being mapped back.
            bo.Ok("POST", R + "FR", new Documento { IDdoc = "FR1", TipoDocumento = "FRX", DocLiquidacao = new DocumentoLiquidacao { TipoDocumento = "AULX" } });
            var doc = new Documento { TipoDocumento = "FR", Serie = "2024" };

            var res = ws.CriaDocumento(doc, Ambiente.Cnn, "ana");

            Assert.True(res.Success);
            // Traced: the answer's FRX becomes FR and its AULX becomes AUL. The caller's own
            // document still says FR after the call.
            Assert.Equal(("FR", "AUL", "FR"), (res.Dados.TipoDocumento, res.Dados.DocLiquidacao.TipoDocumento, doc.TipoDocumento));
            var p = bo.Pedidos().Single();
            // The request carries FRX in its body, the AUL back-office code AULX in the tipoaul
            // header and the user in utilizador.
            Assert.Equal(("AULX", "ana", "FRX"), (p.Cabecalho("tipoaul"), p.Cabecalho("utilizador"), JsonConvert.DeserializeObject<Documento>(p.Body).TipoDocumento));
            // XX has no configured pair, so the call fails with this message.
            Assert.Equal("Erro ao Processar Pedido. Tipo de documento inválido", ws.CriaDocumento(new Documento { TipoDocumento = "XX" }, Ambiente.Cnn, "ana").Message);

            // A refused document keeps the caller's type, so a retry maps it again.
            bo.Responde("POST", R + "FR", "{\"Success\":false,\"Message\":\"Série fechada\",\"Dados\":null}");
            Assert.Equal("Série fechada", ws.CriaDocumento(doc, Ambiente.Cnn, "ana").Message);
            Assert.Equal("FR", doc.TipoDocumento);
        }

        [Fact]
        public void CriaPendenteDocumentoDeTesourariaERecibo()
        {
            using var bo = new BackOfficeTeste();
            var ws = Cliente(bo);
            bo.Ok("POST", R + "Recibos", new Documento { IDdoc = "RE1", TipoDocumento = "REX" });
            string msg;

            // The pending document comes back with its type still PEN.
            Assert.Equal("PEN", ws.CriaPendente(new Documento { TipoDocumento = "PEN", Obs = "propinas" }, out msg).TipoDocumento);
            Assert.Equal("T1", ws.CriaDocumentoTesouraria(new Documento { IDdoc = "T1" }, out msg).IDdoc);
            // The receipt is built from the list of invoices to settle, the series, the type, a
            // payment value, a date and a user.
            var recibo = ws.CriaRecibo(new List<Documento> { new Documento { IDdoc = "FA1" } }, null, "2024", TipoDocumento.Recibo, out msg, "CX", new DateTime(2024, 3, 5), "ana");
            Assert.Equal(("RE1", "RE"), (recibo.IDdoc, recibo.TipoDocumento));

            var pedidos = bo.Pedidos();
            // The treasury document goes under Documentosv4, not under the Documentosv2 prefix R.
            Assert.Equal("/api/Primavera/Documentosv4/DocumentosTesouraria", pedidos[1].Route);
            var p = pedidos[2];
            // tipodoc holds REX, mapped from the receipt type. datadoc is the date as yyyyMMdd: 5
            // Mar 2024 gives 20240305.
            Assert.Equal(("", "REX", "FAC", "RGC", "20240305"), (p.Cabecalho("modopag"), p.Cabecalho("tipodoc"), p.Cabecalho("tipofac"), p.Cabecalho("tiporgc"), p.Cabecalho("datadoc")));
            Assert.Equal("FA1", JsonConvert.DeserializeObject<List<Documento>>(p.Body).Single().IDdoc);
        }

        [Fact]
        public void AnulaEEstornaDocumentos()
        {
            using var bo = new BackOfficeTeste();
            var ws = Cliente(bo);
            bo.Responde("POST", R + "Recibos/Anular", "{\"Success\":false,\"Message\":\"Recibo já anulado\",\"Dados\":\"\"}");
            bo.Responde("POST", R + "Documentos/Anula", "{\"Success\":true,\"Message\":\"Anulado\",\"Dados\":\"\"}");
            bo.Responde("POST", R + "Documentos/AnulaNotaLancamento", "{\"Success\":true,\"Message\":\"\",\"Dados\":\"\"}");
            var recibo = new DocumentoLiquidacao { TipoDocumento = "RE", IDdoc = "RE7" };
            string msg;

            // The back office answers with Success false, so the cancellation reports false.
            Assert.False(ws.AnularRecibo(recibo, out msg));
            // EstornarRecibo makes the second request, which is why the document ids below are
            // read at indices 2 and 3.
            Assert.Equal("RE", ws.EstornarRecibo(recibo).Dados.TipoDocumento);
            Assert.True(ws.AnulaDoc("FA9", out msg));
            Assert.True(ws.AnulaNotaLancamento("NL9", out msg));

            var pedidos = bo.Pedidos();
            var anulado = JsonConvert.DeserializeObject<DocumentoLiquidacao>(pedidos[0].Body);
            // The cancel body uses the back-office code REX, although the caller's receipt says
            // RE.
            Assert.Equal(("REX", "RE7"), (anulado.TipoDocumento, anulado.IDdoc));
            // Document ids for the cancellation routes go in the IdDoc header, not in the body.
            Assert.Equal(("FA9", "NL9"), (pedidos[2].Cabecalho("IdDoc"), pedidos[3].Cabecalho("IdDoc")));
        }

        [Fact]
        public void ConsultasDeDocumentos()
        {
            using var bo = new BackOfficeTeste();
            var ws = Cliente(bo);
            bo.Ok("POST", R + "Historico", new[] { new DocumentosHistorico { Iddoc = "H1" } });
            bo.Ok("POST", R + "ExtratoCCGeral/v2", new[] { new ContaCorrenteEstruturadaV2 { LinhaCabecalho = new ContaCorrente { Saldo = 80 } } });
            bo.Ok("GET", R + "ExtratoCC", new[] { new ExtratoDocumentosContaCorrente { IdDoc = "E1" } });
            bo.Ok("GET", R + "GetNotasLancamento", new[] { new ExtratoDocumentosContaCorrente { IdDoc = "NL1" } });
            bo.Ok("GET", R + "Dados/FAP/2024/7", new Documento { IDdoc = "D7" });
            bo.Ok("GET", R + "Pendentes/LinhasDocPendentes", new[] { new LinhaPendentes { IdDoc = "P1" } });
            bo.Ok("GET", R + "Pendentes/LinhasDocPendentes/123456780", new[] { new LinhaPendentes { IdDoc = "P2" } });
            bo.Ok("GET", R + "LinhasDocumentos", new[] { new LinhaPendentes { IdDoc = "L1" } });
            bo.Ok("POST", R + "LinhasDocumentos/idsdoc", new[] { new LinhaPendentes { IdDoc = "L2" } });
            bo.Ok("GET", R + "TipoDoc/D1", "FAP");
            bo.Ok("GET", R + "TipoDoc", new Dictionary<string, string> { { "D2", "NC" } });
            bo.Ok("POST", R + "verificar", new[] { new DocRequestInfo { TipoDoc = "FAP" }, new DocRequestInfo { TipoDoc = "NCR" } });
            bo.Ok("GET", R + "Agendas/Anoletivo/2024", new[] { new DocumentosHistorico { Iddoc = "AG1" } });
            bo.Ok("POST", R + "recuperar/AUL/FR", new DocumentoLiquidacao { TipoDocumento = "AULX", IDdoc = "AUL1" });
            var filtro = new DadosFiltro { Entidades = new List<string> { "C1" } };
            var dia = new DateTime(2024, 3, 5);
            string msg = "";

            Assert.Equal("H1", ws.GetDocumentosHistorico(ref msg, filtro).Single().Iddoc);
            Assert.Equal(80, ws.GetContaCorrente(ref msg, filtro).Single().LinhaCabecalho.Saldo);
            Assert.Equal("E1", ws.GetExtratoDocumentosContaCorrente("123456780", dia, dia, out msg).Single().IdDoc);
            Assert.Equal("NL1", ws.GetNotasLancamento(out msg).Single().IdDoc);
            // The request goes to Dados/FAP/2024/7. The answer has no type, yet FA is expected,
            // which is the caller's own type code.
            Assert.Equal("FA", ws.GetDadosDocumento("FA", "2024", 7, out msg).TipoDocumento);
            Assert.Equal("P1", ws.GetLinhasPendentes(out msg).Single().IdDoc);
            Assert.Equal("P2", ws.GetLinhasPendentes("123456780", out msg).Single().IdDoc);
            Assert.Equal("L1", ws.GetLinhasDocumentos(dia, dia, out msg).Single().IdDoc);
            Assert.Equal("L2", ws.GetLinhasDocumentos(new List<string> { "D1" }).Dados.Single().IdDoc);
            Assert.Equal("FAP", ws.GetDcIdDocTipoDOC("D1", out msg));
            Assert.Equal("NC", ws.GetDcIdDocTipoDOC(out msg)["D2"]);
            // The answer's FAP and NCR are expected back as FA and NC.
            Assert.Equal(new[] { "FA", "NC" }, ws.VerificarPedidos(new List<GuidPedidos> { new GuidPedidos { DocGuid = "G1" } }, true).Select(x => x.TipoDoc));
            Assert.Equal("AG1", ws.GetListaDocumentosAgendas(ref msg, 2024).Single().Iddoc);
            Assert.Equal("AUL1", ws.RecuperaAUL_FaturaRecibo(new DocumentoLiquidacao(), out msg).IDdoc);

            var pedidos = bo.Pedidos();
            // The extract request, the third one, sends the NIF in the query string.
            Assert.Equal("?NIF=123456780", pedidos[2].Query);
            // The sixth request is the pending-lines call without a NIF. Its tipofac, tiporgc and
            // tipofa headers are checked here.
            Assert.Equal(("FAC", "RGC", "FAP"), (pedidos[5].Cabecalho("tipofac"), pedidos[5].Cabecalho("tiporgc"), pedidos[5].Cabecalho("tipofa")));
            // The eighth request is GetLinhasDocumentos by dates. 5 Mar 2024 goes out as 20240305.
            Assert.Equal("20240305", pedidos[7].Cabecalho("datainicio"));
        }

        [Fact]
        public void ConsultasDeLiquidacoesEValoresPendentes()
        {
            using var bo = new BackOfficeTeste();
            var ws = Cliente(bo);
            bo.Ok("GET", R + "Liquidacoes", new[] { new Liquidacao { IdRecibo = "R1" } });
            bo.Ok("GET", R + "Liquidacoes/entidade/C1", new[] { new Liquidacao { IdRecibo = "R2" } });
            bo.Ok("GET", R + "LinhasLiquidacoes", new[] { new LinhasLiquidacao { IdLinha = "L1" } });
            bo.Ok("GET", R + "LinhasLiquidacoes/entidade/C1", new[] { new LinhasLiquidacao { IdLinha = "L2" } });
            bo.Ok("GET", R + "Recibos/LinhasSemValores", new[] { new LinhasLiq(), new LinhasLiq() });
            bo.Ok("POST", R + "DataUtltimodocumentoPorSerie/FR", new[] { new DataUltimoDocumento { Serie = "2024", DataDoc = new DateTime(2024, 3, 5) } });
            bo.Ok("POST", R + "GetValorPendente", new[] { new ValorPendente { IdDoc = "VP1", Pendente = 12.5 } });
            var dia = new DateTime(2024, 3, 5);
            string msg = "";

            Assert.Equal("R1", ws.GetLiquidacoes(ref msg).Single().IdRecibo);
            Assert.Equal("R2", ws.GetLiquidacoes(ref msg, "C1").Single().IdRecibo);
            Assert.Equal("L1", ws.GetLinhasLiquidacoes(ref msg).Single().IdLinha);
            Assert.Equal("L2", ws.GetLinhasLiquidacoes(ref msg, "C1").Single().IdLinha);
            Assert.Equal(2, ws.GetLinhasRecibosSemValores(dia, dia, out msg).Count);
            // Asking for FaturaRecibo posts to the route ending in /FR.
            Assert.Equal(dia, ws.DaUltimaDataDocumento(out msg, new List<DocSerie> { new DocSerie { Serie = "2024" } }, TipoDocumento.FaturaRecibo).Single().DataDoc);
            // Duplicate ids are sent once and give a single result.
            Assert.Equal(("VP1", 12.5), ws.ValorPendente(new List<string> { "VP1", "VP1" }, false, out msg).Select(x => (x.IdDoc, x.Pendente)).Single());
            // Known now: answered from the cache, without asking the back office.
            Assert.Equal("VP1", ws.ValorPendente(new List<string> { "VP1" }, false, out msg).Single().IdDoc);

            var pedidos = bo.Pedidos();
            // Eight calls make seven requests, because the second ValorPendente call sent none.
            // The seventh request body holds VP1 only once.
            Assert.Equal(7, pedidos.Count);
            Assert.Equal("[\"VP1\"]", pedidos[6].Body);
        }

        [Fact]
        public void ConsultasDeConfiguracao()
        {
            using var bo = new BackOfficeTeste();
            var ws = Cliente(bo);
            bo.Ok("GET", R + "Series/Lista", new[] { new SeriesDocs() });
            bo.Ok("GET", R + "SeriesRecibos/Lista", new[] { new SeriesDocs(), new SeriesDocs() });
            bo.Ok("GET", R + "EstadoDocumentos", new[] { new EstadoDocumento { IdCabecDoc = "D1" } });
            bo.Ok("GET", R + "TipoDocNatureza", new[] { new TipoDocNatureza { Documento = "PEN" } });
            bo.Ok("GET", R + "ModosPagamento", new[] { new ModosPagamento { CodMov = "NUM" } });
            bo.Ok("GET", R + "codigosIVA", new[] { new CodigosIVA { Taxa = 23 } });
            bo.Ok("GET", R + "ContasBancarias", new[] { new ContasBancarias { Conta = "CGD" } });
            bo.Ok("GET", R + "CAE", new[] { "85310" });
            bo.Ok("GET", R + "SAFT/DocumentoExportado/D1", true);
            // The auto-liquidation type lookup lives under Documentosv4.
            bo.Ok("GET", "api/Primavera/Documentosv4/Vendas/TipoAutoLiquidacao/FR", "AULX");
            var serie = new SeriesDocs { TipoDoc = "FA", Serie = "2024", DataInicial = new DateTime(2024, 1, 1) };
            string msg = "";

            Assert.Single(ws.GetSeriesTipoDOC(out msg));
            Assert.Equal(2, ws.GetSeriesTipoDOCRE(out msg).Count);
            Assert.Equal("D1", ws.GetDocsAnuladosOuTerminados(out msg).Single().IdCabecDoc);
            Assert.Equal("PEN", ws.GetNaturezaDocs(out msg).Single().Documento);
            Assert.Equal("NUM", ws.GetModosPagamento(ref msg).Single().CodMov);
            Assert.Equal(23, ws.GetCodigosIVA(ref msg).Single().Taxa);
            Assert.Equal("CGD", ws.GetContasBancarias(ref msg).Single().Conta);
            Assert.Equal("85310", ws.GetCAE(out msg).Single());
            Assert.True(ws.DocumentoExportadoSAFT("D1").Dados);
            Assert.Equal("AULX", ws.DataTipoDocumentoAUL("FR").Dados);
            // The three series saves go to different routes. The last one is checked below.
            Assert.Equal("2024", ws.GravaSerieDocumentoVenda(out msg, serie).Serie);
            Assert.Equal(2024, ws.GravaSerieDocumentoRecibo(out msg, serie).DataInicial.Year);
            Assert.Equal(2024, ws.GravaSerieDocumentoPendente(out msg, serie).DataInicial.Year);
            Assert.EndsWith("/SeriesPendentes/gravar", bo.Pedidos().Last().Route);
        }

        [Fact]
        public void ExportaSAFTComNomeDoFicheiro()
        {
            using var bo = new BackOfficeTeste();
            var ws = Cliente(bo);
            bo.Ok("GET", R + "exp/saftrecibos", new[] { 60, 63 });
            string msg, nome;

            // The JSON number array answer becomes the returned bytes.
            Assert.Equal(new byte[] { 60, 63 }, ws.CriarSAFT(new DateTime(2024, 1, 1), new DateTime(2024, 1, 31), 1, out msg, out nome, true));
            // The file name joins SAFT_RECIBOS, a nine-digit value and both dates as yyyyMMdd
            // separated by a dash: 1 Jan 2024 gives 20240101.
            Assert.Equal("SAFT_RECIBOS500000000_20240101-20240131.xml", nome);
            // The export type goes in the query as tipo, followed by the start date as di.
            Assert.StartsWith("?tipo=1&di=", bo.Pedidos().Single().Query);
        }

        [Fact]
        public void ImprimeCadaTipoPelaSuaRota()
        {
            using var bo = new BackOfficeTeste();
            var ws = Cliente(bo);
            bo.Ok("GET", R + "FaturaRecibo/IMP1", new[] { 1 });
            bo.Ok("GET", R + "Pendentes/IMP2", new[] { 2 });
            bo.Ok("GET", R + "IMP3", new[] { 3 });
            bo.Ok("GET", R + "Recibos/IMP4", new[] { 4 });
            string msg = "";

            // Each type picks its route: FR uses FaturaRecibo/, PEN uses Pendentes/, FA uses the
            // bare id and RE uses Recibos/.
            Assert.Equal(new byte[] { 1 }, ws.ImprimirDocumentos("IMP1", "FR", true, true, "PT50", Ambiente.Cnn, 2, 0, ref msg));
            Assert.Equal(new byte[] { 2 }, ws.ImprimirDocumentos("IMP2", "PEN", false, true, "PT50", Ambiente.Cnn, 1, 0, ref msg));
            Assert.Equal(new byte[] { 3 }, ws.ImprimirDocumentos("IMP3", "FA", false, true, "PT50", Ambiente.Cnn, 1, 0, ref msg));
            Assert.Equal(new byte[] { 4 }, ws.ImprimirDocumentos("IMP4", "RE", false, false, "PT50", Ambiente.Cnn, 1, 0, ref msg));

            var p = bo.Pedidos()[0];
            // The first print sends the via count and a flag in the query. IBAN and ComLogotipo go
            // as headers, with the flag written as True.
            Assert.Equal(("?Via=2&A5=1", "PT50", "True"), (p.Query, p.Cabecalho("IBAN"), p.Cabecalho("ComLogotipo")));
        }

        [Fact]
        public void ImprimeUmaListaNumSoPDF()
        {
            using var bo = new BackOfficeTeste();
            var ws = Cliente(bo);
            // The bytes are widened to ints so the answer is a JSON number array, like the other
            // print answers.
            bo.Ok("GET", R + "PDF1", Pdf(1).Select(b => (int)b));
            bo.Ok("GET", R + "PDF2", Pdf(2).Select(b => (int)b));
            // SEMPDF has no registered route, so one document in the list gets no PDF back.
            var docs = new[] { "PDF1", "PDF2", "SEMPDF" }.Select(id => new Documento { IDdoc = id, TipoDocumento = "FA" }).ToList();

            var junto = ws.ImprimirListaDocumentosVenda(docs, 1, false, true, "", Ambiente.Cnn, 0);

            // 1 + 2 pages gives 3, so SEMPDF adds no page and does not stop the others from being
            // merged.
            Assert.Equal(3, PdfReader.Open(new MemoryStream(junto), PdfDocumentOpenMode.Import).PageCount);
        }

        /// <summary>
        /// Builds a blank PDF with the given number of pages and returns its bytes, so the merge
        /// test has real PDFs to join.
        /// </summary>
        static byte[] Pdf(int paginas)
        {
            // The document is disposed when the method returns, after Save has written it to the
            // stream.
            using var pdf = new PdfDocument();
            for (int i = 0; i < paginas; i++)
            {
                pdf.AddPage();
            }
            var ms = new MemoryStream();
            pdf.Save(ms);
            return ms.ToArray();
        }
    }
}
