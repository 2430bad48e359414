/*
 * Tests FaturacaoService turning a student's billing schedule (an Agenda and its lines) into
 * documents on the shared file. Lines are grouped for display, with credit notes apart. Invoices
 * are built grouped or one per line, taking the series from the line's payment plan or else from
 * the access record. Lines are split by payer, depending on whether the payer bills in the
 * student's name. Credit notes are built only for invoices the in-process back office reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Faturacao.API.V1;
using Faturacao.DAL;
using Faturacao.DBASE;
using Faturacao.DBASE.Models.Agenda;
using Faturacao.DBASE.Models.Documentos;
using Faturacao.DBASE.Services.Agendas;
using Faturacao.ExternalServices.Domain;
using Faturacao.Services;
using Xunit;

namespace Faturacao.Tests
{
    /// <summary>
    /// Schedules, plans, payers and articles stored as the larger program stores them.
    /// </summary>
    internal static class Agendas
    {
        static int Seq = new Random().Next(100000, 800000);

        public static int Novo()
        {
            return ++Seq;
        }

        /// <summary>
        /// The description "L" + value, such as L100, lets tests tell lines apart, and the expected
        /// billing date equals the tests' Data.
        /// </summary>
        public static LinhaAgenda Linha(int IdPlano, int IdProduto, int IdResponsavel, double Valor, string IDdoc = "")
        {
            return new LinhaAgenda { IdPlano = IdPlano, IdProduto = IdProduto, IdResponsavel = IdResponsavel, Valor = Valor, Descricao = "L" + Valor,
                IDdoc = IDdoc, IdDocNC = "", DescrNC = "", Quantidade = 1, PrecoUnitario = Valor, DataFaturacaoEsperada = new DateTime(2024, 10, 1) };
        }

        /// <summary>
        /// The agenda is saved first so its ID can be written into each line before that line is
        /// saved.
        /// </summary>
        public static Agenda Guarda(int IdAluno, params LinhaAgenda[] Linhas)
        {
            using (var db = BaseService.DBFactory.Open())
            {
                var Ag = db.Save(new Agenda(0, 2024, IdAluno, "NIF" + IdAluno), "teste");
                foreach (var L in Linhas)
                {
                    L.AgendaID = Ag.ID;
                    db.Save(L, "teste");
                }
                return Ag;
            }
        }

        /// <summary>
        /// The customer code "C" + Numero and name "Ent " + Numero let the credit-note test check
        /// that notes go to the invoice's customer.
        /// </summary>
        public static DocumentoDeVenda GuardaDoc(string IdDoc, string TipoDoc, string TipoExt, int Numero, int IdAgenda)
        {
            return new DBASE.Services.Documentos.DocumentosVendaService().SaveDocumento(new DocumentoDeVenda(0, IdDoc, "C" + Numero, "Ent " + Numero, "NIF" + Numero,
                TipoDoc, TipoExt, "A", Numero, new DateTime(2024, 9, 1), null, 100, false, "", "", "", "", null, null, IdAgenda, "", ""), "teste");
        }

        /// <summary>
        /// Series listed here override the access record's series for lines of this plan; the Id
        /// comes from the insert.
        /// </summary>
        public static int Plano(params DocSerie[] Series)
        {
            var P = new PlanoPagamento { SeriesTipoDoc = Series.ToList() };
            using (var s = DB.GetSession())
            {
                s.Insert(P);
            }
            return P.Id;
        }

        public static Artigos Artigo()
        {
            var A = new Artigos(0, "Propina", "PROP", 100, 23, "M07", "UN", true, "", "", false, "", 23);
            new ArtigosServicos(Ambiente.Cnn).Save(A);
            return A;
        }

        /// <summary>
        /// FaturarEmNomeAluno decides whether this payer's lines are billed to the student's NIF or
        /// to the payer's own.
        /// </summary>
        public static Responsavel Responsavel(bool EmNomeAluno)
        {
            int n = Novo();
            var R = new Responsavel { Id = n, Nif = "R" + n, NomeResponsavel = "Resp " + n, FaturarEmNomeAluno = EmNomeAluno };
            new ResponsaveisFinanceiros(Ambiente.Cnn).Save(R);
            return R;
        }
    }

    public class FaturacaoServiceAgendaTests
    {
        static readonly DateTime Data = new DateTime(2024, 10, 1);

        [Fact]
        public void DevLinhasAgendaAgrupada_AgrupaPorPlanoProdutoEDataComDescricoesEMostraAsNotasDeCredito()
        {
            Ambiente.Acesso("");
            int Aluno = Agendas.Novo();
            var L1 = Agendas.Linha(1, 1, 0, 100, "FA-" + Aluno);
            L1.NC = true; L1.ValorNC = 10; L1.IdDocNC = "NC-" + Aluno; L1.DataPrevNC = Data;
            var Ag = Agendas.Guarda(Aluno, L1, Agendas.Linha(1, 1, Aluno, 40), Agendas.Linha(1, 2, 0, 30));
            Agendas.GuardaDoc("FA-" + Aluno, "FA", "FA", 7, Ag.ID);
            Agendas.GuardaDoc("NC-" + Aluno, "NC", "NC", 2, Ag.ID);

            // Expected groups: plan 1/product 1 holds L1 and the 40 line, plan 1/product 2 holds
            // the 30 line, and L1's credit note comes last as a group of its own.
            var Grupos = new FaturacaoService().DevLinhasAgendaAgrupada(Ag, Ambiente.Cnn, false);

            Assert.Equal(3, Grupos.Count);
            // The principal line is the first of the group, L1, even though the second line has a
            // payer. Its description "FA A/7" comes from the invoice stored under L1's IDdoc.
            Assert.Equal(0, Grupos[0].LinhaPrincipal.IdResponsavel);
            Assert.Equal("FA A/7", Grupos[0].LinhaPrincipal.DescricaoDocumento);
            Assert.Equal(new double[] { 100, 40 }, Grupos[0].Linhas.Select(x => x.Valor));
            Assert.Equal(30, Grupos[1].LinhaPrincipal.Valor);
            // A group of one line has null Linhas, not a one-item list.
            Assert.Null(Grupos[1].Linhas);
            Assert.True(Grupos[2].SaoNotasDeCredito);
            // The credit-note line shows ValorNC negated (10 gives −10), the note's id in IDdoc
            // and the note's own name in DescrNC.
            Assert.Equal(-10, Grupos[2].LinhaPrincipal.Valor);
            Assert.Equal("NC-" + Aluno, Grupos[2].LinhaPrincipal.IDdoc);
            Assert.Equal("NC A/2", Grupos[2].LinhaPrincipal.DescrNC);
            Assert.DoesNotContain(Grupos.Take(2), x => x.SaoNotasDeCredito);
        }

        [Fact]
        public void GeraListaDocumentosAgendaAgrupado_JuntaAsLinhasSemDocumentoNumaFaturaDoAluno()
        {
            Ambiente.Acesso("", a => a.TipoDocs.Add(new ConfigTipoDoc("FA", "FA", "Fatura", "A")));
            var Art = Agendas.Artigo();
            int IdAluno = Agendas.Novo();
            // Feita already has a DescricaoDocumento, so it is left out of the invoice: 100 + 50 =
            // 150.
            var Feita = Agendas.Linha(0, Art.Id, 0, 10);
            Feita.DescricaoDocumento = "FA A/1";
            var Ag = Agendas.Guarda(IdAluno, Agendas.Linha(0, Art.Id, 0, 100), Agendas.Linha(0, Art.Id, 0, 50), Feita);
            var Aluno = new DadosCliente { Nome = "Aluno", Nif = "NIF" + IdAluno, IdAluno = IdAluno };
            var sv = new FaturacaoService();

            var Docs = sv.GeraListaDocumentosAgendaAgrupado(Ag.ID, 2024, Aluno, "FA", Data.AddDays(5), Data, new ArtigosServicos(Ambiente.Cnn).GetDcArtigos(true),
                new Dictionary<int, Responsavel>(), new AgendaService().GetLinhasAgendas(Ag.ID), false, Ambiente.Cnn, false);
            // After this, each line's RefLinhaAgenda.LinhaGuid equals its document's DocGuid.
            sv.AtribuirGuidsDocumentosLinhaAgenda(Docs);

            var Doc = Assert.Single(Docs);
            Assert.Equal("A", Doc.Serie);
            Assert.Equal("FA", Doc.TipoDocumento);
            Assert.Equal(Aluno.Nif, Doc.Cliente.Nif);
            // DataDoc is the second of the two dates passed in (Data), not Data.AddDays(5).
            Assert.Equal(Data, Doc.DataDoc);
            Assert.Equal(150, Doc.TotalDocumento);
            Assert.Equal(new[] { "L100", "L50" }, Doc.LinhasDoc.Select(x => x.Descricao));
            // Each line's reference, VAT rate and exemption code come from the article in the
            // dictionary.
            Assert.All(Doc.LinhasDoc, x => Assert.Equal("PROP|23|M07", x.Referencia + "|" + x.Iva + "|" + x.CodigoIva));
            Assert.All(Doc.LinhasDoc, x => Assert.Equal(Doc.DocGuid, x.RefLinhaAgenda.LinhaGuid));
            Assert.Equal("A", sv.SeriesDoTipo(Ambiente.Cnn, "FA"));
            Assert.Equal("", sv.GetSeriePorDefeito(new AcessoAoServico(Ambiente.Cnn).Get(1), true, "FA"));
        }

        [Fact]
        public void GeraListaDocumentosAgendaIndividual_UmDocumentoPorLinhaEAsProFormasFicamSemGuid()
        {
            Ambiente.Acesso("", a => a.TipoDocs.Add(new ConfigTipoDoc("FP", "FP", "Pró-forma", "P")));
            var Art = Agendas.Artigo();
            int IdAluno = Agendas.Novo();
            var Ag = Agendas.Guarda(IdAluno, Agendas.Linha(0, Art.Id, 0, 100), Agendas.Linha(0, Art.Id, 0, -50));
            var sv = new FaturacaoService();

            var Docs = sv.GeraListaDocumentosAgendaIndividual(Ag.ID, 2024, new DadosCliente { Nif = "NIF" + IdAluno }, "FP", Data, Data, new ArtigosServicos(Ambiente.Cnn).GetDcArtigos(true),
                new Dictionary<int, Responsavel>(), new AgendaService().GetLinhasAgendas(Ag.ID), false, Ambiente.Cnn, false);
            sv.AtribuirGuidsDocumentosLinhaAgenda(Docs);

            // One document is built per line, and the −50 line is billed as 50.
            Assert.Equal(new double[] { 100, 50 }, Docs.Select(x => x.TotalDocumento));
            Assert.All(Docs, x => Assert.Equal("P|FP|1", x.Serie + "|" + x.TipoDocumento + "|" + x.LinhasDoc.Count));
            // Pro-forma documents, of series P here, get no DocGuid.
            Assert.All(Docs, x => Assert.Null(x.DocGuid));
        }

        [Fact]
        public void GeraListaDocumentosAgendaAgrupado_SeparaPorSerieDoPlanoEPorPagador()
        {
            Ambiente.Acesso("", a => a.TipoDocs.Add(new ConfigTipoDoc("FA", "FA", "Fatura", "A")));
            var Art = Agendas.Artigo();
            // PlanoSerie gives FA the series PL. PlanoSemSerie's blank series for FA falls back to
            // the access record's A, and its FR entry does not apply to FA documents.
            int PlanoSerie = Agendas.Plano(new DocSerie { TipoDoc = "FA", Serie = "PL" });
            int PlanoSemSerie = Agendas.Plano(new DocSerie { TipoDoc = "FA", Serie = " " }, new DocSerie { TipoDoc = "FR", Serie = "X" });
            var R = Agendas.Responsavel(false);
            int IdAluno = Agendas.Novo();
            var Ag = Agendas.Guarda(IdAluno, Agendas.Linha(PlanoSerie, Art.Id, 0, 10), Agendas.Linha(PlanoSerie, Art.Id, 0, 20),
                Agendas.Linha(PlanoSemSerie, Art.Id, 0, -30), Agendas.Linha(PlanoSemSerie, Art.Id, R.Id, 40), Agendas.Linha(PlanoSemSerie, Art.Id, R.Id, 50),
                Agendas.Linha(PlanoSemSerie, -1, 0, 60));

            var Docs = new FaturacaoService().GeraListaDocumentosAgendaAgrupado(Ag.ID, 2024, new DadosCliente { Nif = "NIF" + IdAluno }, "FA", Data, Data,
                new ArtigosServicos(Ambiente.Cnn).GetDcArtigos(true), new ResponsaveisFinanceiros(Ambiente.Cnn).GetDc(), new AgendaService().GetLinhasAgendas(Ag.ID), false, Ambiente.Cnn, false);

            Assert.Equal(new[] { "PL|NIF" + IdAluno + "|30", "A|NIF" + IdAluno + "|30", "A|" + R.Nif + "|90" },
                Docs.Select(x => x.Serie + "|" + x.Cliente.Nif + "|" + x.TotalDocumento));
        }

        [Theory]
        [InlineData(false, false, false)]
        [InlineData(true, false, false)]
        [InlineData(false, true, false)]
        [InlineData(false, false, true)]
        public void GeraListaDocumentos_PagadorEmNomeProprioOuDoAlunoECadaDocumentoDoAlunoComOSeuCliente(bool Individual, bool Angola, bool SetorPublico)
        {
            Ambiente.Acesso("");
            var Art = Agendas.Artigo();
            var Proprio = Agendas.Responsavel(false);
            var DoAluno = Agendas.Responsavel(true);
            int IdAluno = Agendas.Novo();
            var Ag = Agendas.Guarda(IdAluno, Agendas.Linha(0, Art.Id, 0, 10), Agendas.Linha(0, Art.Id, Proprio.Id, 20), Agendas.Linha(0, Art.Id, DoAluno.Id, 30));
            var Aluno = new DadosCliente { Nome = "Aluno", Nif = "NIF" + IdAluno };
            var sv = new FaturacaoService();
            var Args = new object[] { Ag.ID, 2024, Aluno, "FA", Data, Data, new ArtigosServicos(Ambiente.Cnn).GetDcArtigos(true), new ResponsaveisFinanceiros(Ambiente.Cnn).GetDc(),
                new AgendaService().GetLinhasAgendas(Ag.ID), SetorPublico, Ambiente.Cnn, Angola };

            // Both builders take the same arguments, so the method is picked by name and called by
            // reflection.
            var Docs = (List<Documento>)typeof(FaturacaoService).GetMethod(Individual ? "GeraListaDocumentosAgendaIndividual" : "GeraListaDocumentosAgendaAgrupado").Invoke(sv, Args);

            var DocAluno = Docs.Single(x => x.TotalDocumento == 10);
            var DocProprio = Docs.Single(x => x.TotalDocumento == 20);
            var DocDoAluno = Docs.Single(x => x.TotalDocumento == 30);
            // The student's own line goes to the student's NIF with no payer data and an empty
            // Obs, and the DadosCliente passed in keeps IdResponsavel 0.
            Assert.Equal("NIF" + IdAluno + "|0||", DocAluno.Cliente.Nif + "|" + DocAluno.Cliente.IdResponsavel + "|" + DocAluno.NifResponsavel + "|" + DocAluno.Obs);
            Assert.Equal(0, Aluno.IdResponsavel);
            Assert.Equal(Proprio.Nif + "|" + Proprio.NomeResponsavel + "|" + Proprio.Id + "|" + Proprio.Nif,
                DocProprio.Cliente.Nif + "|" + DocProprio.Cliente.Nome + "|" + DocProprio.Cliente.IdResponsavel + "|" + DocProprio.NifResponsavel);
            Func<Responsavel, string> Obs = R => "Responsável pelo Pagamento " + (SetorPublico ? "Ent: " : "NIF: ") + R.Nif + ", " + R.NomeResponsavel;
            // Obs for a payer in its own name: with Angola, it holds the student's name and NIF as
            // process; otherwise it is empty for one-per-line documents. For grouped ones it reads
            // "Responsável pelo Pagamento", then "Ent: " in the public sector or "NIF: ", then the
            // payer's NIF and name.
            Assert.Equal(Angola ? "Nome: Aluno, Processo: NIF" + IdAluno : Individual ? "" : Obs(Proprio), DocProprio.Obs);
            // A payer billing in the student's name leaves the student's NIF as customer but
            // records the payer in IdResponsavel, NifResponsavel and RefIdResponsavel; its Obs
            // names the payer in every mode.
            Assert.Equal("NIF" + IdAluno + "|" + DoAluno.Id + "|" + DoAluno.Nif + "|" + DoAluno.Id,
                DocDoAluno.Cliente.Nif + "|" + DocDoAluno.Cliente.IdResponsavel + "|" + DocDoAluno.NifResponsavel + "|" + DocDoAluno.RefIdResponsavel);
            Assert.Equal(Angola ? "Nome: " + DoAluno.NomeResponsavel + ", Cliente: " + DoAluno.Nif : Obs(DoAluno), DocDoAluno.Obs);
        }

        [Fact]
        public void GeraListaNotasDeCredito_UmaNotaPorFaturaAnuladaOuTerminadaESerieAoClienteDaFatura()
        {
            using (var bo = new BackOfficeTeste())
            {
                Ambiente.Acesso(bo.Url, a => a.TipoDocs.Add(new ConfigTipoDoc("NC", "NC", "Nota de crédito", "N")));
                int Aluno = Agendas.Novo();
                string Fa1 = "FA1-" + Aluno, Fa2 = "FA2-" + Aluno;
                int PlanoNC = Agendas.Plano(new DocSerie { TipoDoc = "NC", Serie = "NP" });
                Func<int, string, double, LinhaAgenda> NC = (Plano, IdDoc, Valor) =>
                {
                    var L = Agendas.Linha(Plano, 1, 0, 100, IdDoc);
                    L.NC = true; L.ValorNC = Valor;
                    return L;
                };
                // ComNota already has a credit note id and SemNC is not marked NC, so neither gets
                // a new note. Fa2's line gets no note because the back office reports only Fa1.
                var ComNota = NC(0, Fa1, 1);
                ComNota.IdDocNC = "NC-" + Aluno;
                var SemNC = Agendas.Linha(0, 1, 0, 100, Fa1);
                var Ag = Agendas.Guarda(Aluno, NC(0, Fa1, 15), NC(0, Fa1, -5), NC(PlanoNC, Fa1, 7), NC(0, Fa2, 9), ComNota, SemNC);
                Agendas.GuardaDoc(Fa1, "FA", "FAC", 7, Ag.ID);
                Agendas.GuardaDoc(Fa2, "FA", "FAC", 8, Ag.ID);
                // The back office answers the state query with Fa1 in state T and nothing for Fa2.
                bo.Ok("POST", "api/Primavera/Documentosv4/EstadoDocumentos", new[] { new EstadoDocumento("FAC A/7", Fa1, "T", false) });
                var sv = new FaturacaoService();

                // With the last argument false, no note is built and the back office is not asked.
                Assert.Empty(sv.GeraListaNotasDeCredito(Data, new List<Agenda> { Ag }, Ambiente.Cnn, false));
                Assert.Empty(bo.Pedidos());

                var Docs = sv.GeraListaNotasDeCredito(Data, new List<Agenda> { Ag }, Ambiente.Cnn, true);

                Assert.Equal(new[] { Fa1, Fa2 }, Newtonsoft.Json.JsonConvert.DeserializeObject<string[]>(bo.Pedidos().Single().Body).OrderBy(x => x));
                Assert.Equal(new[] { "N|20|2", "NP|7|1" }, Docs.Select(x => x.Serie + "|" + x.TotalDocumento + "|" + x.LinhasDoc.Count));
                // Both notes go to the invoice's customer (C7, Ent 7), cite the invoice by its
                // external type as FAC A/7, and carry the schedule id and the given date.
                Assert.All(Docs, x => Assert.Equal("NC|C7|Ent 7|FAC A/7|" + Ag.ID + "|" + Data, x.TipoDocumento + "|" + x.Cliente.Nif + "|" + x.Cliente.Nome + "|" + x.NumDocOriginal + "|" + x.RefIdAgenda + "|" + x.DataDoc));
            }
        }
    }
}
