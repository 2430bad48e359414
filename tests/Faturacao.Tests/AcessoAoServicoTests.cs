/*
 * Checks the access record service on record 1. A first read of a record with no document types
 * fills in thirteen default types, stores them and keeps the read object for later reads. Lookups
 * map between the TipoDocumento values, the internal codes and the external codes. A type the
 * school already set up takes the place of the default with the same code.
 */
using System;
using Faturacao.API.V1;
using Faturacao.ExternalServices;
using Xunit;

namespace Faturacao.Tests
{
    public class AcessoAoServicoTests
    {
        [Fact]
        public void GuardaLeComTiposPorDefeitoEMapeiaOsTipos()
        {
            Ambiente.Acesso("http://127.0.0.1:1/");
            var api = new AcessoAoServico(Ambiente.Cnn);

            var lido = api.Get(1);

            Assert.Equal(13, lido.TipoDocs.Count);
            Assert.Equal("Documentos de venda", lido.AssuntoDocsVenda);
            // The defaults were saved: a fresh read from the store holds them too.
            using (var db = DAL.DB.GetSession())
            {
                Assert.Equal(13, db.GetById<AcessoServico>(1).TipoDocs.Count);
            }
            // The second Get returns the same instance, not an equal copy, so it is answered from
            // memory.
            Assert.Same(lido, api.Get(1));
            Assert.Equal("NC", api.GetTipoDocumentoPeloTipoCodigo(TipoDocumento.NotaDeCredito));
            Assert.Equal(TipoDocumento.RecebimentoClientes2, api.GetTipoDocumentoPeloTipo("REC"));
            Assert.Throws<ArgumentException>(() => api.GetTipoDocumentoPeloTipo("XYZ"));
        }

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
            // An unknown code gives an empty string here, whereas GetTipoDocumentoPeloTipo throws
            // for an unknown code.
            Assert.Equal("", api.GetTipoDocumentoPeloCodigo("XX"));
            Assert.Equal(TipoDocumento.Fatura, api.GetTipoDocumentoPeloTipo("FT"));
            Assert.Equal("Extrato", api.Get(1).AssuntoContaCorrente);
        }
    }
}
