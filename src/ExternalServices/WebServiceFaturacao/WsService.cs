/*
 * Wraps authenticated REST calls to the back-office web service, one resource path per instance.
 * Each public method checks the stored access data, builds a fresh RestClient against its WsUrl
 * with HTTP Basic authentication from Nif and Secret, executes against APIURL, and unwraps a
 * ServerRequest envelope whose Dados, Message, Success and Details carry the reply. The methods
 * differ only in verb, payload shape and how failure is reported: null, an empty list, or an
 * APIResponse holding a status code.
 */
namespace Faturacao.ExternalServices.WebServiceFaturacao
{
    using System.Collections.Generic;
    using ExternalServices.Domain;
    using Faturacao.Helpers;
    using Newtonsoft.Json;
    using RestSharp;
    using System.Net;
    using RestSharp.Authenticators;

    /// <summary>
    /// Classe Base para chamar todos os serviços do Backoffice
    /// </summary>
    public class WsService
    {
        /// <summary>
        /// Connection settings shared by every call; both the base address and the Basic
        /// credentials come from here.
        /// </summary>
        AcessoServico DadosAcesso;
        /// <summary>
        /// Resource path relative to DadosAcesso.WsUrl, fixed for the instance, so each endpoint
        /// needs its own WsService.
        /// </summary>
        private string APIURL;

        /// <summary>
        /// Leaves DadosAcesso and APIURL unset, although every request method reads both.
        /// </summary>
        public WsService() { }

        public WsService(AcessoServico DadosAcesso, string _apiURL)
        {
            this.DadosAcesso = DadosAcesso;
            APIURL = _apiURL;
        }


        /// <summary>
        /// Obter a listade todos os registos de uma Tabela no Backoffice
        /// </summary>
        public List<T> GetTabela<T>()
        {
            // The message is discarded, so callers of this overload can only tell failure by a
            // null result.
            string MSG = "";
            return GetTabela<T>(out MSG);
        }

        /// <summary>
        /// Obter a listade todos os registos de uma Tabela no Backoffice
        /// </summary>
        public List<T> GetTabela<T>(out string MSG)
        {

            // Every failure path returns null with a reason in MSG; a list comes back only when
            // the status is 200, the envelope deserialized and Dados is present.
            if (!Utils.TemDadosAcesso(DadosAcesso))
            {
                MSG = "Sem dados de acesso";
                return null;
            }

            var RestClient = new RestClient(DadosAcesso.WsUrl);
            var RestRequest = new RestRequest(this.APIURL, Method.GET);

            RestRequest.RequestFormat = DataFormat.Json;

            RestClient.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            IRestResponse<ServerRequest<List<T>>> StRequest = RestClient.Execute<ServerRequest<List<T>>>(RestRequest);

            // Any status other than 200 OK, including other 2xx codes, counts as failure and is
            // reported by the HTTP status description.
            if (StRequest.StatusCode != HttpStatusCode.OK)
            {
                MSG = StRequest.StatusDescription;
                return null;
            }

            // A 200 reply whose body did not deserialize and one with no Dados get the same
            // generic message, so MSG cannot tell them apart.
            if (StRequest.Data == null)
            {
                MSG = "Erro ao Processar Pedido";
                return null;
            }
            else
                if (StRequest.Data.Dados != null)
                {
                    MSG = StRequest.Data.Message;
                    return StRequest.Data.Dados;
                }
                else
                {
                    MSG = "Erro ao Processar Pedido";
                    return null;
                }

        }

        /// <summary>
        /// Método utilizado para obter os dados duma Tabela no BackOffice.
        /// </summary>
        public List<T> GET_Dados<T>(ref string Msg)
        {
            // Unlike GetTabela, failures after the access check return an empty list instead of
            // null, so callers must read Msg to tell an error from a table with no rows.
            Msg = "";

            if (!Utils.TemDadosAcesso(DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var RestClient = new RestClient(DadosAcesso.WsUrl);
            var RestRequest = new RestRequest(this.APIURL, Method.GET);

            RestClient.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            IRestResponse<ServerRequest<List<T>>> StRequest = RestClient.Execute<ServerRequest<List<T>>>(RestRequest);

            if (StRequest.StatusCode != HttpStatusCode.OK)
            {
                Msg = StRequest.StatusDescription;
                return new List<T>();
            }

            if (StRequest.Data == null)
            {
                Msg = "Erro ao processar pedido";
                return new List<T>();
            }
            else
            {
                // The server Message is copied before Dados is checked, so an empty result can
                // still carry the server's explanation.
                Msg = StRequest.Data.Message;

                if (StRequest.Data.Dados == null)
                {
                    return new List<T>();
                }
                else
                {
                    return StRequest.Data.Dados;
                }
            }
        }

        /// <summary>
        /// Método utilizado para obter os dados duma Tabela no BackOffice. Inclui mais detalhes no Retorno
        /// </summary>
        public APIResponse<T> GET_Geral<T>()
        {
            // Reads a single ServerRequest<T> rather than a list and passes the server's own
            // Success and Details through, so success here is whatever the server reports, even
            // with Dados null.
            string MSG = "";
            if (!Utils.TemDadosAcesso(DadosAcesso))
            {
                MSG = "Sem dados de acesso";
                // Missing access data is reported as BadRequest here, while both POST methods
                // report the same case as Unauthorized.
                return new APIResponse<T>(default(T), false, MSG, MSG, HttpStatusCode.BadRequest);
            }

            var RestClient = new RestClient(DadosAcesso.WsUrl);
            var RestRequest = new RestRequest(this.APIURL, Method.GET);

            RestClient.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            IRestResponse<ServerRequest<T>> StRequest = RestClient.Execute<ServerRequest<T>>(RestRequest);

            if (StRequest.StatusCode != HttpStatusCode.OK)
            {
                MSG = StRequest.StatusDescription;
                return new APIResponse<T>(default(T), false, MSG, MSG, StRequest.StatusCode);
            }

            if (StRequest.Data == null)
            {
                MSG = "Erro ao processar pedido";
                return new APIResponse<T>(default(T), false, MSG, MSG, StRequest.StatusCode);
            }
            else
            {
                MSG = StRequest.Data.Message;
                return new APIResponse<T>(StRequest.Data.Dados, StRequest.Data.Success, StRequest.Data.Message, StRequest.Data.Details, StRequest.StatusCode);
            }
        }

        /// <summary>
        /// Atualiza um Objecto do Tipo T na BackOffice
        /// Devolvido o Objecto do Tipo T vindo da BackOffice e toda a informação do processo
        /// </summary>
        public APIResponse<T> POST_Dados<T>(T Dados)
        {
            // Sends Dados serialized by Json.NET as the raw application/json body; on every
            // failure before a parsed reply the caller gets its own Dados back inside the
            // response.
            string MSG = "";

            if (!Utils.TemDadosAcesso(DadosAcesso))
            {
                MSG = "Sem dados de acesso";
                return new APIResponse<T>(Dados, false, MSG, MSG, HttpStatusCode.Unauthorized);
            }


            var DadosJson = JsonConvert.SerializeObject(Dados);

            var RestClient = new RestClient(DadosAcesso.WsUrl);
            var RestRequest = new RestRequest(this.APIURL, Method.POST);

            RestRequest.RequestFormat = DataFormat.Json;
            RestRequest.AddParameter("application/json", DadosJson, ParameterType.RequestBody);

            RestClient.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            IRestResponse<ServerRequest<T>> StRequest = RestClient.Execute<ServerRequest<T>>(RestRequest);

            if (StRequest.StatusCode != HttpStatusCode.OK)
            {
                MSG = StRequest.StatusDescription;
                return new APIResponse<T>(Dados, false, MSG, MSG, StRequest.StatusCode);
            }
            // Servidor não está devolver corretamente quando ocorre um erro no servidor
            if (StRequest.Data == null)
            {
                MSG = "Erro ao processar pedido";
                return new APIResponse<T>(Dados, false, MSG, MSG, StRequest.StatusCode);
            }
            else
            {
                MSG = StRequest.Data.Message;

                // Success is decided by whether Dados came back non-null, ignoring the envelope's
                // Success flag; Message fills both the message and the details slots.
                if (StRequest.Data.Dados == null)
                {
                    return new APIResponse<T>(StRequest.Data.Dados, false, MSG, MSG, StRequest.StatusCode);
                }
                else
                {
                    return new APIResponse<T>(StRequest.Data.Dados, true, MSG, MSG, StRequest.StatusCode);
                }
            }
        }

        /// <summary>
        /// Atualiza um Objecto do Tipo T na BackOffice
        /// Devolvido o Objecto do Tipo T vindo da BackOffice e toda a informação do processo
        /// </summary>
        public APIResponse<T> POST_DadosV1<T>(object DadosObjecto)
        {
            // Same flow as POST_Dados, but the body can be any object and the reply is read as T,
            // so request and response types may differ; failures carry default(T) since there is
            // no T to echo back.
            string MSG = "";

            if (!Utils.TemDadosAcesso(DadosAcesso))
            {
                MSG = "Sem dados de acesso";
                return new APIResponse<T>(default(T), false, MSG, MSG, HttpStatusCode.Unauthorized);
            }


            var DadosJson = JsonConvert.SerializeObject(DadosObjecto);

            var RestClient = new RestClient(DadosAcesso.WsUrl);
            var RestRequest = new RestRequest(this.APIURL, Method.POST);

            RestRequest.RequestFormat = DataFormat.Json;
            RestRequest.AddParameter("application/json", DadosJson, ParameterType.RequestBody);

            RestClient.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            IRestResponse<ServerRequest<T>> StRequest = RestClient.Execute<ServerRequest<T>>(RestRequest);

            if (StRequest.StatusCode != HttpStatusCode.OK)
            {
                MSG = StRequest.StatusDescription;
                return new APIResponse<T>(default(T), false, MSG, MSG, StRequest.StatusCode);
            }
            // Servidor não está devolver corretamente quando ocorre um erro no servidor
            if (StRequest.Data == null)
            {
                MSG = "Erro ao processar pedido";
                return new APIResponse<T>(default(T), false, MSG, MSG, StRequest.StatusCode);
            }
            else
            {
                MSG = StRequest.Data.Message;

                if (StRequest.Data.Dados == null)
                {
                    return new APIResponse<T>(StRequest.Data.Dados, false, MSG, MSG, StRequest.StatusCode);
                }
                else
                {
                    return new APIResponse<T>(StRequest.Data.Dados, true, MSG, MSG, StRequest.StatusCode);
                }
            }
        }
    }
}
