/*
 * Checks that ProdutosService sends every stored product to the back office and returns one error
 * message for each failed send.
 */
using System.Linq;
using Faturacao.API.V1;
using Faturacao.Services;
using Newtonsoft.Json;
using Xunit;

namespace Faturacao.Tests
{
    public class ProdutosServiceTests
    {
        [Fact]
        public void EnviaOCatalogoAoBackOfficeEDevolveOsErros()
        {
            // The using declaration disposes the server when the method returns.
            using var bo = new BackOfficeTeste();
            Ambiente.Acesso(bo.Url);
            var artigos = new ArtigosServicos(Ambiente.Cnn);
            artigos.Save(new Artigos { Referencia = "PRODSVC1", Descricao = "Propina", Preco = 150 });
            artigos.Save(new Artigos { Referencia = "PRODSVC2", Descricao = "Almoço", Preco = 4.5 });
            var svc = new ProdutosService(Ambiente.Cnn);
            // Other products may already be stored, so the expectations use this count rather than
            // two.
            int total = svc.GetProdutos().Count;

            Assert.Empty(svc.CriaProdutosNoPrimavera());
            // Each request body is an Artigos JSON, so the price of a saved article can be checked
            // in what was sent.
            var enviados = bo.Pedidos().Select(p => JsonConvert.DeserializeObject<Artigos>(p.Body)).ToList();
            Assert.Equal(total, enviados.Count);
            Assert.Equal(150, enviados.Single(a => a.Referencia == "PRODSVC1").Preco);

            // After this scripted failure every SetArtigo call returns the Message, so the result
            // holds it once per product.
            bo.Responde("POST", "api/Primavera/SetArtigo", "{\"Success\":false,\"Message\":\"Família inexistente\",\"Dados\":null}");
            Assert.Equal(Enumerable.Repeat("Família inexistente", total), svc.CriaProdutosNoPrimavera());
        }
    }
}
