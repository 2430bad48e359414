/*
 * Checks that WsFaturacaoMapasV2 turns each report or list call into a GET on its own Mapasv2
 * route and reads the reply. Replies are registered before the calls. Requests are read back in
 * call order, so the indexes into pedidos follow the order of the calls below.
 */
using System;
using System.Linq;
using Faturacao.ExternalServices.Domain;
using Faturacao.ExternalServices.WebServiceFaturacao;
using Xunit;

namespace Faturacao.Tests
{
    public class WsFaturacaoMapasV2Tests
    {
        [Fact]
        public void MapasDoBackOffice()
        {
            using var bo = new BackOfficeTeste();
            // The configured document type supplies the tipoft value, FAP, seen in the first
            // query.
            var ws = new WsFaturacaoMapasV2(Ambiente.Acesso(bo.Url, a => a.TipoDocs.Add(new ConfigTipoDoc("FA", "FAP", "Fatura", ""))));
            bo.Ok("GET", "api/Primavera/Mapasv2/Estatistica/2024", new[] { 1 });
            bo.Ok("GET", "api/Primavera/Mapasv2/DocumentosVenda/Emitidos/2024", new[] { 2 });
            bo.Ok("GET", "api/Primavera/Mapasv2/AnaliseLiquidacoes/2024", new[] { 3 });
            bo.Ok("GET", "api/Primavera/Mapasv2/DocumentosCC/Emitidos/2024", new[] { 4 });
            bo.Ok("GET", "api/Primavera/Mapasv2/Empresa", "Escola Teste");
            bo.Ok("GET", "api/Primavera/Mapasv2/Receitas", new[] { new EstatReceitas { ValorRecebido = 40 } });
            bo.Ok("GET", "api/Primavera/Mapasv2/MapaIVA", new[] { new MapaIva { CodIva = "23", Incidencia = 20, ValorIva = 4.6 }, new MapaIva() });
            var di = new DateTime(2024, 3, 5, 17, 40, 0);
            string msg = "";

            // Report replies are JSON arrays of numbers that come back as byte arrays.
            Assert.Equal(new byte[] { 1 }, ws.ImprimirEstatisticas(2024, 1, 6, 2, true));
            Assert.Equal(new byte[] { 2 }, ws.ImprimirDocumentosEmitidos(2024, "123456780", di, di, false));
            Assert.Equal(new byte[] { 3 }, ws.ImprimirAnaliseLiquidacoesVendas(2024, "123456780"));
            Assert.Equal(new byte[] { 4 }, ws.ImprimirDocumentosEmitidosContaCorrente(2024, "123456780", di, di));
            Assert.Equal("Escola Teste", ws.GetNomeEmpresaFaturacao());
            Assert.Equal(40, ws.GetEstatisticaReceitas(2024, 3, ref msg).Single().ValorRecebido);
            // The second MapaIva is sent with default values, so its ValorIva reads 0.
            Assert.Equal(new[] { 4.6, 0 }, ws.GetListaMapaIva(di, di).Select(x => x.ValorIva));

            var pedidos = bo.Pedidos();
            // Months, map and the last flag go as query parameters; tipofr and tipoNC take FR and
            // NC even though only an FA type is configured.
            Assert.Equal("?mesinicial=1&mesfinal=6&map=2&tipoft=FAP&tipofr=FR&tipoNC=NC&ia=True", pedidos[0].Query);
            // Dates go into the query as year-month-day, and the 17:40 time is dropped.
            Assert.Contains("di=2024-03-05&df=2024-03-05", pedidos[1].Query);
            // Request 5 is the revenue call, which sends year and month as headers rather than in
            // the path.
            Assert.Equal(("2024", "3"), (pedidos[5].Cabecalho("Ano"), pedidos[5].Cabecalho("Mes")));
            // The VAT map sends its start date as a header in yyyyMMdd form.
            Assert.Equal("20240305", pedidos[6].Cabecalho("DataInicio"));
        }
    }
}
