/*
 * Tests the document and series wrappers against BackOfficeTeste, a local fake back office. The
 * fake answers the verb and route each test registers and records every request for Pedidos to
 * inspect. Each test points Ambiente at its own fake first, so each one starts with a fresh list
 * of recorded requests. The tests cover three things: series lists, document type lookups with a
 * default and a cache, and saving a receipt with its lines both locally and remotely.
 */
using System;
using System.Linq;
using Faturacao.API.V1;
using Faturacao.DBASE.Services.Documentos;
using Faturacao.ExternalServices.Domain;
using Faturacao.Helpers;
using Xunit;

namespace Faturacao.Tests
{
    public class WsAtravesDosClientesTests
    {
        [Fact]
        public void ListasDeSeriesParaAJanela()
        {
            using var bo = new BackOfficeTeste();
            Ambiente.Acesso(bo.Url);
            var api = new AcessoAoServico(Ambiente.Cnn);
            bo.Ok("GET", "api/Primavera/Documentosv2/Series/Lista", new[]
            {
                new SeriesDocs { DataInicial = new DateTime(2019, 9, 1), DataFinal = new DateTime(2020, 8, 31) },
                new SeriesDocs { DataInicial = new DateTime(2020, 9, 1), DataFinal = new DateTime(2021, 8, 31) },
            });
            bo.Ok("GET", "api/Primavera/Documentosv2/SeriesRecibos/Lista", new[] { new SeriesDocs { TipoDoc = "RE", Serie = "R24" } });

            Assert.Equal(2, api.GetListaSeries().Count);
            // The two registered series start in September 2019 and September 2020. The 2020–2021
            // filter is expected to keep only the second one.
            Assert.Equal(2020, api.GetListaSeries(2020, 2021).Single().DataInicial.Year);
            Assert.Equal("R24", api.GetListaSeriesRecibos().Single().Serie);
        }

        [Fact]
        public void TipoDoDocumentoPeloMapaPeloPedidoOuPorDefeito()
        {
            using var bo = new BackOfficeTeste();
            Ambiente.Acesso(bo.Url);
            bo.Ok("GET", "api/Primavera/Documentosv2/TipoDoc", new { TD1 = "FA" });
            bo.Ok("GET", "api/Primavera/Documentosv2/TipoDoc/TD2", "NC");

            Assert.Equal("FA", TipoDocumentosHelper.GetTipoDoc("TD1", "XX", Ambiente.Cnn));
            Assert.Equal("NC", TipoDocumentosHelper.GetTipoDoc("TD2", "XX", Ambiente.Cnn));
            // TD1 comes from the map route and TD2 from its own per-id route. TD3 is found in
            // neither answer, so the default passed in comes back.
            Assert.Equal("XX", TipoDocumentosHelper.GetTipoDoc("TD3", "XX", Ambiente.Cnn));
            // Each id is asked about once.
            Assert.Equal("NC", TipoDocumentosHelper.GetTipoDoc("TD2", "XX", Ambiente.Cnn));
            // Four lookups make three requests, so the second TD2 lookup adds no request.
            Assert.Equal(3, bo.Pedidos().Count);
        }

        [Fact]
        public void GravaReciboComAsSuasLinhas()
        {
            using var bo = new BackOfficeTeste();
            var acesso = Ambiente.Acesso(bo.Url);
            bo.Ok("POST", "api/Primavera/Documentosv4/LinhasLiquidacoes/recibos", new[]
            {
                new LinhasLiquidacao { IdLinha = "L1", IdRecibo = "GRL1", ValorRecebido = 30, IdDoc = "FA1" },
                new LinhasLiquidacao { IdLinha = "L2", IdRecibo = "GRL1", ValorRecebido = 20, IdDoc = "FA2" },
            });
            var svc = new DocumentosLiquidacaoService();
            var rec = new Documento { IDdoc = "GRL1", TipoDocumento = "RE", TotalDocumento = 50, Cliente = new DadosCliente { Nif = "123456780" } };

            // The receipt is stored under 8101, which GetDocumentosAgenda uses below to find it
            // again.
            var gravado = svc.GravaReciboLinhas(rec, 8101, false, acesso, "ana");

            var doc = svc.GetDocumentosAgenda(8101).Single();
            // Valor comes from TotalDocumento (50) and NIF comes from the receipt's client, not
            // from the back office's answer.
            Assert.Equal(("GRL1", 50.0, "123456780"), (doc.ExternalIDRecibo, doc.Valor, doc.NIF));
            var linhas = svc.GetLinhasDocumentos().FindAll(l => l.IdDocumentoLiquidacao == doc.ID);
            // The local line values follow the answer's order: 30 for FA1, then 20 for FA2.
            Assert.Equal(new[] { 30.0, 20.0 }, linhas.Select(l => l.ValorRecebido));
            Assert.Equal(2, gravado.Linhas.Count);
            // The only request body is a JSON array holding the receipt id.
            Assert.Equal("[\"GRL1\"]", bo.Pedidos().Single().Body);

            // When the service refuses the lines, no receipt is kept and none is returned.
            bo.Responde("POST", "api/Primavera/Documentosv4/LinhasLiquidacoes/recibos", "{\"Success\":false,\"Message\":\"Recibo inexistente\",\"Dados\":null}");
            Assert.Null(svc.GravaReciboLinhas(new Documento { IDdoc = "GRL2", Cliente = new DadosCliente() }, 8102, false, acesso, "ana"));
            // Nothing is stored under 8102, so the refusal left no partial receipt behind.
            Assert.Empty(svc.GetDocumentosAgenda(8102));
        }
    }
}
