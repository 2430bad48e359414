/*
 * Exercises WsFaturacaoDocumentosV3 against a BackOfficeTeste server. The server answers each
 * method and route with a reply registered beforehand and records every request it receives. Each
 * test registers replies, calls the client, then checks both the returned objects and the recorded
 * request bodies. Several tests pass an eleven-id list to show how the printing calls split ids
 * into batches, and how a failed reply stops further requests.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Faturacao.ExternalServices.Domain;
using Faturacao.ExternalServices.WebServiceFaturacao;
using Newtonsoft.Json;
using Xunit;

namespace Faturacao.Tests
{
    public class WsFaturacaoDocumentosV3Tests
    {
        /// <summary>
        /// Eleven ids, DOC1 to DOC11, one more than a batch of ten, so batched calls send two
        /// requests: first ten ids, then one.
        /// </summary>
        static readonly List<string> Onze = Enumerable.Range(1, 11).Select(i => "DOC" + i).ToList();

        [Fact]
        public void LiquidacoesEEstadosPorListaDeIds()
        {
            using var bo = new BackOfficeTeste();
            var ws = new WsFaturacaoDocumentosV3(Ambiente.Acesso(bo.Url));
            // Each route returns one item, so each call below is expected to yield exactly one,
            // which Single checks.
            bo.Ok("POST", "api/Primavera/Documentosv4/LinhasLiquidacoes/recibos", new[] { new LinhasLiquidacao { IdRecibo = "R1" } });
            bo.Ok("POST", "api/Primavera/Documentosv4/LinhasLiquidacoes/documentos", new[] { new LinhasLiquidacao { IdDoc = "D1" } });
            bo.Ok("POST", "api/Primavera/Documentosv4/Liquidacoes/documentos", new[] { new DocumentoRecibo { Recibo = new Liquidacao { IdRecibo = "R2" } } });
            bo.Ok("POST", "api/Primavera/Documentosv4/EstadoDocumentos", new[] { new EstadoDocumento { IdCabecDoc = "D1", Anulado = true } });
            string msg = "";

            Assert.Equal("R1", ws.GetLinhasLiquidacoes(ref msg, new List<string> { "R1" }).Single().IdRecibo);
            Assert.Equal("D1", ws.GetLinhasLiquidacoesDocumento(ref msg, new List<string> { "D1" }).Single().IdDoc);
            Assert.Equal("R2", ws.GetLiquidacoesDocumento(ref msg, new List<string> { "D1" }).Single().Recibo.IdRecibo);
            // Unlike the other calls, this one reports its message through an out parameter placed
            // last.
            Assert.True(ws.GetDocsAnuladosOuTerminados(new List<string> { "D1" }, out msg).Single().Anulado);
            // The first recorded request comes from the GetLinhasLiquidacoes call, whose id list
            // is sent as a bare JSON array body.
            Assert.Equal("[\"R1\"]", bo.Pedidos()[0].Body);
        }

        [Fact]
        public void ImprimeDocumentosDeVendaEmLotesDeDez()
        {
            using var bo = new BackOfficeTeste();
            var ws = new WsFaturacaoDocumentosV3(Ambiente.Acesso(bo.Url));
            // The reply holds one document per request, so the number of results equals the number
            // of batches.
            bo.Ok("POST", "api/Primavera/Documentosv4/Imprimir/Vendas", new[] { new DadosDocumentoImpresso { Id = "DOC", Success = true, Fich = new List<byte> { 37, 80 } } });
            string msg = "";

            var impressos = ws.ImprimirDocumentosVenda(Onze, true, false, "PT50000000000000000000000", Ambiente.Cnn, 2, 0, ref msg);

            // 11 ids give batches of 10 and 1, hence two requests and two printed documents.
            Assert.Equal(2, impressos.Count);
            // Fich arrives as a list of bytes and is expected back as a byte array with the same
            // values.
            Assert.Equal(new byte[] { 37, 80 }, impressos[0].Fich);
            var lotes = bo.Pedidos().Select(p => JsonConvert.DeserializeObject<List<ParametroImpressao>>(p.Body)).ToList();
            Assert.Equal(new[] { 10, 1 }, lotes.Select(l => l.Count));
            // The second batch holds only DOC11, and its parameter carries the via count, A5 flag
            // and IBAN given to the call.
            Assert.Equal(("DOC11", 2, true, "PT50000000000000000000000"), (lotes[1][0].Id, lotes[1][0].Via, lotes[1][0].A5, lotes[1][0].IBAN));
        }

        [Fact]
        public void ImprimeDocumentosDeVendaComprimidos()
        {
            using var bo = new BackOfficeTeste();
            var ws = new WsFaturacaoDocumentosV3(Ambiente.Acesso(bo.Url));
            // The reply is the JSON of one printed document, compressed with GZip before it is
            // sent.
            var json = JsonConvert.SerializeObject(new[] { new DadosDocumentoImpresso { Id = "DOC1", Doc = "FA A/1", Success = true } });
            var zip = new MemoryStream();
            using (var gz = new GZipStream(zip, CompressionMode.Compress))
            {
                gz.Write(Encoding.UTF8.GetBytes(json));
            }
            // The back office sends the compressed bytes as a JSON array of numbers.
            bo.Responde("POST", "api/Primavera/Documentosv4/Imprimir/Vendas/zip", JsonConvert.SerializeObject(zip.ToArray().Select(b => (int)b)));
            string msg = "";

            var impressos = ws.ImprimirDocumentosVendaZip(Onze, false, true, "", Ambiente.Cnn, 1, 0, ref msg);

            // Two batches again, each answered with the same single document, so its label appears
            // twice.
            Assert.Equal(new[] { "FA A/1", "FA A/1" }, impressos.Select(i => i.Doc));

            // With dedicated IBANs a student's document carries the student's own.
            int IdAluno = Agendas.Novo();
            string Doc = "Z-" + IdAluno;
            Agendas.GuardaDoc(Doc, "FA", "FA", 1, Agendas.Guarda(IdAluno).ID);
            // Creates the student table if it is absent and stores process number 4242 for the new
            // student; INSERT OR REPLACE keeps reruns from failing on the key.
            Ambiente.Sql("CREATE TABLE IF NOT EXISTS I_IdentAluno (PK_IdentAluno INTEGER PRIMARY KEY, NumeroProcesso INTEGER)");
            Ambiente.Sql("INSERT OR REPLACE INTO I_IdentAluno VALUES (" + IdAluno + ", 4242)");
            // A fresh client with dedicated IBANs turned on, so later requests use this
            // configuration.
            ws = new WsFaturacaoDocumentosV3(Ambiente.Acesso(bo.Url, a => { a.UtilizaIBANdedicado = true; a.IBANdedicado = "PT50000201231234567890154"; }));
            ws.ImprimirDocumentosVendaZip(new List<string> { Doc }, false, true, "PT00", Ambiente.Cnn, 1, 0, ref msg);
            // The IBAN sent differs from both the "PT00" argument and the configured dedicated
            // IBAN; it is the per-student value the test expects.
            Assert.Equal("PT50000201231234567424263", JsonConvert.DeserializeObject<List<ParametroImpressao>>(bo.Pedidos().Last().Body).Single().IBAN);
        }

        [Fact]
        public void ImprimirRecibosParaNoPrimeiroLoteFalhado()
        {
            using var bo = new BackOfficeTeste();
            var ws = new WsFaturacaoDocumentosV3(Ambiente.Acesso(bo.Url));
            bo.Ok("POST", "api/Primavera/Documentosv4/Imprimir/Recibos", new[] { new DadosDocumentoImpresso { Id = "REC1" } });
            string msg = "";
            // Eleven ids make two requests, each answered with one receipt.
            Assert.Equal(2, ws.ImprimirDocumentosRecibos(Onze, false, true, ref msg).Count);

            // From here on, the route answers with a failure envelope and null data.
            bo.Responde("POST", "api/Primavera/Documentosv4/Imprimir/Recibos", "{\"Success\":false,\"Message\":\"Falhou\",\"Dados\":null}");
            Assert.Empty(ws.ImprimirDocumentosRecibos(Onze, false, true, ref msg));
            Assert.Equal("Erro ao Processar Pedido", msg);
            // Two requests from the first call plus one from the second, so the second call sends
            // only its first batch before giving up.
            Assert.Equal(3, bo.Pedidos().Count);
        }

        [Fact]
        public void VerificaProcessamentoEGravaTipoDeContaCorrente()
        {
            using var bo = new BackOfficeTeste();
            var ws = new WsFaturacaoDocumentosV3(Ambiente.Acesso(bo.Url));
            string msg = "";

            // 404: nothing in process.
            Assert.False(ws.VerificarSeEstaAProcessarDocumentosVenda(ref msg));
            // Once the route answers true, the same check reports documents in process.
            bo.Responde("GET", "api/Primavera/Documentosv4/Verificar/Vendas/emprocesso", "true");
            Assert.True(ws.VerificarSeEstaAProcessarDocumentosVenda(ref msg));
            // No reply is registered for this route; the test expects the saved type back in Dados
            // with its Documento unchanged.
            Assert.Equal("PEN", ws.GravaTipoDocContaCorrente(new TipoDocNatureza { Documento = "PEN" }).Dados.Documento);
        }
    }
}
