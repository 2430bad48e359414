/*
 * Sends family and subfamily requests to a remote web service over REST and turns each reply into
 * a status message. Every method follows the same path: it checks the stored access data and
 * builds a fresh client on the service URL with basic authentication. It then runs one request and
 * reports a non-OK status, an unreadable body or the server's own message through Msg. Fetches
 * return the data list, deletes also return the message, and saves return nothing.
 */
using Faturacao.ExternalServices.Domain;
using Faturacao.Helpers;
using RestSharp;
using RestSharp.Authenticators;
using System.Collections.Generic;
using System.Net;

namespace Faturacao.ExternalServices.WebServiceFaturacao
{
    public class WsFamiliasService
    {
        /// <summary>
        /// Base URL and credentials used by every call; they are checked at the start of each call,
        /// not in the constructor.
        /// </summary>
        private AcessoServico DadosAcesso;

        public WsFamiliasService(AcessoServico DadosAcesso)
        {
            this.DadosAcesso = DadosAcesso;
        }

        public List<Faturacao.ExternalServices.Domain.Familias> GetFamilias(out string Msg)
        {
            // Stops before any network call when access data is missing, returning null with a
            // fixed message.
            if (!Utils.TemDadosAcesso(DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            // A new client per call keeps no state between requests.
            var client = new RestClient(DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Familias", Method.GET);
            // Basic authentication sends the Nif as user name and Secret as password.
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            request.RequestFormat = DataFormat.Json;
            IRestResponse<ServerRequest<List<Faturacao.ExternalServices.Domain.Familias>>> response = client.Execute<ServerRequest<List<Faturacao.ExternalServices.Domain.Familias>>>(request);
            // Any status other than 200 counts as failure, including other success codes, and a
            // call that got no response lands here too; Msg then carries the status description.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return null;
            }

            // Data is null when the body could not be read into the ServerRequest wrapper.
            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return null;
            }

            // The server's own message is passed back even on success.
            Msg = response.Data.Message;
            return response.Data.Dados;
        }

        /// <summary>
        /// Nota: A Interface para envio de informação de familias para a primavera é feito a partir do próprio Armazem no CreateArtigoNovo
        /// </summary>
        /// <param name="familia"></param>
        /// <param name="Msg"></param>
        public void SaveFamilias(Faturacao.ExternalServices.Domain.Familias familia, out string Msg)
        {
            if (!Utils.TemDadosAcesso(DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return;
            }
            var client = new RestClient(DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/SetFamilia", Method.POST);
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            request.RequestFormat = DataFormat.Json;
            // AddBody serializes according to RequestFormat, so the JSON format must be set before
            // this line.
            request.AddBody(familia);
            // Only the Message of the decoded reply is used; the family it carries is discarded.
            IRestResponse<ServerRequest<Faturacao.ExternalServices.Domain.Familias>> response = client.Execute<ServerRequest<Faturacao.ExternalServices.Domain.Familias>>(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return;
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return;
            }

            // Success and failure both end with only Msg set, so callers must inspect its text to
            // tell them apart.
            Msg = response.Data.Message;
        }

        /// <summary>
        /// Same flow as GetFamilias against the subfamilies endpoint.
        /// </summary>
        public List<SubFamilias> GetSubFamilias(out string Msg)
        {
            if (!Utils.TemDadosAcesso(DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/SubFamilias", Method.GET);
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            request.RequestFormat = DataFormat.Json;
            IRestResponse<ServerRequest<List<SubFamilias>>> response = client.Execute<ServerRequest<List<SubFamilias>>>(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return null;
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return null;
            }

            Msg = response.Data.Message;
            return response.Data.Dados;
        }

        /// <summary>
        /// Posts the subfamily as JSON and reports the result only through Msg, like SaveFamilias.
        /// </summary>
        public void SaveSubFamilias(SubFamilias subfamilia, out string Msg)
        {
            if (!Utils.TemDadosAcesso(DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return;
            }
            var client = new RestClient(DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/SetSubFamilia", Method.POST);
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            request.RequestFormat = DataFormat.Json;
            request.AddBody(subfamilia);
            IRestResponse<ServerRequest<SubFamilias>> response = client.Execute<ServerRequest<SubFamilias>>(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return;
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return;
            }

            Msg = response.Data.Message;
        }
        /// <summary>
        /// Returns the same text as Msg on every path except missing access data, where it returns
        /// null while Msg holds the message.
        /// </summary>
        public string ApagarSubFamilias(SubFamilias subfamilia, out string Msg)
        {
            if (!Utils.TemDadosAcesso(DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }
            var client = new RestClient(DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/ApagarSubFamilia", Method.POST);
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            request.RequestFormat = DataFormat.Json;
            request.AddBody(subfamilia);
            // The reply's payload is typed as a string, but only its Message is read.
            IRestResponse<ServerRequest<string>> response = client.Execute<ServerRequest<string>>(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return Msg;
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return Msg;
            }

            Msg = response.Data.Message;
            return Msg;
        }

        /// <summary>
        /// Mirrors ApagarSubFamilias for a family, with the same null return when access data is
        /// missing.
        /// </summary>
        public string ApagarFamilias(Faturacao.ExternalServices.Domain.Familias familia, out string Msg)
        {

            if (!Utils.TemDadosAcesso(DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }
            var client = new RestClient(DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/ApagarFamilia", Method.POST);
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            request.RequestFormat = DataFormat.Json;
            request.AddBody(familia);
            IRestResponse<ServerRequest<string>> response = client.Execute<ServerRequest<string>>(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return Msg;
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return Msg;
            }

            Msg = response.Data.Message;
            return Msg;
        }
    }
}
