/*
 * Tests WsFamiliasService reading, saving and deleting families and subfamilies through the fake
 * back office. Reads return the deserialized lists. Saves post the entity as JSON. Deletes return
 * the service's Message whether Success is true or false. The second test makes the HTTP request
 * itself fail and checks that each save reports the status description through its out message.
 */
using System.Linq;
using Faturacao.ExternalServices.Domain;
using Faturacao.ExternalServices.WebServiceFaturacao;
using Xunit;

namespace Faturacao.Tests
{
    public class WsFamiliasServiceTests
    {
        [Fact]
        public void LeGuardaEApagaFamiliasESubFamilias()
        {
            using var bo = new BackOfficeTeste();
            var ws = new WsFamiliasService(Ambiente.Acesso(bo.Url));
            bo.Ok("GET", "api/Primavera/Familias", new[] { new Familias { Id = 1, Familia = "PROP" } });
            bo.Ok("GET", "api/Primavera/SubFamilias", new[] { new SubFamilias { Familia = "PROP", SubFamilia = "MENS" } });
            // One delete is answered as a success and the other as a refusal, so both kinds of
            // message are checked.
            bo.Responde("POST", "api/Primavera/ApagarFamilia", "{\"Success\":true,\"Message\":\"Família apagada\",\"Dados\":\"\"}");
            bo.Responde("POST", "api/Primavera/ApagarSubFamilia", "{\"Success\":false,\"Message\":\"Em uso\",\"Dados\":\"\"}");
            string msg;

            Assert.Equal("PROP", ws.GetFamilias(out msg).Single().Familia);
            Assert.Equal("MENS", ws.GetSubFamilias(out msg).Single().SubFamilia);
            // No answer is registered for either save. The test only checks what was sent.
            ws.SaveFamilias(new Familias { Familia = "ALIM" }, out msg);
            ws.SaveSubFamilias(new SubFamilias { Familia = "ALIM", SubFamilia = "SOPA" }, out msg);
            Assert.Equal("Família apagada", ws.ApagarFamilias(new Familias { Familia = "ALIM" }, out msg));
            Assert.Equal("Em uso", ws.ApagarSubFamilias(new SubFamilias { SubFamilia = "SOPA" }, out msg));

            // Only POSTs are kept, in the order sent: the two saves come first, then the two
            // deletes. So index 0 is the family save and index 1 is the subfamily save.
            var enviados = bo.Pedidos().Where(p => p.Verb == "POST").Select(p => p.Route + " " + p.Body).ToList();
            Assert.Contains("/api/Primavera/SetFamilia", enviados[0]);
            Assert.Contains("\"SubFamilia\":\"SOPA\"", enviados[1]);
        }

        [Fact]
        public void GuardarComEstadoFalhadoDevolveADescricaoDoEstado()
        {
            using var bo = new BackOfficeTeste();
            // A secret this long makes the back office's web server refuse the request headers (431).
            var ws = new WsFamiliasService(Ambiente.Acesso(bo.Url, a => a.Secret = new string('s', 40000)));
            string msgFamilia, msgSubFamilia;

            ws.SaveFamilias(new Familias { Familia = "ALIM" }, out msgFamilia);
            ws.SaveSubFamilias(new SubFamilias { SubFamilia = "SOPA" }, out msgSubFamilia);

            // The out message holds the response's status description, not a body message.
            Assert.Equal("Request Header Fields Too Large", msgFamilia);
            Assert.Equal("Request Header Fields Too Large", msgSubFamilia);
        }
    }
}
