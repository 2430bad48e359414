using Faturacao.ExternalServices.Domain;
using Faturacao.Helpers;
using RestSharp;
using RestSharp.Authenticators;
using System.Net;

namespace Faturacao.ExternalServices.WebServiceFaturacao
{
    /// <summary>
    /// REST client for products (articles) in the external accounting service, with HTTP Basic
    /// authentication from the access data.
    /// </summary>
    public class WsFaturacaoProdutos
    {
        private AcessoServico DadosAcesso;

        public WsFaturacaoProdutos(AcessoServico DadosAcesso)
        {
            this.DadosAcesso = DadosAcesso;
        }

        /// <summary>
        /// Creates or updates the article in the back office. False with the reason in erro when
        /// there are no access data, the status is not OK or the server reports a failure.
        /// </summary>
        public bool GuardarProduto(Artigos artigo, out string erro)
        {
            if (!Utils.TemDadosAcesso(DadosAcesso))
            {
                erro = "Sem dados de acesso";
                return false;
            }
            var client = new RestClient(DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/SetArtigo", Method.POST);
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            request.RequestFormat = DataFormat.Json;
            request.AddBody(artigo);
            IRestResponse<ServerRequest<Artigos>> response = client.Execute<ServerRequest<Artigos>>(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                erro = response.StatusDescription;
                return false;
            }

            if (response.Data == null)
            {
                erro = "Erro ao Processar Pedido";
                return false;
            }

            erro = response.Data.Message;
            return response.Data.Success;
        }
    }
}
