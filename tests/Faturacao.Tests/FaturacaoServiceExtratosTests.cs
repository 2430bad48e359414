/*
 * Exercises FaturacaoService's read and record paths against a stubbed back office. Each test
 * starts a BackOfficeTeste and points the access settings at its URL through Ambiente.Acesso. It
 * then registers canned responses per verb and route, calls the service, and asserts on both the
 * result and the requests the stub recorded. Agendas, documents and log records live in the
 * database behind Ambiente.Cnn, so ids are made unique per run with Agendas.Novo or a Guid suffix.
 * Access and stubs must be in place before the service call that reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Faturacao.DBASE.Services.Documentos;
using Faturacao.ExternalServices.Domain;
using Faturacao.Logs;
using Faturacao.Logs.Models;
using Faturacao.Services;
using Documento = Faturacao.ExternalServices.Domain.Documento;
using Xunit;

namespace Faturacao.Tests
{
    public class FaturacaoServiceExtratosTests
    {
        /// <summary>
        /// Shared route prefix for the v2 document endpoints the stubs answer; the settlement call
        /// in the last test uses a separate v4 route instead.
        /// </summary>
        const string Rota = "api/Primavera/Documentosv2/";
        /// <summary>
        /// Fixed reference day for date ranges and document dates, so expected values such as
        /// DataDoc compare exactly.
        /// </summary>
        static readonly DateTime Dia = new DateTime(2024, 10, 1);

        [Fact]
        public void ImprimirDocumentos_EscolheARotaPeloTipoEEnviaOIBANDedicadoDoAluno()
        {
            // The using block disposes the stub when the test ends, whether or not an assertion
            // fails.
            using (var bo = new BackOfficeTeste())
            {
                // Turns on the dedicated-IBAN option with a base IBAN; the assertions below expect
                // the service to send a different, per-student IBAN rather than this one
                // unchanged.
                Ambiente.Acesso(bo.Url, a => { a.UtilizaIBANdedicado = true; a.IBANdedicado = "PT50000201231234567890154"; });
                // Agendas.Novo gives a fresh number per run, so the two document ids built from it
                // do not clash with rows left by earlier runs.
                int IdAluno = Agendas.Novo();
                string Doc = "D-" + IdAluno, SemAluno = "S-" + IdAluno;
                // Links Doc to the agenda returned for IdAluno, the student that receives a
                // process number below.
                Agendas.GuardaDoc(Doc, "FA", "FA", 1, Agendas.Guarda(IdAluno).ID);
                // SemAluno is linked to the agenda of IdAluno + 1, which gets no I_IdentAluno row,
                // so it exercises the fallback to the caller's IBAN argument.
                Agendas.GuardaDoc(SemAluno, "FA", "FA", 2, Agendas.Guarda(IdAluno + 1).ID);
                // IF NOT EXISTS lets every run share the database without failing on an existing
                // table.
                Ambiente.Sql("CREATE TABLE IF NOT EXISTS I_IdentAluno (PK_IdentAluno INTEGER PRIMARY KEY, NumeroProcesso INTEGER)");
                // INSERT OR REPLACE keeps reruns with a repeated id from breaking the primary key;
                // 4242 is the process number that the expected IBAN contains.
                Ambiente.Sql("INSERT OR REPLACE INTO I_IdentAluno VALUES (" + IdAluno + ", 4242)");
                // Each stub returns its array as the body, so the returned bytes show which route
                // the service called.
                bo.Ok("GET", Rota + Doc, new[] { 1, 2, 3 });
                bo.Ok("GET", Rota + SemAluno, new[] { 4 });
                bo.Ok("GET", Rota + "Recibos/R1", new[] { 9 });
                var sv = new FaturacaoService();

                // Type FA goes to the plain document route, and the stub's payload comes back
                // unchanged.
                Assert.Equal(new byte[] { 1, 2, 3 }, sv.ImprimirDocumentos(Ambiente.Cnn, Doc, "FA", false, true, "PT00"));
                Assert.Equal(new byte[] { 4 }, sv.ImprimirDocumentos(Ambiente.Cnn, SemAluno, "FA", true, true, "PT00"));
                // Type RE is routed to Recibos/R1, shown by getting back 9 instead of a plain
                // document route.
                Assert.Equal(new byte[] { 9 }, sv.ImprimirDocumentos(Ambiente.Cnn, "R1", "RE", false, true, "PT00"));

                // Requests are recorded in call order, so index 0 is the Doc call and index 1 the
                // SemAluno call.
                var Pedidos = bo.Pedidos();
                // The student with a process number gets an IBAN that differs from both the
                // configured one and the passed PT00, and the expected value contains the process
                // number 4242.
                Assert.Equal("PT50000201231234567424263", Pedidos[0].Headers["IBAN"]);
                // Without a process number, the caller's IBAN argument is sent as is.
                Assert.Equal("PT00", Pedidos[1].Headers["IBAN"]);
                // For the SemAluno call, whose first flag is true, the request carries this query
                // string.
                Assert.Equal("?Via=1&A5=1", Pedidos[1].Query);
            }
        }

        [Fact]
        public void GetContaCorrenteGeralByNIF_DevolveOsDadosOuAMensagemDoBackOffice()
        {
            // An empty URL leaves no access data, so the service answers with this message instead
            // of a result.
            Ambiente.Acesso("");
            var sv = new FaturacaoService();
            Assert.Equal("Sem dados de acesso", sv.GetContaCorrenteGeralByNIF(Ambiente.Cnn, "1").Message);
            using (var bo = new BackOfficeTeste())
            {
                Ambiente.Acesso(bo.Url);
                // The extract is wrapped in an array, which the service exposes through Dados.
                bo.Ok("GET", Rota + "ExtratoCCGeral/111", new[] { new { LinhaCabecalho = new { NifCliente = "111", Saldo = 12.5 } } });
                // A raw JSON body with Success false; the service is expected to pass both fields
                // through unchanged.
                bo.Responde("GET", Rota + "ExtratoCCGeral/222", "{\"Success\":false,\"Message\":\"NIF inexistente\"}");

                var Ok = sv.GetContaCorrenteGeralByNIF(Ambiente.Cnn, "111");
                var Falha = sv.GetContaCorrenteGeralByNIF(Ambiente.Cnn, "222");

                Assert.True(Ok.Success);
                Assert.Equal(12.5, Ok.Dados.Single().LinhaCabecalho.Saldo);
                Assert.Equal("False|NIF inexistente", Falha.Success + "|" + Falha.Message);
                // No stub is registered for 333, and the call still returns a result with Success
                // false rather than throwing.
                Assert.False(sv.GetContaCorrenteGeralByNIF(Ambiente.Cnn, "333").Success);
            }
        }

        [Fact]
        public void GetContaCorrenteGeral_CabecalhoPorNifESaldoCorridoPelasNaturezasComNotas()
        {
            using (var bo = new BackOfficeTeste())
            {
                Ambiente.Acesso(bo.Url);
                // Six extract lines: five for NIF X, one of them of type ZZ with no nature entry,
                // and one for NIF W.
                bo.Ok("GET", Rota + "ExtratoCC", new[] {
                    new { IdDoc = "f1", Documento = "FA A/1", TipoDoc = "FA", Total = 100.0, Nif = "X", NomeCliente = "Ana" },
                    new { IdDoc = "n1", Documento = "NC A/1", TipoDoc = "NC", Total = -40.0, Nif = "X", NomeCliente = "Ana" },
                    new { IdDoc = "r1", Documento = "RE A/1", TipoDoc = "RE", Total = -30.0, Nif = "X", NomeCliente = "Ana" },
                    new { IdDoc = "c1", Documento = "FAC A/1", TipoDoc = "FAC", Total = 20.0, Nif = "X", NomeCliente = "Ana" },
                    new { IdDoc = "z1", Documento = "ZZ A/1", TipoDoc = "ZZ", Total = 999.0, Nif = "X", NomeCliente = "Ana" },
                    new { IdDoc = "f2", Documento = "FA A/2", TipoDoc = "FA", Total = 50.0, Nif = "W", NomeCliente = "Rui" } });
                // Nature D counts a line as debit and C as credit; ZZ has no entry, so it moves
                // neither column.
                bo.Ok("GET", Rota + "TipoDocNatureza", new[] { new TipoDocNatureza("FA", "", "D"), new TipoDocNatureza("FAC", "", "D"), new TipoDocNatureza("NC", "", "C"), new TipoDocNatureza("RE", "", "C") });
                // The two lines for f1 become its Obs, joined by new lines.
                bo.Ok("GET", Rota + "LinhasDocumentos", new[] { new { IdDoc = "f1", Descricao = "Propina" }, new { IdDoc = "f1", Descricao = "Seguro" } });
                // Links receipt r1 to its source document, FA series A number 1, which shows up in
                // the receipt's Obs.
                bo.Ok("GET", Rota + "Recibos/LinhasSemValores", new[] { new { id = "r1", TipoDocOrig = "FA", SerieOrig = "A", NumDocOrig = 1 } });
                // The pending lines of c1 for NIF X are joined with "; " into the FAC line's Obs.
                bo.Ok("GET", Rota + "Pendentes/LinhasDocPendentes", new[] { new { NIF = "X", IdDoc = "c1", Descricao = "Acerto" }, new { NIF = "X", IdDoc = "c1", Descricao = "Multa" } });

                // An empty NIF here still yields both clients, over one month from Dia.
                var Extrato = new FaturacaoService().GetContaCorrenteGeral(Ambiente.Cnn, "", Dia, Dia.AddMonths(1));

                // Headers are ordered by NIF, W before X; for X, debit is 100 + 20 = 120, credit
                // uses magnitudes 40 + 30 = 70, and saldo is 120 - 70 = 50.
                Assert.Equal(new[] { "W|50|0|50", "X|120|70|50" }, Extrato.Select(x => x.LinhaCabecalho.NifCliente + "|" + x.LinhaCabecalho.Debito + "|" + x.LinhaCabecalho.Credito + "|" + x.LinhaCabecalho.Saldo));
                var Detalhe = Extrato[1].LinhasDetalhe;
                // Running saldo in source order: 100, then 100 - 40 = 60, 60 - 30 = 30, 30 + 20 =
                // 50, and the ZZ line leaves it at 50.
                Assert.Equal(new[] { "100|0|100", "0|40|60", "0|30|30", "20|0|50", "0|0|50" }, Detalhe.Select(x => x.Debito + "|" + x.Credito + "|" + x.Saldo));
                // Only FA, RE and FAC get notes; the RE note gives the origin with a backslash and
                // a trailing new line.
                Assert.Equal(new[] { "Propina" + Environment.NewLine + "Seguro", "", "FA A\\1" + Environment.NewLine, "Acerto; Multa", "" }, Detalhe.Select(x => x.Obs));
            }
        }

        [Fact]
        public void GetMapaRecebimentosModoPagamento_SomaPorModoNifDiaEUtilizadorEmissor()
        {
            using (var bo = new BackOfficeTeste())
            {
                Ambiente.Acesso(bo.Url);
                // Log records persist across runs, so a Guid suffix makes the doc and user ids
                // unique to this run.
                string u = Guid.NewGuid().ToString("N"), a = "a" + u, b = "b" + u, c = "c" + u;
                // Only receipt-type lines are expected in the totals (FR, RE, RAD); line e of type
                // FA never appears, and line f lies 40 days outside both ranges.
                bo.Ok("GET", Rota + "ExtratoCC", new[] {
                    new { IdDoc = a, TipoDoc = "FR", Total = 100.0, Nif = "X", ModoPag = "NU", DataDoc = Dia.AddHours(10) },
                    new { IdDoc = b, TipoDoc = "RE", Total = -30.0, Nif = "X", ModoPag = "NU", DataDoc = Dia.AddHours(15) },
                    new { IdDoc = c, TipoDoc = "RE", Total = -20.0, Nif = "X", ModoPag = "NU", DataDoc = Dia },
                    new { IdDoc = "d" + u, TipoDoc = "RE", Total = -5.0, Nif = "X", ModoPag = "", DataDoc = Dia },
                    new { IdDoc = "e" + u, TipoDoc = "FA", Total = 70.0, Nif = "X", ModoPag = "NU", DataDoc = Dia },
                    new { IdDoc = "f" + u, TipoDoc = "RE", Total = -8.0, Nif = "X", ModoPag = "NU", DataDoc = Dia.AddDays(40) },
                    new { IdDoc = "g" + u, TipoDoc = "RAD", Total = -7.0, Nif = "Y", ModoPag = "NU", DataDoc = Dia } });
                // Maps code NU to the description reported as ModoPag.
                bo.Ok("GET", Rota + "ModosPagamento", new[] { new ModosPagamento { CodMov = "NU", Desc = "Numerário" } });
                var Logs = new LogsService();
                // Each entry holds a doc id and the user who emitted it, split on the space; this
                // log decides the IdUtilizador of each total.
                foreach (var Emitido in new[] { a + " 1" + u, b + " 1" + u, c + " 2" + u })
                {
                    Logs.GravaLogEmissaoFaturaRecibo(new Documento { IDdoc = Emitido.Split(' ')[0] }, Emitido.Split(' ')[1], "teste", "teste");
                }
                // The RAD is logged only as a pending emission of user 1.
                Logs.GravaLogEmissaoDocumentoPend(new Documento { IDdoc = "g" + u }, "1" + u, "teste", "teste");
                var sv = new FaturacaoService();

                // The start is noon, yet line a at 10:00 is counted, so the range compares days;
                // user "0" returns rows for every user.
                var Todos = sv.GetMapaRecebimentosModoPagamento(Ambiente.Cnn, Dia.AddHours(12), Dia.AddDays(1), "0");
                var DoUtilizador = sv.GetMapaRecebimentosModoPagamento(Ambiente.Cnn, Dia, Dia, "1" + u);

                // For user 1u, a 100 + b 30 = 130; c gives 20 for user 2u; the RAD of NIF Y gives
                // 7 in its own row; d has no mode, so it falls under the fixed label with no user.
                Assert.Equal(new[] { "Numerário|1" + u + "|130", "Numerário|2" + u + "|20", "Numerário|1" + u + "|7", "Recebimento sem modo definido||5" }.OrderBy(x => x),
                    Todos.Select(x => x.ModoPag + "|" + x.IdUtilizador + "|" + x.Total).OrderBy(x => x));
                // Filtering by user 1u keeps the 130 and 7 rows, each dated with the plain day
                // even though a and b were at 10:00 and 15:00.
                Assert.Equal(new[] { "Numerário|130|X|" + Dia, "Numerário|7|Y|" + Dia }, DoUtilizador.Select(x => x.ModoPag + "|" + x.Total + "|" + x.Nif + "|" + x.DataDoc).OrderBy(x => x));
            }
        }

        [Fact]
        public void DicionariosDeConsulta_AgrupamAsLinhasDoBackOfficePorDocumentoOuNif()
        {
            using (var bo = new BackOfficeTeste())
            {
                // Ac is the access data that the list-taking overload of GetDcIdDocLinhasDocumento
                // needs.
                var Ac = Ambiente.Acesso(bo.Url);
                // Descriptions of the same IdDoc are joined with "; " into one entry per document.
                bo.Ok("GET", Rota + "Pendentes/LinhasDocPendentes/111", new[] { new { IdDoc = "p1", Descricao = "A" }, new { IdDoc = "p1", Descricao = "B" }, new { IdDoc = "p2", Descricao = "C" } });
                // The same route grouped by NIF instead: n1 holds two lines and n2 one.
                bo.Ok("GET", Rota + "Pendentes/LinhasDocPendentes", new[] { new { IdDoc = "p1", NIF = "n1" }, new { IdDoc = "p2", NIF = "n1" }, new { IdDoc = "p1", NIF = "n2" } });
                bo.Ok("GET", Rota + "Recibos/LinhasSemValores", new[] { new { id = "r1" }, new { id = "r1" }, new { id = "r2" } });
                bo.Ok("GET", Rota + "LinhasDocumentos", new[] { new { IdDoc = "d1" }, new { IdDoc = "d1" }, new { IdDoc = "d2" } });
                bo.Ok("POST", Rota + "LinhasDocumentos/idsdoc", new[] { new { IdDoc = "d3" } });
                bo.Ok("GET", Rota + "LinhasLiquidacoes", new[] { new { IdDoc = "l1" }, new { IdDoc = "l1" } });
                // Historico returns h1 twice, and the dictionary keeps the first one, with NumDoc
                // 1.
                bo.Ok("POST", Rota + "Historico", new[] { new { Iddoc = "h1", NumDoc = 1 }, new { Iddoc = "h1", NumDoc = 2 }, new { Iddoc = "h2", NumDoc = 3 } });
                var sv = new FaturacaoService();
                // Formats a dictionary as key:count pairs in its enumeration order.
                Func<IEnumerable<KeyValuePair<string, int>>, string> Conta = d => string.Join(",", d.Select(x => x.Key + ":" + x.Value));

                Assert.Equal("p1:A; B,p2:C", string.Join(",", sv.GetDcIdDocDescricaoLinhasPendendentes(Ambiente.Cnn, "111").Select(x => x.Key + ":" + x.Value)));
                Assert.Equal("n1:2,n2:1", Conta(sv.GetDcNifLinhasPendendentes(Ambiente.Cnn).Select(x => new KeyValuePair<string, int>(x.Key, x.Value.Count))));
                Assert.Equal("p1:2,p2:1", Conta(sv.GetDcIdDocLinhasPendendentes(Ambiente.Cnn).Select(x => new KeyValuePair<string, int>(x.Key, x.Value.Count))));
                Assert.Equal("r1:2,r2:1", Conta(sv.GetDcIdLinhasRecibosSemValores(Dia, Dia, Ambiente.Cnn).Select(x => new KeyValuePair<string, int>(x.Key, x.Value.Count))));
                Assert.Equal("d1:2,d2:1", Conta(sv.GetDcIdDocLinhasDocumento(Dia, Dia, Ambiente.Cnn).Select(x => new KeyValuePair<string, int>(x.Key, x.Value.Count))));
                // An empty id list returns an empty dictionary without posting, as the request
                // count below shows.
                Assert.Empty(sv.GetDcIdDocLinhasDocumento(Ac, new List<string>()));
                Assert.Equal("d3:1", Conta(sv.GetDcIdDocLinhasDocumento(Ac, new List<string> { "d3" }).Select(x => new KeyValuePair<string, int>(x.Key, x.Value.Count))));
                Assert.Equal("l1:2", Conta(sv.GetDcIdDocLinhasLiquidacao(Ambiente.Cnn).Select(x => new KeyValuePair<string, int>(x.Key, x.Value.Count))));
                Assert.Equal("h1:1,h2:3", Conta(sv.GetDicIdDocDocumentosHistorico(Ambiente.Cnn, new DadosFiltro()).Select(x => new KeyValuePair<string, int>(x.Key, x.Value.NumDoc))));
                // Only the call with ids posts to idsdoc.
                Assert.Equal(1, bo.Pedidos().Count(x => x.Route.Contains("idsdoc")));
            }
        }

        [Fact]
        public void GetDicIdDocDetalhesEnvioEmail_ContaOsEnviosEOsErrosDeCadaDocumento()
        {
            // The email send log is local, so an empty URL is enough and no back office is
            // started.
            Ambiente.Acesso("");
            string u = Guid.NewGuid().ToString("N");
            var Logs = new LogsService();
            Func<string, EnvioDeEmail.DocsEmail> D = Id => new EnvioDeEmail.DocsEmail { IDDoc = Id };
            // One successful send logs three docs, one with an empty id; the next call logs a
            // failure for 1u only.
            Logs.GravaLogEnvioDocumentoEmail(new List<EnvioDeEmail.DocsEmail> { D("1" + u), D("2" + u), D("") }, "a@b.pt", LogsService.EMAIL_ENVIADO, "1", "Ana", "", "u", "teste", "teste");
            Logs.GravaLogEnvioDocumentoEmail(new List<EnvioDeEmail.DocsEmail> { D("1" + u) }, "a@b.pt", LogsService.EMAIL_NAO_ENVIADO, "1", "Ana", "caixa cheia", "u", "teste", "teste");

            var Detalhes = new FaturacaoService().GetDicIdDocDetalhesEnvioEmail();

            // 1u is in both records, so it has two sends and the one non-empty error.
            Assert.Equal("2|caixa cheia", Detalhes["1" + u].NumEnvios + "|" + string.Join(";", Detalhes["1" + u].Erros));
            // 2u has one send, and the empty error of the successful record is not listed.
            Assert.Equal("1|", Detalhes["2" + u].NumEnvios + "|" + string.Join(";", Detalhes["2" + u].Erros));
        }

        [Fact]
        public void GetDocsPrimaveraNaoPresentesAgenda_ListaOsDocumentosDoAnoSemAgendaPorAtualizacao()
        {
            using (var bo = new BackOfficeTeste())
            {
                Ambiente.Acesso(bo.Url);
                int n = Agendas.Novo();
                // The document na+n is stored in an agenda, so it must be left out of the result.
                Agendas.GuardaDoc("na" + n, "FA", "FA", n, Agendas.Guarda(n).ID);
                // Rows for school year 2024; fora1 has an empty NIF.
                bo.Ok("GET", Rota + "Agendas/Anoletivo/2024", new[] {
                    new { Iddoc = "na" + n, NIF = "1", Entidade = "E1", DataUltimaActualizacao = Dia },
                    new { Iddoc = "fora1" + n, NIF = "", Entidade = "E2", DataUltimaActualizacao = Dia.AddDays(2) },
                    new { Iddoc = "fora2" + n, NIF = "3", Entidade = "E3", DataUltimaActualizacao = Dia.AddDays(1) } });
                var sv = new FaturacaoService();

                var Fora = sv.GetDocsPrimaveraNaoPresentesAgenda(Ambiente.Cnn, 2024, "500000000");

                // Rows come ordered by last update ascending, so fora2 (day 1) precedes fora1 (day
                // 2); the empty NIF is replaced by the entity name.
                Assert.Equal(new[] { "fora2" + n + "|3", "fora1" + n + "|E2" }, Fora.Select(x => x.Iddoc + "|" + x.NIF));
                // With this other NIF argument, all three rows come back, including the one
                // already in an agenda.
                Assert.Equal(3, sv.GetDocsPrimaveraNaoPresentesAgenda(Ambiente.Cnn, 2024, "600063500").Count);
            }
        }

        [Fact]
        public void GravaDocumentoVendaNaAgenda_GuardaODocumentoEOsSeusRecibosUmaSoVez()
        {
            using (var bo = new BackOfficeTeste())
            {
                var Ac = Ambiente.Acesso(bo.Url);
                int n = Agendas.Novo();
                int IdAgenda = Agendas.Guarda(n).ID;
                string IdDoc = "g" + n, IdRec = "rec" + n;
                // One receipt of 80 settles IdDoc through two lines of 50 and 30, answered on the
                // v4 route.
                bo.Ok("POST", "api/Primavera/Documentosv4/Liquidacoes/documentos", new[] { new DocumentoRecibo(new Liquidacao { IdRecibo = IdRec, TipoDoc = "RE", NumDoc = 4, Valor = 80 },
                    new List<LinhasLiquidacao> { new LinhasLiquidacao { IdLinha = "l1", IdRecibo = IdRec, IdDoc = IdDoc, ValorRecebido = 50 }, new LinhasLiquidacao { IdLinha = "l2", IdRecibo = IdRec, IdDoc = IdDoc, ValorRecebido = 30 } }) });
                var Doc = new DocumentosHistorico { Iddoc = IdDoc, TipoDoc = "FA", Serie = "A", NumDoc = 9, NIF = "111", NomeEnt = "Ana", ValorTotal = 80, DataDoc = Dia, DataVenc = Dia };
                var sv = new FaturacaoService();

                // The call is made twice: the second must not add another document or receipt, as
                // the Single calls below require.
                sv.GravaDocumentoVendaNaAgenda(Doc, IdAgenda, Ac, Ambiente.Cnn, "teste", n, "5", "A");
                sv.GravaDocumentoVendaNaAgenda(Doc, IdAgenda, Ac, Ambiente.Cnn, "teste", n, "5", "A");

                var Guardado = new DocumentosVendaService().GetDocumentosAgenda(IdAgenda).Single();
                // The last two arguments are stored as AnoEscolar and Turma.
                Assert.Equal(IdDoc + "|FA|A|9|111|80|5|A", Guardado.ExternalIDdoc + "|" + Guardado.TipoDoc + "|" + Guardado.Serie + "|" + Guardado.Numero + "|" + Guardado.NIFEntidade + "|" + Guardado.ValorTotal + "|" + Guardado.AnoEscolar + "|" + Guardado.Turma);
                var Liquidacoes = new DocumentosLiquidacaoService();
                var Recibo = Liquidacoes.GetDocumentosAgenda(IdAgenda).Single();
                // Receipt lines are stored against the saved receipt's ID and keep their line ids
                // and amounts.
                Assert.Equal(new[] { "l1|50", "l2|30" }, Liquidacoes.GetLinhasDocumentos().FindAll(x => x.IdDocumentoLiquidacao == Recibo.ID).Select(x => x.IdLinha + "|" + x.ValorRecebido));
                // The first request posts the stored document's id as a JSON array to fetch its
                // settlements.
                Assert.Equal(new[] { IdDoc }, Newtonsoft.Json.JsonConvert.DeserializeObject<string[]>(bo.Pedidos()[0].Body));
            }
        }
    }
}
