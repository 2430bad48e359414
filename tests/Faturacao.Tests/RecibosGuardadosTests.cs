/*
 * Tests how DocumentosLiquidacaoService stores receipts and their lines: saving, listing, lookup
 * by agenda id, annulment and clearing. Recibo builds each receipt with id 0, and it gets its ID
 * on save. Lines link to a receipt both by its external id and by that ID. The second test makes
 * annulment fail by renaming the lines table, then restores the name.
 */
using System;
using System.Linq;
using Faturacao.DBASE.Models.Documentos;
using Faturacao.DBASE.Services.Documentos;
using Xunit;

namespace Faturacao.Tests
{
    public class RecibosGuardadosTests
    {
        /// <summary>
        /// Positional constructor; only the external receipt id and the agenda id, the last
        /// argument, vary between receipts.
        /// </summary>
        static DocumentoDeLiquidacao Recibo(string IdRecibo, int IdAgenda)
        {
            return new DocumentoDeLiquidacao(0, IdRecibo, "Cliente", "C1", "289000001", DateTime.Today, "REC", "REC", "A", 7, 40, "NU", "", DateTime.Today, DateTime.Today, IdAgenda);
        }

        [Fact]
        public void ReciboELinhasGuardamLeemEAnulam()
        {
            Ambiente.Acesso("");
            var servico = new DocumentosLiquidacaoService();
            servico.RemoveAllDocumentosLiquidacao();
            var recibo = servico.SaveDocumento(Recibo("rec-1", 8901), "testes");
            var outro = servico.SaveDocumento(Recibo("rec-2", 8902), "testes");
            foreach (var r in new[] { recibo, outro })
                servico.SaveLinhaDocumento(new LinhaDocumentoDeLiquidacao(0, "l-" + r.ID, r.ExternalIDRecibo, r.ID, 40, 0, "FA", "A", 3, "fa-3"), "testes");

            Assert.True(recibo.ID > 0);
            Assert.Equal(2, servico.GetDocumentos().Count);
            Assert.Equal("testes", servico.GetDocumentos().First().CreatedBy);
            Assert.Equal(recibo.ID, servico.GetLinhasDocumentos().Single(x => x.IdRecibo == "rec-1").IdDocumentoLiquidacao);
            Assert.Equal("rec-1", servico.GetDocumentosAgenda(8901).Single().ExternalIDRecibo);
            Assert.True(servico.ExisteDoc("rec-1"));

            // Annulment removes the receipt and its line, leaving only the line of rec-2.
            Assert.True(servico.AnulaDocumento("rec-1"));
            Assert.False(servico.ExisteDoc("rec-1"));
            Assert.Equal(new[] { "rec-2" }, servico.GetLinhasDocumentos().Select(x => x.IdRecibo));

            servico.RemoveAllDocumentosLiquidacao();
            Assert.Empty(servico.GetDocumentos());
            Assert.Empty(servico.GetLinhasDocumentos());
        }

        [Fact]
        public void AnulaDocumentoDaFalsoQuandoNaoConsegueApagar()
        {
            Ambiente.Acesso("");
            var servico = new DocumentosLiquidacaoService();
            servico.SaveDocumento(Recibo("rec-falha", 0), "testes");
            // With the lines table renamed, annulment cannot delete and is expected to report
            // false.
            Ambiente.Sql("ALTER TABLE FATURACAO_LinhaDocumentoDeLiquidacao RENAME TO LinhasForaDoSitio");
            try
            {
                Assert.False(servico.AnulaDocumento("rec-falha"));
            }
            finally
            {
                // Restoring the name in finally keeps the table available to later tests even if
                // the assertion fails.
                Ambiente.Sql("ALTER TABLE LinhasForaDoSitio RENAME TO FATURACAO_LinhaDocumentoDeLiquidacao");
            }
            // A failed annulment leaves the receipt in place, and retrying once the table is back
            // succeeds.
            Assert.True(servico.ExisteDoc("rec-falha"));
            Assert.True(servico.AnulaDocumento("rec-falha"));
        }
    }
}
