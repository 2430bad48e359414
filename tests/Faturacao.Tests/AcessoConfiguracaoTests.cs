using Faturacao.API.V1;
using Faturacao.ExternalServices;
using Xunit;

namespace Faturacao.Tests
{
    public class AcessoConfiguracaoTests
    {
        [Fact]
        public void TipoJaConfiguradoPelaEscolaNaoELevadoPeloPorDefeito()
        {
            Ambiente.Acesso("", a =>
            {
                a.TipoDocs.Add(new ConfigTipoDoc("FA", "FT", "Fatura", "A"));
                a.AssuntoContaCorrente = "Extrato";
            });
            var api = new AcessoAoServico(Ambiente.Cnn);
            api.Reindexar();

            var tipos = api.GetConfiguracaoTipoDocs(1);
            Assert.Equal(13, tipos.Count);
            Assert.Single(tipos, x => x.CodTipoDoc == "FA");
            Assert.Equal("FT", api.GetTipoDocumentoPeloCodigo("FA"));
            Assert.Equal("", api.GetTipoDocumentoPeloCodigo("XX"));
            Assert.Equal(TipoDocumento.Fatura, api.GetTipoDocumentoPeloTipo("FT"));
            Assert.Equal("Extrato", api.Get(1).AssuntoContaCorrente);
        }
    }
}
