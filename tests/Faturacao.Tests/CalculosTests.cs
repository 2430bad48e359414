/*
 * In-memory checks of model arithmetic and copying, with no store involved. They cover receipt
 * totals, summing revenue statistics and converting current-account lines. They also cover
 * documents built from customer history, the copy constructor against Clone, article clones and
 * the "type series/number" names of documents.
 */
using System;
using System.Collections.Generic;
using Faturacao.DBASE.Models.Agenda;
using Faturacao.DBASE.Models.Documentos;
using Faturacao.ExternalServices;
using Faturacao.ExternalServices.Domain;
using Xunit;

namespace Faturacao.Tests
{
    public class CalculosTests
    {
        [Fact]
        public void TotaisDosRecibosEstatisticasELinhasDeContaCorrente()
        {
            var recibo = new Recibos { Total = 7 };
            Assert.Equal(0, recibo.GetTotal());
            Assert.Equal(7, recibo.Total);
            recibo.Linhas = new List<LinhaRecibo> { new LinhaRecibo { Valor = 10.5 }, new LinhaRecibo { Valor = 4.5 } };
            Assert.Equal(15, recibo.GetTotal());
            Assert.Equal(15, recibo.Total);

            var soma = new EstatReceitasTipoEnsino { Ciclo3 = 99, ValorPendente = 5 };
            // Each column adds up over the rows, so Infantis gives 10 + 10 = 20. TotalGeral
            // becomes 50, twice the row columns 10+1+2+0+3+4+5 = 25, not the rows' last argument
            // of 100. Ciclo3 ends at 0, so its starting 99 is not carried into the sum.
            EstatReceitasTipoEnsino.SomaColunasEstatisticasReceitas(ref soma, new List<EstatReceitasTipoEnsino>
            {
                new EstatReceitasTipoEnsino("P", "Propina", 0, 10, 1, 2, 0, 3, 4, 5, false, 100),
                new EstatReceitasTipoEnsino("P", "Propina", 0, 10, 1, 2, 0, 3, 4, 5, false, 100)
            });
            Assert.Equal(new[] { 20m, 2, 4, 0, 6, 8, 10, 50 }, new[] { soma.Infantis, soma.Ciclo1, soma.Ciclo2, soma.Ciclo3, soma.Secundario, soma.Recorrente, soma.Outros, soma.TotalGeral });

            // The static converter turns the decimal amounts into doubles and adds the customer's
            // name and NIF.
            var cc = LinhaContaCorrente.ToLinhaContaCorrente(new LinhaContaCorrente { Documento = "FA A/1", Debito = 12.34m, Credito = 2m, Saldo = 10.34m, Numero = 1, IdDoc = "d1" }, "Ana", "211111111");
            Assert.Equal(new[] { 12.34, 2, 10.34 }, new[] { cc.Debito, cc.Credito, cc.Saldo });
            Assert.Equal("Ana", cc.NomeCliente);
            Assert.Equal("211111111", cc.NifCliente);
        }

        [Fact]
        public void DocumentoDoHistoricoDoClienteECopias()
        {
            var historico = new Documento(new DocumentosHistorico("1", "d1", "C1", "FA", 12, new DateTime(2024, 1, 5), new DateTime(2024, 2, 5), DateTime.MinValue,
                123, 0, "NU", "PP", "A", 23, DateTime.Now, DateTime.Now, "", true, "Ana", 50, "211111111", "V", ""));
            // The history record's description joins type, series and number, and its line list is
            // empty rather than null.
            Assert.Equal("FA A/12", historico.DescricaoDoc);
            Assert.Equal("Ana", historico.Cliente.Nome);
            Assert.Equal(new[] { 123.0, 23, 50 }, new[] { historico.TotalDocumento, historico.TotalIva, historico.ValorPendente });
            Assert.True(historico.Anulado);
            Assert.Empty(historico.LinhasDoc);

            var agenda = new LinhaAgenda { ID = 4 };
            var linhas = new List<LinhasDocumento> { new LinhasDocumento { Descricao = "Propina", Valor = 100, RefLinhaAgenda = agenda } };
            var doc = new Documento(new DadosCliente { Nome = "Rui" }, linhas) { Serie = "A", TotalDocumento = 100, TotalIva = 23, RefIdAgenda = 9 };
            Assert.Same(linhas, doc.LinhasDoc);
            Assert.Equal("", doc.Obs);
            Assert.Empty(new Documento(new DadosCliente(), null).LinhasDoc);

            // Changing the lines of either copy, or the clone's customer name, leaves doc as it
            // was. Clone keeps the same RefLinhaAgenda object and RefIdAgenda 9 and zeroes
            // TotalIva. The copy constructor leaves RefIdAgenda at 0.
            var copia = new Documento(doc);
            var clone = doc.Clone();
            copia.LinhasDoc[0].Valor = 1;
            clone.LinhasDoc[0].Valor = 2;
            clone.Cliente.Nome = "Outro";
            Assert.Equal(100, doc.LinhasDoc[0].Valor);
            Assert.Equal("Rui", doc.Cliente.Nome);
            Assert.Same(agenda, clone.LinhasDoc[0].RefLinhaAgenda);
            Assert.Equal(new[] { 0, 9 }, new[] { copia.RefIdAgenda, clone.RefIdAgenda });
            Assert.Equal(new[] { 100.0, 0 }, new[] { clone.TotalDocumento, clone.TotalIva });
            Assert.Null(new Documento((Documento)null).Cliente);
        }

        [Fact]
        public void ClonesDosArtigosENomesDosDocumentos()
        {
            var artigo = new Artigos(3, "Seguro", "SEG", 9.99, 23, "", "UN", false, "F", "SF", false, "NOR", 23) { IvaTexto = "23%" };
            var externo = new ArtigoExterno(artigo) { Preco = 12 };
            Assert.False(externo.EmUso);
            Assert.Equal("23%", externo.IvaTexto);
            // The copy constructor keeps the "23%" text, but Clone rebuilds IvaTexto as "23".
            Assert.Equal("23", externo.Clone().IvaTexto);
            Assert.Equal(12, ArtigoExterno.Clone(externo).Preco);
            Assert.Equal(12, Artigos.Clone(externo).Preco);
            var clone = artigo.Clone();
            Assert.NotSame(artigo, clone);
            Assert.Equal(new object[] { 3, "SEG", 9.99, false, "SF", "NOR" }, new object[] { clone.Id, clone.Referencia, clone.Preco, clone.IvaIncluido, clone.SubFamilia, clone.CodIva });

            // The external type code names the document where one is given: IdentDocumento shows
            // FT rather than FA, and the settlement shows REC rather than RE.
            Assert.Equal("NC A/3", new DocumentosARetificar { TipoDoc = TipoDocumento.NotaDeCredito, Serie = "A", NumDoc = 3 }.DescDocumento());
            var ident = new IdentDocumento("d1", "FA", "FT", "A", 12);
            Assert.Equal("FT A/12", ident.GetNomeDoc());
            Assert.Equal("FT A/12", IdentDocumento.GetNomeDoc(ident));
            Assert.Equal("REC A/12", new DocumentoDeLiquidacao(0, "r1", "", "", "", null, "RE", "REC", "A", 12, 5, "", "", null, null, 0).GetDescricaoDoc());
        }
    }
}
