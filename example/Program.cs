/*
 * Runs the library end to end on a fresh SQLite file. It opens the base, starts a local back
 * office server and primes it, and saves access data, an article and a responsible. It then saves
 * a client through the web service client and reads the client linked to aluno 42. The server must
 * be up and primed before GuardarCliente runs. The access record with Id 1 must be saved before
 * Acesso.Get(1) reads it.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using BackOffice;
using Faturacao;
using Faturacao.API.V1;
using Faturacao.DBASE;
using Faturacao.DBASE.Services.Cliente;
using Faturacao.ExternalServices.Domain;
using Faturacao.ExternalServices.WebServiceFaturacao;

namespace Exemplo
{
    /// <summary>
    /// Um programa que usa a biblioteca: base SQLite, acesso ao back office (o stand-in de stubs/BackOffice),
    /// um artigo, um responsável e o cliente de um aluno.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            string Ficheiro = Path.Combine(Path.GetTempPath(), "faturacao-exemplo.db");
            // File.Delete does not throw when the file is absent, so every run starts from an
            // empty base.
            File.Delete(Ficheiro);
            string Cnn = "Data Source=" + Ficheiro;
            BaseService.CheckConnection(Cnn);

            // O back office dá ao cliente novo o código C0042
            string Url = "http://127.0.0.1:5081/";
            var BackOffice = BackOfficeServer.Start(Url);
            // Wait blocks until the PUT completes, so this JSON reaches the server before the
            // client is saved below; its CodEntidade and IdAluno match the values used on the
            // later lines.
            new HttpClient().PutAsync(Url + "api/Primavera/Clientes/Novo?verb=POST",
                new StringContent("{\"Success\":true,\"Message\":\"Cliente gravado\",\"Dados\":{\"Nome\":\"Ana Silva\",\"Nif\":\"123456789\",\"CodEntidade\":\"C0042\",\"IdAluno\":42}}", Encoding.UTF8)).Wait();

            var Acesso = new AcessoAoServico(Cnn);
            Acesso.Save(new AcessoServico(1, Url, "500000000", "segredo", true, false));
            int IdArtigo = new ArtigosServicos(Cnn).Save(new Artigos { Descricao = "Propina", Referencia = "PROP", Preco = 150, Iva = 0 });
            int IdResp = new ResponsaveisFinanceiros(Cnn).Save(new Responsavel { IdAluno = 42, Nif = "123456789", NomeResponsavel = "Ana Silva", ContribuicaoPerc = 100 });
            Console.WriteLine("Artigo " + IdArtigo + ", responsável " + IdResp);

            string Msg;
            var Cliente = new WsFaturacaoClientes(Acesso.Get(1)).GuardarCliente(new DadosCliente { Nome = "Ana Silva", Nif = "123456789", IdAluno = 42 }, out Msg);
            Console.WriteLine("Back office: " + Msg + " -> cliente " + Cliente.CodEntidade);
            Console.WriteLine("Aluno 42 ligado ao cliente " + new ClienteService().GetClienteIdAluno(42).Codigo);

            BackOffice.StopAsync().Wait();
        }
    }
}
