/*
 * Client for a remote reporting web service. Each Imprimir method checks the access data, builds a
 * RestSharp request with the year in the path and filters as query parameters, signs it with basic
 * authentication (Nif as user, Secret as password), and returns the report bytes that the server
 * sends as a JSON byte list inside ServerRequest. Every failure point returns null.
 * GetEstatisticaReceitas and GetListaMapaIva send their filters as HTTP headers and return typed
 * lists instead. The GetListaMapas methods return fixed catalogues of report codes for menus. The
 * only shared state is DadosAcesso, and each call creates its own RestClient.
 */
using Faturacao.Helpers;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Faturacao.ExternalServices.Domain;


namespace Faturacao.ExternalServices.WebServiceFaturacao
{
    public class WsFaturacaoMapasV2
    {
        /// <summary>
        /// Supplies the service URL, the credentials and the document-type lookup. It is read again
        /// on every call, so changes made to this object between calls take effect.
        /// </summary>
        AcessoServico DadosAcesso;

        public WsFaturacaoMapasV2(AcessoServico DadosAcesso)
        {
            this.DadosAcesso = DadosAcesso;

        }



        /// <summary>
        /// Returns a new list on each call, so callers may change it freely. The student list below
        /// reuses four of these entries with the same codes.
        /// </summary>
        public List<InfoMapas> GetListaMapasCCDisponiveis()
        {
            return new List<InfoMapas>() {
                new InfoMapas("DOCS_EMITIDOS_CC", "Documentos emitidos de conta corrente",TipoMapa.DocsEmitidosContaCorrente),
                new InfoMapas("EXTRATO_CC", "Extrato de conta corrente",TipoMapa.ExtratoContaCorrente),
                new InfoMapas("REC_FORMAPAG", "Recebimentos por forma de pagamento",TipoMapa.RecebimentosFormaPag),
                new InfoMapas("PLANOPAG_ALUNO", "Planos de pagamento por Aluno",TipoMapa.PlanosPagamentosPorAluno),
                new InfoMapas("REL_DOC_PROCESS", "Relação de documentos processados",TipoMapa.RelDocumentosProcessados),
                new InfoMapas("ALUNS_ASSOC_PLANO", "Alunos associados a cada plano (Excel)",TipoMapa.AlunosAssocPlano),
                new InfoMapas("PROD_POR_ALUNO", "Produtos associados a cada aluno (Excel)",TipoMapa.ProdutosPorAluno),
            };

        }

        public List<InfoMapas> GetListaMapasVendasDisponiveis()
        {
            return new List<InfoMapas>() {
                new InfoMapas("ESTAT_VENDAS", "Estatisticas de vendas",TipoMapa.EstatisticaVendas),
                new InfoMapas("PEND_CLI", "Pendentes de Cliente",TipoMapa.PendentesCliente),
                new InfoMapas("DOCS_EMITIDOS", "Documentos de Venda Emitidos",TipoMapa.DocsVendaEmitidos),
                new InfoMapas("AN_LIQ_VENDAS", "Análise de liquidações de vendas",TipoMapa.AnaliseLiquidacoesVendas),
                new InfoMapas("MAPA_IVA", "Mapa de IVA",TipoMapa.MapaIva),
            };

        }

        /// <summary>
        /// Four of the current-account entries, with the same codes. Receipts by payment form and
        /// the two Excel exports are left out.
        /// </summary>
        public List<InfoMapas> GetListaMapasAlunosDisponiveis()
        {
            return new List<InfoMapas>() {
                new InfoMapas("DOCS_EMITIDOS_CC", "Documentos emitidos de conta corrente",TipoMapa.DocsEmitidosContaCorrente),
                new InfoMapas("EXTRATO_CC", "Extrato de conta corrente",TipoMapa.ExtratoContaCorrente),
                new InfoMapas("PLANOPAG_ALUNO", "Planos de pagamento por Aluno",TipoMapa.PlanosPagamentosPorAluno),
                new InfoMapas("REL_DOC_PROCESS", "Relação de documentos processados",TipoMapa.RelDocumentosProcessados),
            };

        }

        /// <summary>
        /// Seven current-account entries followed by five sales entries, 12 in all. The student
        /// list is not added; its entries are already among the current-account ones.
        /// </summary>
        public List<InfoMapas> GetListaMapasDisponiveis()
        {
            List<InfoMapas> temp = new List<InfoMapas>();
            temp.AddRange(GetListaMapasCCDisponiveis());
            temp.AddRange(GetListaMapasVendasDisponiveis());
            return temp;

        }

        /// <summary>
        /// Members take the default integer values 0 to 11 in declaration order, so reordering them
        /// changes those values.
        /// </summary>
        public enum TipoMapa
        {
            EstatisticaVendas,
            PendentesCliente,
            DocsVendaEmitidos,
            AnaliseLiquidacoesVendas,
            DocsEmitidosContaCorrente,
            ExtratoContaCorrente,
            RecebimentosFormaPag,
            PlanosPagamentosPorAluno,
            RelDocumentosProcessados,
            AlunosAssocPlano,
            ProdutosPorAluno,
            MapaIva,
        }

        /// <summary>
        /// The parameterless constructor leaves Tipo at its default, EstatisticaVendas, the member
        /// with value 0.
        /// </summary>
        public class InfoMapas
        {
            public string Codigo { get; set; }
            public string Descricao { get; set; }
            public TipoMapa Tipo { get; set; }

            public InfoMapas()
            {
                Codigo = "";
                Descricao = "";

            }

            public InfoMapas(string Codigo, string Descricao, TipoMapa Tipo)
            {
                this.Codigo = Codigo;
                this.Descricao = Descricao;
                this.Tipo = Tipo;

            }
        }



        /// <summary>
        /// The three document-type codes are looked up in the access data by the descriptions of
        /// Fatura, FaturaRecibo and NotaDeCredito, so the server filters by the codes configured
        /// for this client. The month range, map number and include-cancelled flag travel as
        /// parameters.
        /// </summary>
        public byte[] ImprimirEstatisticas(int Ano, int MesInicial, int MesFinal, int Mapa, bool incluirAnulados)  // Incluir Anulados
        {
            // Returns null without any network call when no access data is set.
            if (!Utils.TemDadosAcesso(DadosAcesso) == true)
                return null;

            RestClient _Cliente = new RestClient(DadosAcesso.WsUrl);
            RestRequest _pedido = new RestRequest("api/Primavera/Mapasv2/Estatistica/" + Ano);
            string TipoFT = DadosAcesso.GetTipoDocumentoPeloCodigo(Utils.GetEnumDescription(TipoDocumento.Fatura));   //O que tiver escrito na minha app será o código a pesquisar
            string TipoFR = DadosAcesso.GetTipoDocumentoPeloCodigo(Utils.GetEnumDescription(TipoDocumento.FaturaRecibo));
            string TipoNC = DadosAcesso.GetTipoDocumentoPeloCodigo(Utils.GetEnumDescription(TipoDocumento.NotaDeCredito));
            _pedido.AddParameter("mesinicial", MesInicial);
            _pedido.AddParameter("mesfinal", MesFinal);
            _pedido.AddParameter("map", Mapa);
            _pedido.AddParameter("tipoft", TipoFT);
            _pedido.AddParameter("tipofr", TipoFR);
            _pedido.AddParameter("tipoNC", TipoNC);
            _pedido.AddParameter("ia", incluirAnulados);  // Incluir Anulados


            _pedido.RequestFormat = RestSharp.DataFormat.Json;

            _Cliente.Authenticator = new RestSharp.Authenticators.HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            // A failed connection shows up as a non-OK status rather than an exception, so the
            // status check below also covers it.
            var _Resposta = _Cliente.Execute<ExternalServices.Domain.ServerRequest<List<byte>>>(_pedido);

            // Any status other than 200, including other success codes, yields null.
            if (_Resposta.StatusCode != System.Net.HttpStatusCode.OK)
            {
                //Problemas de acesso ao Webservice
                return null;
            }

            if (_Resposta.Data == null)
            {

                return null;
            }


            if (_Resposta.Data.Dados != null)
            {

                // ToArray copies the byte list into the array that is returned to the caller.
                return _Resposta.Data.Dados.ToArray();


            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Same flow as ImprimirEstatisticas, filtered by client NIF and date range. The dates go
        /// out as four-digit year, month and day joined by hyphens, so any time of day is dropped.
        /// </summary>
        public byte[] ImprimirDocumentosEmitidos(int Ano, string NifCliente, DateTime DataInicio, DateTime DataFim, bool IncluirAnulados)
        {


            if (!Utils.TemDadosAcesso(DadosAcesso) == true)
                return null;

            RestClient _Cliente = new RestClient(DadosAcesso.WsUrl);
            RestRequest _pedido = new RestRequest("api/Primavera/Mapasv2/DocumentosVenda/Emitidos/" + Ano);
            _pedido.AddParameter("NifCliente", NifCliente);
            _pedido.AddParameter("di", DataInicio.ToString("yyyy-MM-dd"));
            _pedido.AddParameter("df", DataFim.ToString("yyyy-MM-dd"));
            _pedido.AddParameter("ia", IncluirAnulados);
            _pedido.RequestFormat = RestSharp.DataFormat.Json;

            _Cliente.Authenticator = new RestSharp.Authenticators.HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var _Resposta = _Cliente.Execute<ExternalServices.Domain.ServerRequest<List<byte>>>(_pedido);

            if (_Resposta.StatusCode != System.Net.HttpStatusCode.OK)
            {
                //Problemas de acesso ao Webservice
                return null;
            }

            if (_Resposta.Data == null)
            {

                return null;
            }


            if (_Resposta.Data.Dados != null)
            {

                return _Resposta.Data.Dados.ToArray();


            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Sends only the year in the path and the client NIF; no document types or dates are
        /// involved.
        /// </summary>
        public byte[] ImprimirAnaliseLiquidacoesVendas(int Ano, string NifCliente)
        {


            if (!Utils.TemDadosAcesso(DadosAcesso) == true)
                return null;

            RestClient _Cliente = new RestClient(DadosAcesso.WsUrl);
            RestRequest _pedido = new RestRequest("api/Primavera/Mapasv2/AnaliseLiquidacoes/" + Ano);
            _pedido.AddParameter("NifCliente", NifCliente);
            _pedido.RequestFormat = RestSharp.DataFormat.Json;

            _Cliente.Authenticator = new RestSharp.Authenticators.HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var _Resposta = _Cliente.Execute<ExternalServices.Domain.ServerRequest<List<byte>>>(_pedido);

            if (_Resposta.StatusCode != System.Net.HttpStatusCode.OK)
            {
                //Problemas de acesso ao Webservice
                return null;
            }

            if (_Resposta.Data == null)
            {

                return null;
            }


            if (_Resposta.Data.Dados != null)
            {

                return _Resposta.Data.Dados.ToArray();


            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Resolves the receipt and self-liquidation document codes from the access data the same
        /// way ImprimirEstatisticas resolves its types. This request carries no include-cancelled
        /// flag.
        /// </summary>
        public byte[] ImprimirDocumentosEmitidosContaCorrente(int Ano, string NifCliente, DateTime DataInicio, DateTime DataFim)
        {


            if (!Utils.TemDadosAcesso(DadosAcesso) == true)
                return null;

            RestClient _Cliente = new RestClient(DadosAcesso.WsUrl);
            RestRequest _pedido = new RestRequest("api/Primavera/Mapasv2/DocumentosCC/Emitidos/" + Ano);
            string TipoRecibo = DadosAcesso.GetTipoDocumentoPeloCodigo(Utils.GetEnumDescription(TipoDocumento.Recibo));
            string TipoAutoLiq = DadosAcesso.GetTipoDocumentoPeloCodigo(Utils.GetEnumDescription(TipoDocumento.AutoLiquidacao));
            _pedido.AddParameter("NifCliente", NifCliente);
            _pedido.AddParameter("tiporec", TipoRecibo);
            _pedido.AddParameter("tipoaul", TipoAutoLiq);
            _pedido.AddParameter("di", DataInicio.ToString("yyyy-MM-dd"));
            _pedido.AddParameter("df", DataFim.ToString("yyyy-MM-dd"));
            _pedido.RequestFormat = RestSharp.DataFormat.Json;

            _Cliente.Authenticator = new RestSharp.Authenticators.HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var _Resposta = _Cliente.Execute<ExternalServices.Domain.ServerRequest<List<byte>>>(_pedido);

            if (_Resposta.StatusCode != System.Net.HttpStatusCode.OK)
            {
                //Problemas de acesso ao Webservice
                return null;
            }

            if (_Resposta.Data == null)
            {

                return null;
            }


            if (_Resposta.Data.Dados != null)
            {

                return _Resposta.Data.Dados.ToArray();


            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Here Dados is a plain string. Null comes back both on failure and when the server sends
        /// no name, so callers cannot tell the two apart.
        /// </summary>
        public string GetNomeEmpresaFaturacao()
        {
            if (!Utils.TemDadosAcesso(DadosAcesso) == true)
                return null;

            RestClient _Cliente = new RestClient(DadosAcesso.WsUrl);
            RestRequest _pedido = new RestRequest("api/Primavera/Mapasv2/Empresa");


            _pedido.RequestFormat = RestSharp.DataFormat.Json;

            _Cliente.Authenticator = new RestSharp.Authenticators.HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var _Resposta = _Cliente.Execute<ExternalServices.Domain.ServerRequest<string>>(_pedido);

            if (_Resposta.StatusCode != System.Net.HttpStatusCode.OK)
            {
                //Problemas de acesso ao Webservice
                return null;
            }

            if (_Resposta.Data == null)
            {

                return null;
            }


            if (_Resposta.Data.Dados != null)
            {

                return _Resposta.Data.Dados;
            }
            else
            {
                return null;
            }

        }



        public List<ExternalServices.Domain.EstatReceitas> GetEstatisticaReceitas(int Ano, int Mes, ref string Msg)
        {
            // Msg is reset first, so a caller never keeps a message from an earlier call.
            Msg = "";

            if (!Utils.TemDadosAcesso(DadosAcesso) == true)
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            RestClient _Cliente = new RestClient(DadosAcesso.WsUrl);
            RestRequest _pedido = new RestRequest("api/Primavera/Mapasv2/Receitas");
            // The year and month travel as headers, not as query parameters.
            _pedido.AddHeader("Ano", Ano.ToString());
            _pedido.AddHeader("Mes", Mes.ToString());


            _pedido.RequestFormat = RestSharp.DataFormat.Json;

            _Cliente.Authenticator = new RestSharp.Authenticators.HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var _Resposta = _Cliente.Execute<ExternalServices.Domain.ServerRequest<List<ExternalServices.Domain.EstatReceitas>>>(_pedido);

            // On a non-OK status, Msg carries the HTTP status description.
            if (_Resposta.StatusCode != System.Net.HttpStatusCode.OK)
            {
                //Problemas de acesso ao Webservice
                Msg = _Resposta.StatusDescription;
                return null;
            }

            if (_Resposta.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return null;
            }
            else
            {
                // The server's message is copied before Dados is checked, so a null list still
                // comes back with the server's explanation.
                Msg = _Resposta.Data.Message;
            }

            if (_Resposta.Data.Dados != null)
            {

                return _Resposta.Data.Dados;
            }
            else
            {
                return null;
            }

        }


        /// <summary>
        /// Dates are sent as headers in compact year-month-day form, with no separators. Unlike the
        /// other calls, every failure after the access check returns an empty list, so an empty
        /// result may mean either no rows or a failed request; only missing access data gives null.
        /// </summary>
        public List<ExternalServices.Domain.MapaIva> GetListaMapaIva(DateTime DataInicio, DateTime DataFim)
        {
            if (!Utils.TemDadosAcesso(DadosAcesso) == true)
                return null;

            RestClient _Cliente = new RestClient(DadosAcesso.WsUrl);
            RestRequest _pedido = new RestRequest("api/Primavera/Mapasv2/MapaIVA");
            _pedido.AddHeader("DataInicio", (DataInicio.ToString("yyyyMMdd")));
            _pedido.AddHeader("DataFim", (DataFim.ToString("yyyyMMdd")));

            _Cliente.Authenticator = new RestSharp.Authenticators.HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var _Resposta = _Cliente.Execute<ExternalServices.Domain.ServerRequest<List<ExternalServices.Domain.MapaIva>>>(_pedido);

            if (_Resposta.StatusCode != System.Net.HttpStatusCode.OK)
            {
                //Problemas de acesso ao Webservice
                return new List<ExternalServices.Domain.MapaIva>();
            }

            if (_Resposta.Data == null)
            {
                return new List<ExternalServices.Domain.MapaIva>();
            }

            if (_Resposta.Data.Dados != null)
            {

                return _Resposta.Data.Dados;
            }
            else
            {
                return new List<ExternalServices.Domain.MapaIva>();
            }

        }


    }
}
