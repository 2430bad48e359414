/*
 * Pairs payments reported by the IFTHENPAY service for a date range with open FA documents from
 * the billing web service, producing one DadosMB receipt row per match. The constructor loads the
 * per-connection IFTHENPAY settings once, and both list methods follow the same steps. They drop
 * payments that carry an error and respace nine-character references. They then map references to
 * document ids through ReferenciasDocService and fetch those documents, keeping those still
 * pending and not cancelled. The second method also requires the stored generated amount to equal
 * the payment's amount text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Faturacao;
using Faturacao.DBASE;
using System.Data.Sql;
using System.Data.SqlClient;

using Faturacao.API.V2;
using Faturacao.ExternalServices.WebServiceFaturacao;
using Faturacao.ExternalServices.Domain;
using Faturacao.ExternalServices.IFTHENPAY;


namespace Faturacao.Services
{
    public class PagamentosMBService
    {
        private AcessoServico DadosAcesso;
        private string CnnIdent;
        /// <summary>
        /// Supplies the API key, entity and subentity for every payment query.
        /// </summary>
        private IFTHENPAYConfig config;

        public PagamentosMBService(AcessoServico dadosAcesso, string cnnIdent)
        {
            DadosAcesso = dadosAcesso;
            CnnIdent = cnnIdent;
            var apiConf = new IFTHENPAYConfigAPI(CnnIdent);
            config = apiConf.Get();
        }


        /// <summary>
        /// Builds a parenthesised SQL IN list, quoting each value, doubling any single quotes
        /// inside it and treating null as empty. Example: a and O'b give ('a', 'O''b'). Null or
        /// empty input gives ('') so the clause stays syntactically valid.
        /// </summary>
        public static string BuildIn(IEnumerable<string> values)
        {
            if (values == null || values.Count() == 0)
                return "('')";

            var idString = "";
            foreach (var id in values)
            {
                idString += ", '" + (id ?? "").Replace("'", "''") + "'";
            }
            // Substring(2) removes the ", " placed before the first value.
            return "(" + idString.Substring(2) + ")";
        }

        public List<DadosMB> GetListaPagamaentosParaRecibo(DateTime de, DateTime ate)
        {
            var res = new List<DadosMB>();

            var listaPagamentos = PagamentosService.GetPagamentos(config.APIKEY, config.Enidade, config.Subentidade, de, ate);
            listaPagamentos.RemoveAll(x => !String.IsNullOrEmpty(x.MensagemErro));

            if (!listaPagamentos.Any())
                return res;
            foreach (var pag in listaPagamentos)
            {
                var refe = pag.Referencia;
                // A nine-character reference is regrouped as three groups of three, e.g. 123456789
                // becomes "123 456 789". Other lengths are kept as they are, and the lookup below
                // uses the rewritten value. A null reference would throw here.
                if (refe.Length == 9)
                {
                    var par1 = new string(refe.Take(3).ToArray());
                    var par2 = new string(refe.Skip(3).Take(3).ToArray());
                    var par3 = new string(refe.Skip(6).Take(3).ToArray());
                    pag.Referencia = String.Join(" ", par1, par2, par3);
                }

            }



            var referencias = listaPagamentos.Select(x => x.Referencia);
            var ligacaoBdDocs = new ReferenciasDocService();
            // Maps each reference to one document id; a payment whose reference is not a key here
            // yields no row.
            var docsPorReferencias = ligacaoBdDocs.GetDocumntosDasReferencias(referencias.ToList());
            var idsDocs = docsPorReferencias.Values.ToList();

            if (idsDocs.Count == 0)
                return res;

            var wsFaturacao = new WsFaturacaoDocumentosV2(DadosAcesso);
            // Filter: no entity restriction, document dates from 1 Jan 2000 to 31 Dec of the
            // current year, type FA only, limited to the ids found above, searched by document
            // date.
            var filtro = new DadosFiltro(new List<string>(),
                new DateTime(2000, 1, 1), new DateTime(DateTime.Now.Year, 12, 31),
                                          true, new List<string>() { "FA" }, idsDocs,
                                          DadosFiltro.DataPesquisa.DataDoc);

            var erroWS = "";

            // Any error text from the service comes back through erroWS.
            var docsMB = wsFaturacao.GetDocumentosHistorico(ref erroWS, filtro);

            // A document stays eligible only if it still has a pending amount and is not
            // cancelled.
            var docsFiltrados = docsMB.FindAll(x => x.ValorPendente != 0 && !x.Anulado);


            foreach (var pag in listaPagamentos)
            {
                var idDoc = "";
                var refe = pag.Referencia;
                if (docsPorReferencias.ContainsKey(pag.Referencia))
                {
                    idDoc = docsPorReferencias[refe];
                    var doc = docsFiltrados.FirstOrDefault(x => x.Iddoc == idDoc);
                    if (doc != null)
                    {
                        var processo = doc.NomeEnt;
                        var documento = doc.TipoDoc + " " + doc.NumDoc + "/" + doc.Serie;
                        var valor = doc.ValorTotal;
                        var dataPag = pag.DtHrPagamento;
                        var dataVal = doc.DataDoc;
                        var newDoc = new Documento(doc);
                        newDoc.ModoPag = "MB";
                        // Valor is the document total with two decimals, not the paid amount.
                        // Documento reads type, number, then series. The copied document is marked
                        // with payment mode MB.
                        var dados = new DadosMB() { Data = dataVal, DataPagamento = dataPag, Documento = documento, Processo = processo, Referencia = refe, IDDocumento = idDoc, Valor = valor.ToString("0.00"), NomeCliente = doc.NomeEnt, NIF = doc.NIF, DocumentoPrimavera = newDoc };
                        res.Add(dados);
                    }
                }

            }
            return res;
        }

        /// <summary>
        /// Works like the method above, but uses full reference records. A payment matches only
        /// when a record has the same reference and its generated total, turned into text with
        /// ToString, equals the payment's Valor text exactly.
        /// </summary>
        public List<DadosMB> GetListaPagamaentosParaReciboDois(DateTime de, DateTime ate)
        {
            var res = new List<DadosMB>();

            var listaPagamentos = PagamentosService.GetPagamentos(config.APIKEY, config.Enidade, config.Subentidade, de, ate);
            listaPagamentos.RemoveAll(x => !String.IsNullOrEmpty(x.MensagemErro));

            if (!listaPagamentos.Any())
                return res;

            foreach (var pag in listaPagamentos)
            {
                var refe = pag.Referencia;
                if (refe.Length == 9)
                {
                    var par1 = new string(refe.Take(3).ToArray());
                    var par2 = new string(refe.Skip(3).Take(3).ToArray());
                    var par3 = new string(refe.Skip(6).Take(3).ToArray());
                    pag.Referencia = String.Join(" ", par1, par2, par3);
                }
            }
            var referencias = listaPagamentos.Select(x => x.Referencia);
            var ligacaoBdDocs = new ReferenciasDocService();
            var docsPorReferencias = ligacaoBdDocs.GetDocumntosCompletosDasReferencias(referencias.ToList());

            var idsDocs = docsPorReferencias.Select(x => x.IDDoc).ToList();
            if (idsDocs.Count == 0)
                return res;

            var wsFaturacao = new WsFaturacaoDocumentosV2(DadosAcesso);

            var filtro = new DadosFiltro(new List<string>(),
                new DateTime(2000, 1, 1), new DateTime(DateTime.Now.Year, 12, 31),
                                          true, new List<string>() { "FA" }, idsDocs,
                                          DadosFiltro.DataPesquisa.DataDoc);

            var erroWS = "";
            var docsMB = wsFaturacao.GetDocumentosHistorico(ref erroWS, filtro);
            var docsFiltrados = docsMB.FindAll(x => x.ValorPendente != 0 && !x.Anulado);

            foreach (var item in listaPagamentos)
            {

                var refe = item.Referencia;
                // The && means .Value is read only for records with a matching reference. If such
                // a record has a null total, InvalidOperationException is thrown.
                var paraMB = docsPorReferencias.Any(x => x.ReferenciaGerada == item.Referencia && x.ValorTotalReferenciaGerada.Value.ToString() == item.Valor);
                if (paraMB)
                {
                    var idDoc = "";
                    // The Any check above ensures a match exists, so this result is not null. If
                    // several records share reference and amount, the first one is used.
                    var docPorReferencia = docsPorReferencias.FirstOrDefault(x => x.ReferenciaGerada == item.Referencia && x.ValorTotalReferenciaGerada.Value.ToString() == item.Valor);
                    idDoc = docPorReferencia.IDDoc;
                    // A payment whose matched document was filtered out as settled or cancelled
                    // produces no row.
                    var doc = docsFiltrados.FirstOrDefault(x => x.Iddoc == idDoc);
                    if (doc != null)
                    {
                        var processo = doc.NomeEnt;
                        var documento = doc.TipoDoc + " " + doc.NumDoc + "/" + doc.Serie;
                        var valor = doc.ValorTotal;
                        var dataPag = item.DtHrPagamento;
                        var dataVal = doc.DataDoc;
                        var newDoc = new Documento(doc);
                        newDoc.ModoPag = "MB";
                        var dados = new DadosMB() { Data = dataVal, DataPagamento = dataPag, Documento = documento, Processo = processo, Referencia = refe, IDDocumento = idDoc, Valor = valor.ToString("0.00"), NomeCliente = doc.NomeEnt, NIF = doc.NIF, DocumentoPrimavera = newDoc };
                        res.Add(dados);
                    }
                }
            }





            return res;
        }
    }
}
