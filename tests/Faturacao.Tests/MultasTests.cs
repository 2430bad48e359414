/*
 * Tests fine calculation and fine invoicing in DocumentosPendentesParaMultaService. Regras
 * replaces the stored rule bands. ComMulta resets the article table, stubs the pending-documents
 * route and runs the calculation, while Pendente builds each overdue input. Each test sets its
 * rules first, then feeds documents through ComMulta or CriarMultas against a BackOfficeTeste.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Faturacao.API.V1;
using Faturacao.ExternalServices.Domain;
using Faturacao.Services;
using Xunit;

namespace Faturacao.Tests
{
    public class MultasTests
    {
        /// <summary>
        /// Clears every stored rule before saving the given ones, so no bands from other tests
        /// remain; with no arguments it leaves the table empty.
        /// </summary>
        static void Regras(params Multa[] regras)
        {
            using (var db = DAL.DB.GetSession())
            {
                db.Clear<Multa>();
            }
            var servico = new MultasServices(Ambiente.Cnn);
            foreach (var regra in regras)
                servico.SaveMulta(regra);
        }

        /// <summary>
        /// A pending invoice of one article line, due the given whole days before today.
        /// </summary>
        static DocumentosPendentes Pendente(string idDoc, int diasAtraso, double pendente)
        {
            // The due date is written as dd-MM-yyyy text, Total and Pendente both equal the
            // amount, and the single line references PR0001.
            return new DocumentosPendentes()
            {
                IdDoc = idDoc, TipoDoc = "FA", Documento = "FA A/" + idDoc, Nif = "233333333", NomeCliente = "Rui",
                DataVencStr = DateTime.Today.AddDays(-diasAtraso).ToString("dd-MM-yyyy"), Total = pendente, Pendente = pendente,
                LinhasPendentes = new List<LinhaPendentes>() { new LinhaPendentes() { Referencia = "PR0001", TotalLinha = pendente } }
            };
        }

        static List<DocumentoComMulta> ComMulta(BackOfficeTeste bo, params DocumentosPendentes[] docs)
        {
            Ambiente.Acesso(bo.Url);
            using (var db = DAL.DB.GetSession())
            {
                db.Clear<Artigos>();
            }
            // Registers PR0001 as an article so the document line has a matching article.
            new ArtigosServicos(Ambiente.Cnn).Save(new Artigos() { Referencia = "PR0001", Descricao = "Propina" });
            bo.Ok("GET", "api/Primavera/Documentosv2/PendentesParaMultas", docs);
            return new DocumentosPendentesParaMultaService(Ambiente.Cnn, 2024).GetDocumentosPendentesComMulta();
        }

        [Fact]
        public void FaturaVencidaTemDiasDeAtrasoEMultaDaRegra()
        {
            using (var bo = new BackOfficeTeste())
            {
                // Two closed bands: days 1 to 10 at 5% and days 11 to 30 at 10%.
                Regras(new Multa() { DiaDe = 1, DiaAte = 10, Taxa = 5 }, new Multa() { DiaDe = 11, DiaAte = 30, Taxa = 10 });

                // Due today: not late yet, so no fine.
                var doc = Assert.Single(ComMulta(bo, Pendente("mu-1", 15, 1234.56), Pendente("mu-0", 0, 100)));

                // 15 days late falls in the 11 to 30 band.
                Assert.Equal(15, doc.DiasAtraso);
                Assert.Equal(1234.56, doc.ValorEmDivida);
                // 10% of 1234.56 = 123.456 -> 123.46
                Assert.Equal(123.46, doc.ValorMulta);
                // A percentage rule is reported with the % sign.
                Assert.Equal("%", doc.TipoMulta);
                Assert.Equal("FA A/mu-1", doc.Doc);
            }
        }

        [Fact]
        public void EscolheBandaFechadaAntesDaAbertaEFixoOuPercentagem()
        {
            using (var bo = new BackOfficeTeste())
            {
                // The open-ended band is stored first and overlaps the closed one.
                Regras(new Multa() { DiaDe = 3, DiaAte = 0, ByMontante = true, Montante = 25, Taxa = 50 },
                       new Multa() { DiaDe = 5, DiaAte = 10, Taxa = 10, Montante = 99 });

                // The same amount of 200 at 2, 3, 5, 10 and 11 days probes each band edge.
                var docs = ComMulta(bo, Pendente("mu-d2", 2, 200), Pendente("mu-d3", 3, 200), Pendente("mu-d5", 5, 200),
                                    Pendente("mu-d10", 10, 200), Pendente("mu-d11", 11, 200)).ToDictionary(x => x.IdDoc);

                // 2 days is below every band, so the document gets no fine.
                Assert.False(docs.ContainsKey("mu-d2"));
                // 3 days matches only the open band from day 3: a fixed 25 reported as €, with its
                // Taxa of 50 ignored.
                Assert.Equal((25.0, "€"), (docs["mu-d3"].ValorMulta, docs["mu-d3"].TipoMulta));
                // 5 and 10 days match both bands and the closed one wins: 10% of 200 = 20, with
                // its Montante of 99 ignored because ByMontante is false.
                Assert.Equal((20.0, "%"), (docs["mu-d5"].ValorMulta, docs["mu-d5"].TipoMulta));
                Assert.Equal((20.0, "%"), (docs["mu-d10"].ValorMulta, docs["mu-d10"].TipoMulta));
                // Past day 10 only the open band applies again.
                Assert.Equal((25.0, "€"), (docs["mu-d11"].ValorMulta, docs["mu-d11"].TipoMulta));
            }
        }

        [Fact]
        public void CriarMultasEmiteUmaFaturaPorDocumento()
        {
            using (var bo = new BackOfficeTeste())
            {
                Ambiente.Acesso(bo.Url);
                var servico = new DocumentosPendentesParaMultaService(Ambiente.Cnn, 2024);
                var aMultar = new List<DocumentoComMulta>()
                {
                    new DocumentoComMulta() { IdDoc = "mu-c1", Doc = "FA A/1", Nif = "244444444", Nome = "Eva", ValorMulta = 12.5 },
                    new DocumentoComMulta() { IdDoc = "mu-c2", Doc = "FA A/2", Nif = "255555555", Nome = "Rita", ValorMulta = 25 }
                };

                // With no rules stored, CriarMultas returns one failed result instead of issuing
                // anything.
                Regras();
                var semRegras = Assert.Single(servico.CriarMultas("M", aMultar, "teste"));
                Assert.False(semRegras.Sucesso);

                Regras(new Multa() { DiaDe = 1, DiaAte = 0, Taxa = 5 });
                // With a rule present, it issues one invoice per document.
                var res = servico.CriarMultas("M", aMultar, "teste");

                Assert.Equal(2, res.Count);
                Assert.All(res, x => Assert.True(x.Sucesso));
                // Results follow input order, and each message names its source document.
                Assert.Contains("FA A/2", res[1].Mensagem);
                // Fine invoices are POSTed to a route ending in /FA, one per document.
                var corpos = bo.Pedidos().Where(x => x.Verb == "POST" && x.Route.EndsWith("/FA")).Select(x => x.Body).ToList();
                Assert.Equal(2, corpos.Count);
                // The fine line uses article reference PR0006, and its value is the document's
                // ValorMulta.
                Assert.Contains("\"Referencia\":\"PR0006\"", corpos[0]);
                Assert.Contains("\"Valor\":12.5", corpos[0]);
                // The series argument M goes into each invoice.
                Assert.Contains("\"Serie\":\"M\"", corpos[1]);
                Assert.Contains("\"Valor\":25", corpos[1]);
            }
        }
    }
}
