/*
 * Tests the generic WsService client, which reads the back office's envelope of Success, Message,
 * Details and Dados, together with a helper for reading request headers. The cases are a good
 * reply, an envelope marked as failed, a success with null data, a client without access data, and
 * a route with no reply. Each call builds a new WsService for one route.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using BackOffice;
using Faturacao.ExternalServices.Domain;
using Faturacao.ExternalServices.WebServiceFaturacao;
using Xunit;

namespace Faturacao.Tests
{
    /// <summary>
    /// Extension used by the assertions below to read headers from recorded requests.
    /// </summary>
    static class Pedido
    {
        /// <summary>The value of a header sent with the request, whatever its case.</summary>
        public static string Cabecalho(this PedidoRecebido p, string nome)
        {
            // If a name appears more than once, the first matching header wins.
            return p.Headers.FirstOrDefault(h => string.Equals(h.Key, nome, StringComparison.OrdinalIgnoreCase)).Value;
        }
    }

    public class WsServiceTests
    {
        [Fact]
        public void ChamadasGenericasLeemOEnvelopeEEnviamCredenciais()
        {
            using var bo = new BackOfficeTeste();
            var acesso = Ambiente.Acesso(bo.Url);
            // The anonymous object serializes to the same fields a Familias row reads.
            bo.Ok("GET", "api/Primavera/Familias", new[] { new { Id = 1, Familia = "F1" } });
            // An envelope with Success false still reaches GET_Geral, which keeps the HTTP status
            // OK apart from the envelope's own flag.
            bo.Responde("GET", "api/Primavera/Estado", "{\"Success\":false,\"Message\":\"m\",\"Details\":\"d\",\"Dados\":\"x\"}");
            bo.Responde("POST", "api/Primavera/Nada", "{\"Success\":true,\"Message\":\"vazio\",\"Dados\":null}");

            string msg = "";
            Assert.Equal("F1", new WsService(acesso, "api/Primavera/Familias").GetTabela<Familias>().Single().Familia);
            Assert.Equal(1, new WsService(acesso, "api/Primavera/Familias").GET_Dados<Familias>(ref msg).Single().Id);
            var geral = new WsService(acesso, "api/Primavera/Estado").GET_Geral<string>();
            Assert.Equal((false, "x", "d", HttpStatusCode.OK), (geral.Success, geral.Dados, geral.Details, geral.StatusCode));
            // No reply is registered for SetFamilia; the assertion expects the posted family back
            // in Dados.
            var eco = new WsService(acesso, "api/Primavera/SetFamilia").POST_Dados(new Familias { Familia = "F2" });
            Assert.Equal((true, "F2"), (eco.Success, eco.Dados.Familia));
            // Success true with null Dados is expected to come back as Success false, keeping the
            // server's message.
            var nada = new WsService(acesso, "api/Primavera/Nada").POST_DadosV1<Familias>(new { Id = 3 });
            Assert.Equal((false, "vazio"), (nada.Success, nada.Message));

            var pedidos = bo.Pedidos();
            // Every request, whatever the call style, carries Basic authentication built from the
            // access credentials.
            Assert.All(pedidos, p => Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("500000000:segredo")), p.Cabecalho("Authorization")));
            // The anonymous body is sent as plain JSON of its properties.
            Assert.Equal("{\"Id\":3}", pedidos.Last().Body);
        }

        [Fact]
        public void SemDadosDeAcesso()
        {
            // An empty URL leaves the client without access data; no back office runs in this
            // test, so both results come from the client itself.
            var acesso = Ambiente.Acesso("");
            string msg;

            Assert.Null(new WsService(acesso, "api/Primavera/Familias").GetTabela<Familias>(out msg));
            Assert.Equal("Sem dados de acesso", msg);
            // POST reports the missing access as an Unauthorized status rather than throwing.
            Assert.Equal(HttpStatusCode.Unauthorized, new WsService(acesso, "x").POST_Dados(new Familias()).StatusCode);
        }

        [Fact]
        public void RespostaNaoOkDaADescricaoDoEstado()
        {
            using var bo = new BackOfficeTeste();
            var acesso = Ambiente.Acesso(bo.Url);
            string msg;

            // With no reply registered the server answers 404, and GetTabela gives null with the
            // status description as its message.
            Assert.Null(new WsService(acesso, "api/Primavera/Inexistente").GetTabela<Familias>(out msg));
            Assert.Equal("Not Found", msg);
            var geral = new WsService(acesso, "api/Primavera/Inexistente").GET_Geral<bool>();
            // GET_Geral reports the failure in its envelope, together with the real status code.
            Assert.Equal((false, HttpStatusCode.NotFound), (geral.Success, geral.StatusCode));
        }
    }
}
