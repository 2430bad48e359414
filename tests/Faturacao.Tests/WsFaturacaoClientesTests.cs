/*
 * Tests WsFaturacaoClientes against the fake back office. The first test covers lookups by code,
 * by NIF, by a list of ids, full and simple lists, pending documents and removal. The other tests
 * check that saving keeps the local student-to-client link in ClienteService matched to the code
 * the back office returns. A saved client with no code takes the linked code. A list is sent in
 * batches, and new links are recorded afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Faturacao.DBASE.Models.Cliente;
using Faturacao.DBASE.Services.Cliente;
using Faturacao.ExternalServices.Domain;
using Faturacao.ExternalServices.WebServiceFaturacao;
using Newtonsoft.Json;
using Xunit;

namespace Faturacao.Tests
{
    public class WsFaturacaoClientesTests
    {
        [Fact]
        public void ConsultasERemocaoDeClientes()
        {
            using var bo = new BackOfficeTeste();
            var ws = new WsFaturacaoClientes(Ambiente.Acesso(bo.Url));
            bo.Ok("GET", "api/Primavera/Clientes/C1", new DadosCliente { CodEntidade = "C1" });
            bo.Ok("GET", "api/Primavera/Clientes/cf/123456780", new DadosCliente { Nome = "Ana" });
            bo.Ok("POST", "api/Primavera/Clientes/Get/Lista", new[] { new DadosCliente { CodEntidade = "C2" }, new DadosCliente() });
            bo.Ok("GET", "api/Primavera/Clientes", new[] { new DadosCliente { Nif = "1" } });
            bo.Ok("GET", "api/Primavera/Clientes/simples", new[] { new ClienteSimplificado { Nif = "9" }, new ClienteSimplificado() });
            bo.Ok("GET", "api/Primavera/Clientes/Pendentes/123456780", new[] { new DocumentosPendentes { Pendente = 12.5 } });
            // A null answer on this route must turn into an empty list, not null.
            bo.Ok("GET", "api/Primavera/Clientes/PendentesData/2024-03-31", null);
            bo.Responde("DELETE", "api/Primavera/Clientes/123456780", "{\"Success\":true,\"Message\":\"Removido\",\"Dados\":\"\"}");
            string msg;

            Assert.Equal("C1", ws.GetCliente("C1", out msg).CodEntidade);
            Assert.Equal("Ana", ws.GetClienteNif("123456780", out msg).Nome);
            // The count comes from the answer, which holds two clients, one of them empty.
            Assert.Equal(2, ws.GetClientesListaIds(new List<string> { "C2", "C3" }, out msg).Count);
            Assert.Equal("1", ws.GetListaClientes(out msg).Single().Nif);
            // The empty simple client is kept with a null NIF rather than dropped.
            Assert.Equal(new[] { "9", null }, ws.GetListaClientesSimples(out msg).Select(x => x.Nif));
            Assert.Equal(12.5, ws.GetPendentesCliente("123456780", out msg).Single().Pendente);
            // Only the date goes into the route: 31 Mar 2024 17:40 is asked as
            // PendentesData/2024-03-31.
            Assert.Empty(ws.GetPendentes(out msg, new DateTime(2024, 3, 31, 17, 40, 0)));
            Assert.True(ws.RemoveCliente("123456780", out msg));
            Assert.Equal("Removido", msg);
            // The ids are posted as a plain JSON array of strings.
            Assert.Equal("[\"C2\",\"C3\"]", bo.Pedidos().Single(p => p.Verb == "POST").Body);
        }

        [Fact]
        public void GuardarClienteMantemALigacaoDoAlunoComOCodigoDevolvido()
        {
            using var bo = new BackOfficeTeste();
            var ws = new WsFaturacaoClientes(Ambiente.Acesso(bo.Url));
            int idAluno = 7001;
            bo.Ok("POST", "api/Primavera/Clientes/Novo", new DadosCliente { CodEntidade = "CLI7001", IdAluno = idAluno });
            string msg;

            // An empty CodEntidade is sent. The code in the answer is what links student 7001
            // locally.
            Assert.Equal("CLI7001", ws.GuardarCliente(new DadosCliente { IdAluno = idAluno, CodEntidade = "" }, out msg).CodEntidade);
            // The link for student 7001 now holds the code returned by the back office.
            Assert.Equal("CLI7001", new ClienteService().GetClienteIdAluno(idAluno).Codigo);

            // Without a code of its own the client goes with the code of the student's link.
            ws.GuardarCliente(new DadosCliente { IdAluno = idAluno }, out msg);
            Assert.Equal("CLI7001", JsonConvert.DeserializeObject<DadosCliente>(bo.Pedidos().Last().Body).CodEntidade);

            // A refused save answers 200 with no data: the service's message comes back.
            bo.Responde("POST", "api/Primavera/Clientes/Novo", "{\"Success\":false,\"Message\":\"NIF inválido\",\"Dados\":null}");
            Assert.Null(ws.GuardarCliente(new DadosCliente { IdAluno = idAluno, CodEntidade = "" }, out msg));
            Assert.Equal("NIF inválido", msg);
        }

        [Fact]
        public void GuardarListaDeClientesEmLotesAtualizaAsLigacoes()
        {
            using var bo = new BackOfficeTeste();
            var ws = new WsFaturacaoClientes(Ambiente.Acesso(bo.Url));
            var svc = new ClienteService();
            // The link for 7101 is stored first, so the client added later with an empty code can
            // take ANTIGO from it.
            svc.SaveClienteAluno(new AlunoCliente(0, 7101, "ANTIGO"), "teste");
            var lista = Enumerable.Range(0, 100).Select(i => new DadosCliente { CodEntidade = "X" + i }).ToList();
            lista.Add(new DadosCliente { IdAluno = 7101, CodEntidade = "" });
            lista.Add(new DadosCliente { IdAluno = 7102, CodEntidade = "NOVO" });
            string msg;

            // The back office echoes each batch back.
            Assert.Equal(102, ws.GuardarListaClientes(lista, out msg).Count);

            // Each recorded request body is one batch.
            var lotes = bo.Pedidos().Select(p => JsonConvert.DeserializeObject<List<DadosCliente>>(p.Body)).ToList();
            // 102 clients are split into 100 and 2, so a batch holds at most 100 here.
            Assert.Equal(new[] { 100, 2 }, lotes.Select(l => l.Count));
            // The first item of the second batch is the 7101 client. Its empty code went out as
            // ANTIGO from the link.
            Assert.Equal("ANTIGO", lotes[1][0].CodEntidade);
            // Student 7102 had no link before. The save recorded the code it carried.
            Assert.Equal("NOVO", svc.GetClienteIdAluno(7102).Codigo);
        }
    }
}
