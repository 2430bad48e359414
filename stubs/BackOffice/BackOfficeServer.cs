// A plain stand-in for the back office ERP's REST API, not the real thing: no business rules,
// it answers what a test stored for a route with PUT and lists the requests it received.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace BackOffice
{
    /// <summary>
    /// Um pedido recebido pelo back office (listado em GET /_requests).
    /// </summary>
    public class PedidoRecebido
    {
        public string Verb { get; set; }
        public string Route { get; set; }
        public string Query { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        public string Body { get; set; }
    }

    /// <summary>
    /// Arranca o back office: PUT /rota?verb=GET|POST|DELETE guarda a resposta, GET/POST/DELETE /rota devolve-a.
    /// </summary>
    public static class BackOfficeServer
    {
        private static readonly string[] Verbos = { "GET", "POST", "DELETE" };

        /// <summary>
        /// Constrói e arranca a aplicação em url (ex.: http://127.0.0.1:5080); quem chama pára-a.
        /// </summary>
        public static WebApplication Start(string url)
        {
            var Respostas = new ConcurrentDictionary<string, string>();
            var Pedidos = new ConcurrentQueue<PedidoRecebido>();

            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();

            app.Run(async context =>
            {
                var Request = context.Request;
                var Verbo = Request.Method.ToUpperInvariant();
                var Rota = Normalizar(Request.Path.Value);
                string Corpo;
                using (var Leitor = new StreamReader(Request.Body))
                {
                    Corpo = await Leitor.ReadToEndAsync();
                }

                if (Verbo == "PUT")
                {
                    var Para = Request.Query["verb"].ToString().ToUpperInvariant();
                    if (!Verbos.Contains(Para))
                    {
                        context.Response.StatusCode = 404;
                        return;
                    }
                    Respostas[Para + " " + Rota] = Corpo;
                    return;
                }

                if (Verbo == "GET" && Rota == "_requests")
                {
                    await Responder(context, JsonSerializer.Serialize(Pedidos.ToArray()));
                    return;
                }

                if (!Verbos.Contains(Verbo))
                {
                    context.Response.StatusCode = 404;
                    return;
                }

                Pedidos.Enqueue(new PedidoRecebido
                {
                    Verb = Verbo,
                    Route = Request.Path.Value,
                    Query = Request.QueryString.Value,
                    Headers = Request.Headers.ToDictionary(h => h.Key, h => h.Value.ToString()),
                    Body = Corpo
                });

                if (Respostas.TryGetValue(Verbo + " " + Rota, out var Guardada))
                    await Responder(context, Guardada);
                else if (Verbo == "POST")
                    await Responder(context, "{\"Success\":true,\"Message\":\"\",\"Dados\":" + (string.IsNullOrWhiteSpace(Corpo) ? "null" : Corpo) + "}");
                else
                    context.Response.StatusCode = 404;
            });

            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        private static string Normalizar(string Rota)
        {
            return string.Join("/", (Rota ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries)).ToLowerInvariant();
        }

        private static Task Responder(HttpContext context, string Corpo)
        {
            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/json";
            return context.Response.WriteAsync(Corpo);
        }
    }
}
