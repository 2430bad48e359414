/*
 * Checks how current-account lines are built from saved sales, saved settlement documents and
 * pending movements. It covers which types debit, credit or give a zero line and which are
 * dropped. It also covers rounding to cents, the order of the lines, the view of one schedule
 * (IdAgenda) and the lookup of sales by external id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Faturacao.DBASE;
using Faturacao.DBASE.Models.Documentos;
using Faturacao.DBASE.Services.Documentos;
using Faturacao.ExternalServices.Domain;
using Xunit;

namespace Faturacao.Tests
{
    public class ContaCorrenteTests
    {
        static readonly DateTime Dia = new DateTime(2024, 3, 1);

        /// <summary>
        /// Dias serves both as the document number and as a day offset on one of its dates, so
        /// documents made with a larger Dias come later in the account.
        /// </summary>
        static DocumentoDeVenda Venda(string Tipo, double Valor, int Dias, int IdAgenda, string Nif, bool Anulado = false)
        {
            return new DocumentoDeVenda(0, Guid.NewGuid().ToString(), "C1", "Cliente", Nif, Tipo, Tipo, "A", Dias, Dia, Dia, Valor,
                Anulado, "", "", "", "", Dia, Dia.AddDays(Dias), IdAgenda, "", "");
        }

        static DocumentoPendenteCC Pendente(string Tipo, double Valor, int Dias, string Nif)
        {
            // Every pending movement is tied to schedule 8801 and created Dias days after Dia.
            return new DocumentoPendenteCC { ExternalIDdoc = Guid.NewGuid().ToString(), TipoDoc = Tipo, TipoDocExternal = Tipo, Serie = "A", Numero = Dias,
                NIFEntidade = Nif, ValorTotal = Valor, DataDocumento = Dia, CreatedOnExternal = Dia.AddDays(Dias), ModifiedOnExternal = Dia, IdAgenda = 8801 };
        }

        [Fact]
        public void ContaCorrenteJuntaOsDocumentosGuardadosPorData()
        {
            // XDB is not a built-in type; listing it with nature D in TipoDocsCC is what turns it
            // into a debit line.
            var acesso = Ambiente.Acesso("", a => a.TipoDocsCC.Add(new TipoDocNatureza("XDB", "Débito extra", "D")));
            const string Nif = "288000001";
            var vendas = new DocumentosVendaService();
            var fatura = vendas.SaveDocumento(Venda("FA", 100, 1, 8801, Nif), "testes");
            vendas.SaveDocumento(Venda("FR", 20, 2, 0, Nif), "testes");
            vendas.SaveDocumento(Venda("NC", 30, 3, 8801, Nif), "testes");
            vendas.SaveDocumento(Venda("FA", 50, 4, 8801, Nif, true), "testes");
            new DocumentosLiquidacaoService().SaveDocumento(new DocumentoDeLiquidacao(0, Guid.NewGuid().ToString(), "Cliente", "C1", Nif, Dia, "REC", "REC", "A", 5,
                70, "NU", "", Dia, Dia.AddDays(5), 8801), "testes");
            using (var db = BaseService.DBFactory.Open())
            {
                // Modified before created: ordered by the creation date.
                db.Save(Pendente("FAC", 10, 6, Nif), "testes");
                db.Save(Pendente("VEC", 40, 7, Nif), "testes");
                db.Save(Pendente("XDB", 3, 8, Nif), "testes");
            }

            var servico = new DocumentosGeralService();
            // The shared file holds documents of other tests, so only this NIF is kept.
            var linhas = servico.GetContaCorrente(acesso).FindAll(x => x.NifCliente == Nif);

            // VEC is left out and the annulled FA gives a line of zeros. NC and REC are credits,
            // so their Saldo is negative, since Saldo = Debito − Credito.
            Assert.Equal(new[] { "FA", "FR", "NC", "FA", "REC", "FAC", "XDB" }, linhas.Select(x => x.TipoDoc));
            Assert.Equal(new double[] { 100, 20, 0, 0, 0, 10, 3 }, linhas.Select(x => x.Debito));
            Assert.Equal(new double[] { 0, 0, 30, 0, 70, 0, 0 }, linhas.Select(x => x.Credito));
            Assert.Equal(new double[] { 100, 20, -30, 0, -70, 10, 3 }, linhas.Select(x => x.Saldo));
            Assert.Equal("FA A/1", linhas[0].Documento);
            Assert.Equal(fatura.ExternalIDdoc, linhas[0].IdDoc);

            var agenda = servico.GetContaCorrenteAgenda(8801, acesso).FindAll(x => x.NifCliente == Nif);
            // Only schedule 8801 is kept, so the FR saved with IdAgenda 0 drops out.
            Assert.Equal(new[] { "FA", "NC", "FA", "REC", "FAC", "XDB" }, agenda.Select(x => x.TipoDoc));

            var dic = servico.GetDicIdDocumentoVenda(new List<string> { fatura.ExternalIDdoc, "nao-existe" });
            Assert.Equal(100, dic[fatura.ExternalIDdoc].ValorTotal);
            // Unknown ids are skipped rather than mapped to null.
            Assert.Single(dic);
        }

        [Fact]
        public void TiposDeDebitoECreditoSinalEArredondamento()
        {
            // Amounts round to cents with halves away from zero, so 0.125 gives 0.13. NC credits
            // the absolute value, and ZZ, a type with no nature, still gives a line of zeros.
            var vendas = DocumentosGeralService.CriaLinhasContaCorrente(new List<DocumentoDeVenda>
            {
                Venda("FA", 0.125, 1, 0, ""), Venda("ND", 2, 1, 0, ""), Venda("NC", -0.125, 1, 0, ""), Venda("ZZ", 9, 1, 0, "")
            });
            Assert.Equal(new double[] { 0.13, 2, 0, 0 }, vendas.Select(x => x.Debito));
            Assert.Equal(new double[] { 0, 0, 0.13, 0 }, vendas.Select(x => x.Credito));
            Assert.Equal(new double[] { 0.13, 2, -0.13, 0 }, vendas.Select(x => x.Saldo));

            var recibos = DocumentosGeralService.CriaLinhasContaCorrente(new[] { "NPC", "RE", "AUL", "REC" }
                .Select(t => new DocumentoDeLiquidacao(0, "", "", "", "", Dia, t, t, "A", 1, 5, "", "", Dia, Dia, 0)).ToList());
            // Of the settlement types only NPC debits; RE, AUL and REC credit.
            Assert.Equal(new double[] { 5, 0, 0, 0 }, recibos.Select(x => x.Debito));
            Assert.Equal(new double[] { 0, 5, 5, 5 }, recibos.Select(x => x.Credito));

            var acesso = new AcessoServico();
            acesso.TipoDocsCC.Add(new TipoDocNatureza("XCR", "", "C"));
            acesso.TipoDocsCC.Add(new TipoDocNatureza("RAD", "", "D"));
            var movimentos = DocumentosGeralService.CriaLinhasContaCorrente(new List<DocumentoPendenteCC>
            {
                Pendente("RGC", -5, 1, ""), Pendente("FAC", -5, 1, ""), Pendente("RAD", 4, 1, ""), Pendente("XCR", 3, 1, ""), Pendente("VEC", 9, 1, "")
            }, acesso);
            // Five movements give four lines because VEC is dropped. FAC debits the absolute value
            // (5 from −5) while RGC keeps the sign (−5). RAD and XCR take the nature listed on the
            // access record.
            Assert.Equal(new double[] { -5, 5, 4, 0 }, movimentos.Select(x => x.Debito));
            Assert.Equal(new double[] { 0, 0, 0, 3 }, movimentos.Select(x => x.Credito));
            Assert.Equal(new double[] { -5, 5, 4, -3 }, movimentos.Select(x => x.Saldo));
        }
    }
}
