using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using BackOffice;
using Faturacao.API.V1;
using Faturacao.DBASE;
using InovarMais.Core;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Xunit;

// The library keeps its connection strings and the access record in statics: the tests run one at a time on one file.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Faturacao.Tests
{
    /// <summary>
    /// One SQLite file for the whole run, given to the library as the larger program gives it.
    /// </summary>
    public static class Ambiente
    {
        public static readonly string Cnn = "Data Source=" + Path.Combine(Path.GetTempPath(), "faturacao-testes-" + Guid.NewGuid().ToString("N") + ".db");

        static Ambiente()
        {
            BaseService.CheckConnection(Cnn);
        }

        /// <summary>
        /// Saves the access record (Id 1) pointing at the given back office; an empty url leaves it without access data.
        /// </summary>
        public static AcessoServico Acesso(string url, Action<AcessoServico> ajuste = null)
        {
            var api = new AcessoAoServico(Cnn);
            var acesso = new AcessoServico(1, url, url == "" ? "" : "500000000", url == "" ? "" : "segredo", true, false);
            ajuste?.Invoke(acesso);
            api.Save(acesso);
            return api.Get(1);
        }

        /// <summary>
        /// Runs SQL of the larger program's own tables (users, teachers, students) on the test file.
        /// </summary>
        public static void Sql(string sql)
        {
            SQL.Q(Cnn, sql);
        }
    }

    /// <summary>
    /// The back office stand-in, started in-process on a free port of 127.0.0.1.
    /// </summary>
    public sealed class BackOfficeTeste : IDisposable
    {
        static readonly HttpClient Http = new HttpClient();
        readonly WebApplication App;
        public readonly string Url;

        public BackOfficeTeste()
        {
            var livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            int porta = ((IPEndPoint)livre.LocalEndpoint).Port;
            livre.Stop();
            Url = "http://127.0.0.1:" + porta + "/";
            App = BackOfficeServer.Start(Url);
        }

        /// <summary>Stores the raw answer of a route for a verb.</summary>
        public void Responde(string verbo, string rota, string corpo)
        {
            Http.PutAsync(Url + rota.TrimStart('/') + "?verb=" + verbo, new StringContent(corpo, Encoding.UTF8)).Result.EnsureSuccessStatusCode();
        }

        /// <summary>Stores the back office's envelope with Success and the given data.</summary>
        public void Ok(string verbo, string rota, object dados)
        {
            Responde(verbo, rota, JsonConvert.SerializeObject(new { Success = true, Message = "", Details = "", Dados = dados }));
        }

        public List<PedidoRecebido> Pedidos()
        {
            return JsonConvert.DeserializeObject<List<PedidoRecebido>>(Http.GetStringAsync(Url + "_requests").Result);
        }

        public void Dispose()
        {
            App.StopAsync().Wait();
        }
    }
}
