// Starts the plain stand-in of the back office ERP's REST API (see BackOfficeServer.cs); not the real thing.
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace BackOffice
{
    internal static class Program
    {
        /// <summary>
        /// dotnet run --project stubs/BackOffice -- --urls http://127.0.0.1:PORT
        /// </summary>
        public static async Task Main(string[] args)
        {
            var Url = new ConfigurationBuilder().AddCommandLine(args).Build()["urls"] ?? "http://127.0.0.1:5080";
            var app = BackOfficeServer.Start(Url);
            await app.WaitForShutdownAsync();
        }
    }
}
