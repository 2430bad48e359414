/*
 * Wraps the remote documents web service at DadosAcesso.WsUrl and authenticates each direct
 * request with HTTP Basic, using the Nif and Secret from the access data. Lookup methods post a
 * JSON array of ids and unwrap the ServerRequest envelope. They turn HTTP or envelope failures
 * into an empty list plus a message, and missing access data into null. The print methods first
 * gather per-document IBAN, payment reference and fine rates from local services. They then send
 * the ids in groups and concatenate the results, stopping at the first failed group. The remaining
 * calls go through WsService.
 */
using Faturacao.ExternalServices.Domain;
using Faturacao.Helpers;
using Faturacao.ExternalServices.WebServiceFaturacao;
using RestSharp;
using RestSharp.Authenticators;
using Faturacao.DBASE;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;

namespace Faturacao.ExternalServices.WebServiceFaturacao
{
	public class WsFaturacaoDocumentosV3
	{
		/// <summary>
		/// Methods that check this with Utils.TemDadosAcesso return before building any request
		/// when it is rejected.
		/// </summary>
		private AcessoServico DadosAcesso;

		public WsFaturacaoDocumentosV3(AcessoServico DadosAcesso)
		{
			this.DadosAcesso = DadosAcesso;
		}

		/// <summary>
		/// Posts receipt ids to the settlement-lines route. It returns null only when access data
		/// is missing. A non-OK status, an unreadable body or a null Dados each give an empty list,
		/// so Msg is what tells failure apart from no lines. On success Msg carries the server's
		/// message.
		/// </summary>
		public List<LinhasLiquidacao> GetLinhasLiquidacoes(ref string Msg, List<string> LstIdsRecibo)
		{
			if (!Utils.TemDadosAcesso(DadosAcesso)) {
				Msg = "Sem dados de acesso";
				return null;
			}

			var client = new RestClient(DadosAcesso.WsUrl);

			var request = new RestRequest("api/Primavera/Documentosv4/LinhasLiquidacoes/recibos", Method.POST);
			string json = JsonConvert.SerializeObject(LstIdsRecibo);
			request.RequestFormat = DataFormat.Json;
			request.AddParameter("application/json", json, ParameterType.RequestBody);
			client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

			// Data is null when the body could not be mapped into the envelope, which the check
			// below treats as an error.
			var response = client.Execute<ServerRequest<List<LinhasLiquidacao>>>(request);
			if (response.StatusCode != System.Net.HttpStatusCode.OK) {
				Msg = response.StatusDescription;
				return new List<LinhasLiquidacao>();
			}

			
			if(response.Data == null)
			{ 
				// OCORREU UM ERRO QUE É DEVOLVIDO DENTRO DO OBJETO ServerRequest
				Msg = "Erro ao processar pedido";
				return new List<LinhasLiquidacao>();
			}
			
			Msg = response.Data.Message;
			if(response.Data.Dados == null) { return new List<LinhasLiquidacao>(); }
			return response.Data.Dados;
		}

		/// <summary>
		/// Same flow as GetLinhasLiquidacoes, but keyed by document ids on the documents route.
		/// </summary>
		public List<LinhasLiquidacao> GetLinhasLiquidacoesDocumento(ref string Msg, List<string> LstIdsDocs)
		{
			if (!Utils.TemDadosAcesso(DadosAcesso)) {
				Msg = "Sem dados de acesso";
				return null;
			}

			var client = new RestClient(DadosAcesso.WsUrl);

			var request = new RestRequest("api/Primavera/Documentosv4/LinhasLiquidacoes/documentos", Method.POST);
			string json = JsonConvert.SerializeObject(LstIdsDocs);
			request.RequestFormat = DataFormat.Json;
			request.AddParameter("application/json", json, ParameterType.RequestBody);
			client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

			var response = client.Execute<ServerRequest<List<LinhasLiquidacao>>>(request);
			if (response.StatusCode != System.Net.HttpStatusCode.OK) {
				Msg = response.StatusDescription;
				return new List<LinhasLiquidacao>();
			}

			if(response.Data == null)
			{ 
				// OCORREU UM ERRO QUE É DEVOLVIDO DENTRO DO OBJETO ServerRequest
				Msg = "Erro ao processar pedido";
				return new List<LinhasLiquidacao>();
			}

			Msg = response.Data.Message;
			if(response.Data.Dados == null) { return new List<LinhasLiquidacao>(); }
			return response.Data.Dados;
		}

		 /// <summary>
		 /// Same flow again, returning DocumentoRecibo entries for the given document ids.
		 /// </summary>
		 public List<DocumentoRecibo> GetLiquidacoesDocumento(ref string Msg, List<string> LstIdsDocs)
		{
			if (!Utils.TemDadosAcesso(DadosAcesso)) {
				Msg = "Sem dados de acesso";
				return null;
			}

			var client = new RestClient(DadosAcesso.WsUrl);

			var request = new RestRequest("api/Primavera/Documentosv4/Liquidacoes/documentos", Method.POST);
			string json = JsonConvert.SerializeObject(LstIdsDocs);
			request.RequestFormat = DataFormat.Json;
			request.AddParameter("application/json", json, ParameterType.RequestBody);
			client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

			var response = client.Execute<ServerRequest<List<DocumentoRecibo>>>(request);
			if (response.StatusCode != System.Net.HttpStatusCode.OK) {
				Msg = response.StatusDescription;
				return new List<DocumentoRecibo>();
			}

			if(response.Data == null)
			{ 
				// OCORREU UM ERRO QUE É DEVOLVIDO DENTRO DO OBJETO ServerRequest
				Msg = "Erro ao processar pedido";
				return new List<DocumentoRecibo>();
			}

			Msg = response.Data.Message;
			if(response.Data.Dados == null) { return new List<DocumentoRecibo>(); }
			return response.Data.Dados;
		}

		/// <summary>
		/// Returns each document's state, including Anulado. Msg is an out parameter here, so every
		/// path assigns it.
		/// </summary>
		public List<EstadoDocumento> GetDocsAnuladosOuTerminados(List<string> LstIdsDocs, out string Msg)
		{
			if (!Utils.TemDadosAcesso(DadosAcesso)) {
				Msg = "Sem dados de acesso";
				return null;
			}

			var client = new RestClient(DadosAcesso.WsUrl);

			var request = new RestRequest("api/Primavera/Documentosv4/EstadoDocumentos", Method.POST);
			request.RequestFormat = DataFormat.Json;
			string json = JsonConvert.SerializeObject(LstIdsDocs);
			request.AddParameter("application/json", json, ParameterType.RequestBody);
			client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

			var response = client.Execute<ServerRequest<List<EstadoDocumento>>>(request);
			if (response.StatusCode != System.Net.HttpStatusCode.OK) {
				Msg = response.StatusDescription;
				return new List<EstadoDocumento>();
			}

			if(response.Data == null)
			{ 
				// OCORREU UM ERRO QUE É DEVOLVIDO DENTRO DO OBJETO ServerRequest
				Msg = "Erro ao Processar Pedido";
				return new List<EstadoDocumento>();
			}

			Msg = response.Data.Message;
			if(response.Data.Dados == null) { return new List<EstadoDocumento>(); }
			return response.Data.Dados;
		}

		/// <summary>
		/// Resets MsgErro first, so a fully successful run leaves it empty. After a failed group
		/// MsgErro holds the error, while the result still carries the documents from earlier
		/// groups.
		/// </summary>
		public List<DadosDocumentoImpresso> ImprimirDocumentosVenda(List<string> LstIdsDocumento, bool A5, bool ComLogotipo, string IBAN, string connIdent, int IdVia, double taxaEuroMetical, ref string MsgErro)
		{
			MsgErro = "";

			if (!Utils.TemDadosAcesso(DadosAcesso)) {
				MsgErro = "Sem dados de acesso";
				return null;
			}

			//2021.08.11 - Se estiver ativo a gestão de IBAN dedicados por cliente IdCabecDoc_IBAM
			Dictionary<string, string> dicIdDocumento_IBAN = new Dictionary<string, string>();
			// With dedicated IBANs enabled, ids found in this map override the IBAN argument per
			// document. Other ids keep IBAN.
			if (DadosAcesso.UtilizaIBANdedicado)
			{ 
				Faturacao.Services.FaturacaoService svcFatura = new Faturacao.Services.FaturacaoService();
				dicIdDocumento_IBAN = svcFatura.GetDicIdDocumento_IBANDedicado(DadosAcesso, LstIdsDocumento);
			}


			var client = new RestClient(DadosAcesso.WsUrl);
			string controller = "api/Primavera/Documentosv4/Imprimir/Vendas";

			// Fine rates are sent only for this one Nif. For any other client both rates stay 0,
			// even though the fine table is still fetched.
			bool CliMultas = DadosAcesso.Nif == "600063500";
			var IFTHENPAYConfigAPI = new API.V2.IFTHENPAYConfigAPI (connIdent);
			var DadosIFTHENPAY = IFTHENPAYConfigAPI.Get ();
			var MultasService = new Services.MultasServices(connIdent);
			var TaxasMulta = MultasService.GetMultas();
			// The primary rate comes from the entry for days 11 to 30 and the secondary from the
			// entry starting at day 31. If either entry is missing, both rates stay 0.
			var TaxasMulta_Primaria = TaxasMulta.FirstOrDefault(x => x.DiaDe == 11 && x.DiaAte == 30);
			var TaxasMulta_Secundaria = TaxasMulta.FirstOrDefault(x => x.DiaDe == 31);
			decimal Taxa_Primaria = 0;
			decimal Taxa_Secundaria = 0;
			if (CliMultas && TaxasMulta_Primaria != null && TaxasMulta_Secundaria != null) {
				//Obter Taxas de Multa
				Taxa_Primaria = TaxasMulta_Primaria.Taxa;
				Taxa_Secundaria = TaxasMulta_Secundaria.Taxa;
			}
			//Passo as referências multibanco e entidade quando a configuração IFTHENPAY está ativa (Multas no Recibo)
			Dictionary<string, string> dicIdDocumento_ReferenciaMB = new Dictionary<string, string>();
			// References are looked up only when the payment configuration exists and is active. A
			// document with no entry then gets an empty reference but still the configured
			// Enidade.
			if (DadosIFTHENPAY != null && DadosIFTHENPAY.Ativo) {
				ReferenciasDocService referenciasDocService = new ReferenciasDocService();
				dicIdDocumento_ReferenciaMB = referenciasDocService.DaDicIdDocReferenciaMBDoDocumento(LstIdsDocumento);
			}


			// Each group returned for size 10 becomes one request.
			List<List<string>>  LstId_Segmentada = Utils.GetSplittedList(LstIdsDocumento, 10);

			List<DadosDocumentoImpresso> Resultado = new List<DadosDocumentoImpresso>();

			foreach (List<string> LstMax10Ids in LstId_Segmentada)
			{
				List<ParametroImpressao> PrmtImp = new List<ParametroImpressao>();
				foreach (string IdDoc in LstMax10Ids) {
					string ReferenciaMB = "";
					string Enidade = "";
					if (DadosIFTHENPAY != null && DadosIFTHENPAY.Ativo) {
						if (dicIdDocumento_ReferenciaMB.ContainsKey (IdDoc)) {
							ReferenciaMB = dicIdDocumento_ReferenciaMB [IdDoc];
						}
						Enidade = DadosIFTHENPAY.Enidade;
					}

					//2021.08.11 - Se estiver ativo a gestão de IBAN dedicados por cliente IdCabecDoc_IBAM
					string IBANDoc = IBAN;
					if (dicIdDocumento_IBAN.ContainsKey (IdDoc)) {
						IBANDoc = dicIdDocumento_IBAN [IdDoc];
					}

					PrmtImp.Add (new ParametroImpressao (IdDoc, Enidade, ReferenciaMB, Taxa_Primaria, Taxa_Secundaria, taxaEuroMetical, IdVia, A5, ComLogotipo, IBANDoc));
				}

				var request = new RestRequest(controller, Method.POST);
				request.RequestFormat = DataFormat.Json;
				string json = JsonConvert.SerializeObject(PrmtImp);
				request.AddParameter("application/json", json, ParameterType.RequestBody);
				// Reassigned on every group with the same credentials.
				client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

				var response = client.Execute<ServerRequest<List<DadosDocumentoImpresso>>>(request);
				if (response.StatusCode != System.Net.HttpStatusCode.OK) {
					MsgErro = response.StatusDescription;
					// Stops the remaining groups. Documents already added to Resultado are still
					// returned.
					break;
				}

				if (response.Data == null)
				{
					// OCORREU UM ERRO QUE É DEVOLVIDO DENTRO DO OBJETO ServerRequest
					MsgErro = "Erro ao Processar Pedido";
					break;
				}

				// A null Dados in an OK response adds nothing, and the loop goes on to the next
				// group.
				if (response.Data.Dados != null) { Resultado.AddRange(response.Data.Dados); }
			}

			return Resultado;
		}

		/// <summary>
		/// Imprime documentos de venda em zip
		/// </summary>
		public List<DadosDocumentoImpresso> ImprimirDocumentosVendaZip(List<string> LstIdsDocumento, bool A5, bool ComLogotipo, string IBAN, string connIdent, int IdVia, double taxaEuroMetical, ref string MsgErro)
		{
			// Builds the same per-document parameters as ImprimirDocumentosVenda. Here the route
			// replies with raw bytes, which are unzipped into JSON and deserialised into print
			// results per group.
			MsgErro = "";

			if (!Utils.TemDadosAcesso(DadosAcesso)) {
				MsgErro = "Sem dados de acesso";
				return null;
			}

			Dictionary<string, string> dicIdDocumento_IBAN = new Dictionary<string, string>();
			if (DadosAcesso.UtilizaIBANdedicado)
			{
				Faturacao.Services.FaturacaoService svcFatura = new Faturacao.Services.FaturacaoService();
				dicIdDocumento_IBAN = svcFatura.GetDicIdDocumento_IBANDedicado(DadosAcesso, LstIdsDocumento);
			}

			var client = new RestClient(DadosAcesso.WsUrl);
			string controller = "api/Primavera/Documentosv4/Imprimir/Vendas/zip";

			bool CliMultas = DadosAcesso.Nif == "600063500";
			var IFTHENPAYConfigAPI = new API.V2.IFTHENPAYConfigAPI (connIdent);
			var DadosIFTHENPAY = IFTHENPAYConfigAPI.Get ();
			var MultasService = new Services.MultasServices(connIdent);
			var TaxasMulta = MultasService.GetMultas();
			var TaxasMulta_Primaria = TaxasMulta.FirstOrDefault(x => x.DiaDe == 11 && x.DiaAte == 30);
			var TaxasMulta_Secundaria = TaxasMulta.FirstOrDefault(x => x.DiaDe == 31);
			decimal Taxa_Primaria = 0;
			decimal Taxa_Secundaria = 0;
			if (CliMultas && TaxasMulta_Primaria != null && TaxasMulta_Secundaria != null) {
				//Obter Taxas de Multa
				Taxa_Primaria = TaxasMulta_Primaria.Taxa;
				Taxa_Secundaria = TaxasMulta_Secundaria.Taxa;
			}
			//Passo as referências multibanco e entidade quando a configuração IFTHENPAY está ativa (Multas no Recibo)
			Dictionary<string, string> dicIdDocumento_ReferenciaMB = new Dictionary<string, string>();
			if (DadosIFTHENPAY != null && DadosIFTHENPAY.Ativo) {
				ReferenciasDocService referenciasDocService = new ReferenciasDocService();
				dicIdDocumento_ReferenciaMB = referenciasDocService.DaDicIdDocReferenciaMBDoDocumento(LstIdsDocumento);
			}


			List<List<string>>  LstId_Segmentada = Utils.GetSplittedList(LstIdsDocumento, 10);

			List<DadosDocumentoImpresso> Resultado = new List<DadosDocumentoImpresso>();

			foreach (List<string> LstMax10Ids in LstId_Segmentada)
			{
				List<ParametroImpressao> PrmtImp = new List<ParametroImpressao>();
				foreach (string IdDoc in LstMax10Ids) {
					string ReferenciaMB = "";
					string Enidade = "";
					if (DadosIFTHENPAY != null && DadosIFTHENPAY.Ativo) {
						if (dicIdDocumento_ReferenciaMB.ContainsKey (IdDoc)) {
							ReferenciaMB = dicIdDocumento_ReferenciaMB [IdDoc];
						}
						Enidade = DadosIFTHENPAY.Enidade;
					}

					string IBANDoc = IBAN;
					if (dicIdDocumento_IBAN.ContainsKey (IdDoc)) {
						IBANDoc = dicIdDocumento_IBAN [IdDoc];
					}

					PrmtImp.Add (new ParametroImpressao (IdDoc, Enidade, ReferenciaMB, Taxa_Primaria, Taxa_Secundaria, taxaEuroMetical, IdVia, A5, ComLogotipo, IBANDoc));
				}

				var request = new RestRequest(controller, Method.POST);
				request.RequestFormat = DataFormat.Json;
				string json = JsonConvert.SerializeObject(PrmtImp);
				request.AddParameter("application/json", json, ParameterType.RequestBody);
				client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

				// Read as a byte list rather than the ServerRequest envelope, so no server message
				// reaches MsgErro.
				var response = client.Execute<List<byte>>(request);
				if (response.StatusCode != System.Net.HttpStatusCode.OK) {
					MsgErro = response.StatusDescription;
					break;
				}

				if (response.Data == null)
				{
					MsgErro = "Erro ao Processar Pedido";
					break;
				}

				if (response.Data != null) 
				{
					// DECOMPRIMIR E DESERIALIZAR
					string JsonDecomprimido = Utils.Unzip(response.Data.ToArray());
					List<DadosDocumentoImpresso> LstImpressoes = JsonConvert.DeserializeObject<List<DadosDocumentoImpresso>>(JsonDecomprimido);
					Resultado.AddRange(LstImpressoes);
				}
			}

			return Resultado;
		}


		/// <summary>
		/// A true result means busy or unknown. Missing access data and any status other than OK or
		/// NotFound both return true with Msg set. NotFound returns false with Msg empty.
		/// </summary>
		public bool VerificarSeEstaAProcessarDocumentosVenda(ref string Msg)
		{
			Msg = "";

			if (!Utils.TemDadosAcesso(DadosAcesso)) {
				Msg = "Sem dados de acesso";
				return true;
			}

			var client = new RestClient(DadosAcesso.WsUrl);
			var request = new RestRequest("api/Primavera/Documentosv4/Verificar/Vendas/emprocesso", Method.GET);
			request.RequestFormat = DataFormat.Json;
			client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

			// 180000 ms is three minutes, set for this check only. The other methods keep the
			// client default.
			client.Timeout = 180000;

			var response = client.Execute<bool>(request);
			if (response.StatusCode == System.Net.HttpStatusCode.NotFound) {
				return false;
			}
			if (response.StatusCode != System.Net.HttpStatusCode.OK) {
				Msg = "Erro ao verificar a existência de processamento de documentos. Por favor tente mais tarde. Detalhes: " + response.StatusDescription + " (" + response.ResponseStatus + ")";
				return true;
			}

			// On OK this is the deserialised bool; a body that cannot be read as a bool yields the
			// default, false.
			return response.Data;
		}

		 /// <summary>
		 /// Makes no TemDadosAcesso check. It sends no entity, reference, rates or IBAN: each id
		 /// gets empty strings and zeros, plus the given IdVia, A5 and logo flags. IdVia defaults
		 /// to 1.
		 /// </summary>
		 public List<DadosDocumentoImpresso> ImprimirDocumentosRecibos(List<string> LstIdsDocumento, bool A5, bool ComLogotipo, ref string MsgErro, int IdVia = 1)
        {
			MsgErro = "";

            List<List<string>> LstId_Segmentada = Utils.GetSplittedList(LstIdsDocumento, 10);
            List<DadosDocumentoImpresso> Resultado = new List<DadosDocumentoImpresso>();

            foreach (List<string> LstMax10Ids in LstId_Segmentada)
            {
                List<ParametroImpressao> PrmtImp = new List<ParametroImpressao>();
                foreach (string IdDoc in LstMax10Ids)
                {
                    PrmtImp.Add(new ParametroImpressao(IdDoc, "", "", 0, 0, 0, IdVia, A5, ComLogotipo, ""));
                }


                // A new WsService is built per group, pointed at the receipts print route, and it
                // handles credentials itself.
                WsService wsService = new WsService(DadosAcesso, "api/Primavera/Documentosv4/Imprimir/Recibos");
                var response = wsService.POST_DadosV1<List<DadosDocumentoImpresso>>(PrmtImp);
                // A failed call aborts the remaining batches; results from earlier batches are
                // kept.
                if (!response.Success)
                {
                    MsgErro = "Erro ao Processar Pedido";
                    break;
                }


                // An OK response with null Dados adds nothing, and the next group is still sent.
                if (response.Dados != null) 
				{ 
					Resultado.AddRange(response.Dados); 
				}
            }

            return Resultado;
        }


        /// <summary>
        /// Posts the document type to the current-account types route and returns the WsService
        /// APIResponse unchanged. No access-data check is made here.
        /// </summary>
        public APIResponse<TipoDocNatureza> GravaTipoDocContaCorrente(TipoDocNatureza Dados) {
			WsService ws = new WsService(DadosAcesso, "api/Primavera/Documentosv4/editar/tiposDocumentoCC");
			return ws.POST_DadosV1<TipoDocNatureza>(Dados);
		}


	}
}
