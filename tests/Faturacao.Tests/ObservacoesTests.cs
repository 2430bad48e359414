/*
 * Checks that document observations are saved, updated and read back by document id through
 * APIDocumentoObservacoes on the shared connection.
 */
using Faturacao.API.V1;
using Faturacao.ExternalServices.Domain;
using Xunit;

namespace Faturacao.Tests
{
    public class ObservacoesTests
    {
        [Fact]
        public void ObservacoesGuardamELeemPorDocumento()
        {
            var api = new APIDocumentoObservacoes(Ambiente.Cnn);
            // The table is shared between runs, so the row count is taken first and compared
            // relative to it.
            int antes = api.Get().Count;
            var obs = api.Save(new DocumentoObservacoes { IdDoc = "obs-doc-1", Observacoes = "Pago ao balcão" });
            api.Save(new DocumentoObservacoes { IdDoc = "obs-doc-2", Observacoes = "Outra" });
            obs.Observacoes = "Pago por transferência";
            // Saving the returned object again updates its row, so only two rows are added in
            // total.
            api.Save(obs);

            Assert.Equal("Pago por transferência", api.Get("obs-doc-1").Observacoes);
            Assert.Equal(obs.Id, api.Get("obs-doc-1").Id);
            // A document id with no observations reads back as null.
            Assert.Null(api.Get("obs-doc-sem-notas"));
            Assert.Equal(antes + 2, api.Get().Count);
        }
    }
}
