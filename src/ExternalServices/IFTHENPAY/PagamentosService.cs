using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using RestSharp;

namespace Faturacao.ExternalServices.IFTHENPAY
{
    /// <summary>
    /// Asks the payment provider's web service which Multibanco references were paid in a period.
    /// </summary>
    public static class PagamentosService
    {
        /// <summary>
        /// Address of the provider's payments service; by default the IFTHENPAY_URL environment variable.
        /// </summary>
        public static string Url { get; set; } = Environment.GetEnvironmentVariable("IFTHENPAY_URL");

        /// <summary>
        /// Payments of the entity and sub-entity between de and ate. On failure the list holds one
        /// element whose MensagemErro says why.
        /// </summary>
        public static List<PagamentoMB> GetPagamentos(string apiKey, string entidade, string subentidade, DateTime de, DateTime ate)
        {
            if (string.IsNullOrWhiteSpace(Url))
            {
                return Erro("Sem endereço do serviço de pagamentos");
            }
            var client = new RestClient(Url);
            var request = new RestRequest(Method.GET);
            request.AddQueryParameter("chavebackoffice", apiKey);
            request.AddQueryParameter("entidade", entidade);
            request.AddQueryParameter("subentidade", subentidade);
            request.AddQueryParameter("dtHrInicio", de.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture));
            request.AddQueryParameter("dtHrFim", ate.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture));
            var response = client.Execute<List<PagamentoMB>>(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                return Erro(response.ErrorMessage ?? response.StatusDescription);
            }
            if (response.Data == null)
            {
                return Erro("Erro ao Processar Pedido");
            }
            return response.Data;
        }

        private static List<PagamentoMB> Erro(string Mensagem)
        {
            return new List<PagamentoMB>() { new PagamentoMB() { MensagemErro = Mensagem } };
        }
    }
}
