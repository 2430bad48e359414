/*
 * Wraps the document endpoints of a remote invoicing web service. Each public method builds a
 * RestSharp request against DadosAcesso.WsUrl, authenticates with HTTP Basic using DadosAcesso.Nif
 * and DadosAcesso.Secret, runs it synchronously and unwraps a ServerRequest envelope into a value
 * plus a message. Creation, cancellation and lookup methods translate the caller's document-type
 * codes into server codes through DadosAcesso.GetTipoDocumentoPeloCodigo before sending, and
 * several write the caller's code back onto the documents they return. Printing methods return
 * byte arrays, and the list variants pass them to Utils.JuntarVariosPDFsNumSo to join them into
 * one result. A static, lock-guarded cache of pending values per document id is filled by
 * ValorPendente and emptied by CriaRecibo, AnularRecibo, EstornarRecibo and AnulaDoc.
 */
using Faturacao.DBASE;
using Faturacao.DBASE.Models;
using Faturacao.ExternalServices.Domain;
using Faturacao.API.V2;
using Faturacao.Helpers;
using Faturacao.Services;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using static System.Net.Mime.MediaTypeNames;

namespace Faturacao.ExternalServices.WebServiceFaturacao
{
    public class WsFaturacaoDocumentosV2
    {
        /// <summary>
        /// Access data used by every call on this instance. WsUrl is the base address of each new
        /// RestClient, Nif and Secret are the HTTP Basic credentials, and
        /// GetTipoDocumentoPeloCodigo and TipoDocsCC translate local document types into server
        /// codes. It is assigned only in the constructor.
        /// </summary>
        AcessoServico DadosAcesso;
        /// <summary>
        /// Returns true only when the given NIF equals the single literal compared here, and a null
        /// argument yields false. The result chooses the POST print route in ImprimirDocumentos and
        /// the GeraReferenciaMZ branch in CriaDocumento.
        /// </summary>
        bool ISMZ(string nif)
        {
            return nif == "600063500";
        }

        /// <summary>
        /// Stores the access data without validating it. Most methods check it per call through
        /// Utils.TemDadosAcesso, so an instance built with incomplete data still constructs, and
        /// those methods then return null or false with "Sem dados de acesso".
        /// </summary>
        public WsFaturacaoDocumentosV2(AcessoServico DadosAcesso)
        {
            this.DadosAcesso = DadosAcesso;
        }

        /// <summary>
        /// Overload that takes the id and the type code from the Documento and forwards every other
        /// argument, including the ref message, to the string-based overload. Doc must not be null,
        /// because its properties are read before any check.
        /// </summary>
        public byte[] ImprimirDocumentos(Documento Doc, bool A5, bool ComLogotipo, string IBAN,string cnnIdent,int IdVia,double taxaEuroMetical, ref string Msg)
        {
            return ImprimirDocumentos(Doc.IDdoc, Doc.TipoDocumento, A5, ComLogotipo, IBAN,cnnIdent, IdVia, taxaEuroMetical,  ref Msg);
        }

        /// <summary>
        /// Fetches the printable bytes of one document, with the type code choosing the route.
        /// Receipt types go to ImprimirRecibo, and FaturaRecibo and current-account types get their
        /// own GET paths. Every other type goes either to a POST print request, when ISMZ matches
        /// the access NIF, or to a GET on the id that may be redirected to a payment-reference
        /// path. On success Msg is "" on the POST route and the server message on the GET route.
        /// </summary>
        public byte[] ImprimirDocumentos(string idDocumento, string tipoDocumento, bool A5, bool ComLogotipo, string IBAN,string connIdent,int IdVia, double taxaEuroMetical, ref string Msg)
        {
            // Reset first because the caller may reuse the same variable across calls.
            // ImprimirListaDocumentosVenda passes one per document, and the receipt early return
            // never touches it again.
            Msg = "";
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            // With a dedicated IBAN per document, the caller's IBAN is replaced by the one the
            // local service maps to this id. If the id has no entry in the returned dictionary,
            // the IBAN passed in is kept.
            if (DadosAcesso.UtilizaIBANdedicado)
            {
                var service = new FaturacaoService();

                var dicIDS= service.GetDicIdDocumento_IBANDedicado(DadosAcesso,new List<string>() { idDocumento });
                if (dicIDS.ContainsKey(idDocumento))
                    IBAN = dicIDS[idDocumento];
            }

            // Type codes that print through the Pendentes path: the descriptions of the two
            // current-account movement types, the literals "RAD" and "VEC", and any configured
            // TipoDocsCC documents added just below. The list is only used with Contains, so
            // duplicates do not matter.
            List<string> LstTipoDocsCalcula = new List<string>() { Utils.GetEnumDescription(TipoDocumento.MovCreditoContaCorrenteRGC), Utils.GetEnumDescription(TipoDocumento.MovDebitoContaCorrenteFac), "RAD", "VEC" };

            // A null or empty TipoDocsCC leaves just the four fixed codes in the list.
            if (DadosAcesso.TipoDocsCC != null && DadosAcesso.TipoDocsCC.Count > 0)
            {
                var LstDoctTemp = DadosAcesso.TipoDocsCC.Select(x => x.Documento).ToList();
                LstTipoDocsCalcula.AddRange(LstDoctTemp);
            }

            // Receipt-like types leave here before any request is built. The IBAN, taxaEuroMetical
            // and connIdent play no part for them, and Msg stays "" even if the receipt fails to
            // print, because ImprimirRecibo reports no message.
            if (new string[] { Utils.GetEnumDescription(TipoDocumento.Recibo), Utils.GetEnumDescription(TipoDocumento.PagamentoAClientes),Utils.GetEnumDescription(TipoDocumento.RecebimentoClientes2) }.Contains(tipoDocumento))
            {
                return ImprimirRecibo(idDocumento, A5, ComLogotipo, IdVia);
            }

            // A fresh client is made for each call and nothing is reused between calls, so the
            // authenticator is set on it further down before Execute.
            var client = new RestClient(this.DadosAcesso.WsUrl);
            string uri = "api/Primavera/Documentosv2/";
            // The service takes the page-size flag as a number rather than a boolean: A5 true
            // sends 1 and false sends 0.
            var a5 = 0;
            if (A5)
                a5 = 1;

            // These values are gathered only for the POST print route. The shared GET further down
            // adds its own parameters and headers straight onto its request.
            Dictionary<string, string> headers = new Dictionary<string, string>();

            headers.Add("Via", IdVia.ToString());
            headers.Add("A5", a5.ToString());
            headers.Add("ComLogotipo", ComLogotipo.ToString());
            headers.Add("IBAN", IBAN);
            // FaturaRecibo is tested before the current-account list, so it takes this route even
            // if a configured TipoDocsCC entry had the same code. Example: id "X1" gives
            // "api/Primavera/Documentosv2/FaturaRecibo/X1/".
            if (tipoDocumento == Utils.GetEnumDescription(TipoDocumento.FaturaRecibo))
            {
                uri += "FaturaRecibo/" + idDocumento + "/";
            }
            else if (LstTipoDocsCalcula.Contains(tipoDocumento))
            {

                // Current-account documents use the Pendentes path. Example: id "X1" with type
                // "RAD" gives "api/Primavera/Documentosv2/Pendentes/X1/".
                uri += "Pendentes/" + idDocumento + "/";
            }
            else 
            {
                // The access NIF decides between the two branches below. A NIF equal to the
                // literal in ISMZ takes the POST print route with a JSON body. Any other NIF keeps
                // the GET on the id path, unless an active configuration and a stored reference
                // redirect it.
                var isMZ = ISMZ(DadosAcesso.Nif);
                var ifthenpayService = new Faturacao.API.V2.IFTHENPAYConfigAPI(connIdent);
                var ifthenpayConfigMoz = ifthenpayService.Get();
                // Default GET path for all other types, for example
                // "api/Primavera/Documentosv2/X1/" for id "X1". The else branch below either keeps
                // it or replaces it with the reference path.
                uri += idDocumento + "/";

                if (isMZ)
                {
                    // Reads the payment-reference information stored locally for this document.
                    // The generated reference and its two totals feed the print configuration, and
                    // when nothing is stored the reference stays "" and both values stay 0.
                    var svcMZ = new ReferenciasDocService();
                    var infoReferenciaMZ = svcMZ.DaInfoReferenciaMBDoDocumento(idDocumento);

                    // Replaces the id-based path entirely: on this route the document id travels
                    // inside the JSON body instead of the URL.
                    uri = "api/Primavera/Documentosv2/imprimir/";
                    
                    decimal value2 =0;
                    decimal value1 = 0;
                    string referencia1 = "";
                    if (infoReferenciaMZ != null)
                    {
                        // ValorTotalReferenciaGerada becomes valor1 and
                        // ValorTotalReferenciaGeradaAuxUm becomes valor2. Each nullable total is
                        // read only when it has a value, otherwise its 0 default is sent.
                        referencia1 = infoReferenciaMZ.ReferenciaGerada; ;

                        if (infoReferenciaMZ.ValorTotalReferenciaGerada != null)
                            value1 = infoReferenciaMZ.ValorTotalReferenciaGerada.Value;
                        if(infoReferenciaMZ.ValorTotalReferenciaGeradaAuxUm!=null)
                            value2 = infoReferenciaMZ.ValorTotalReferenciaGeradaAuxUm.Value;
                    }

                    // Body of the print request. The double rate is cast explicitly to decimal,
                    // which throws OverflowException for NaN, infinities or values outside
                    // decimal's range. referencia2 is always sent empty, and the A5 flag is turned
                    // back into a bool from the 1 or 0 computed above.
                    ConfigPrintHelper conf = new ConfigPrintHelper()
                    {
                        A5 = a5 == 1,
                        cambioeurometical = (decimal)taxaEuroMetical,
                        ComLogotipo = ComLogotipo,
                        IBAN = IBAN,
                        IDDoc = idDocumento,
                        referencia1 = referencia1,
                        referencia2 = "",
                        valor1 = value1,
                        valor2 = value2,
                        Via = IdVia
                    };

                    // Post returns null for any non-200 status, and otherwise the deserialized
                    // envelope, which may itself be null or carry null Dados. Both cases fall into
                    // the same generic message, and the server's own message is never copied to
                    // Msg on this route.
                    var resp = Post<ConfigPrintHelper>(conf, headers, uri);
                    if (resp == null || resp.Dados == null)
                    {
                        Msg = "Erro ao Processar Pedido";
                        return null;
                    }
                    return resp.Dados.ToArray();
                }
                else 
                {
                    // The default path is swapped for the reference path only when the
                    // configuration exists, is active, and a non-empty reference is stored for the
                    // document. In every other case the plain id path from above is used.
                    if (ifthenpayConfigMoz != null && ifthenpayConfigMoz.Ativo)
                    {
                        var svc = new ReferenciasDocService();
                        var referenciaMB = svc.DaReferenciaMBDoDocumento(idDocumento);
                        if (!string.IsNullOrEmpty(referenciaMB))
                        {
                            // Example: id "X1", ifthenpayConfigMoz.Enidade "E" and reference "R"
                            // give "api/Primavera/Documentosv2/ifthenpay/X1/E/R", with no trailing
                            // slash unlike the other GET paths.
                            uri = "api/Primavera/Documentosv2/ifthenpay/"+ idDocumento+"/"+ ifthenpayConfigMoz.Enidade+"/"+referenciaMB;
                        }
                    }
                }
                
            }
            {
                // Shared GET for every route that did not return above. Via and A5 go as request
                // parameters, which RestSharp puts in the query string on a GET. ComLogotipo and
                // IBAN travel as headers, and IBAN is whatever survived the dedicated-IBAN lookup.
                var request = new RestRequest(uri, Method.GET);
                request.AddParameter("Via", IdVia);
                request.AddParameter("A5", a5);
                request.AddHeader("ComLogotipo", ComLogotipo.ToString());
                request.AddHeader("IBAN", IBAN);

                request.RequestFormat = DataFormat.Json;

                client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
                // The body is expected as a ServerRequest envelope whose Dados is a list of bytes,
                // and it is copied into an array before being returned.
                var response = client.Execute<ServerRequest<List<byte>>>(request);

                // Any non-200 status returns null with the status description as Msg. This
                // includes 0, which RestSharp reports when no HTTP response arrived.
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
                else
                {
                    // The server message is passed on even when no bytes come back. A null result
                    // with a non-empty Msg therefore means the server answered but sent no
                    // content.
                    Msg = response.Data.Message;
                    if (response.Data.Dados != null)
                        return response.Data.Dados.ToArray();
                    else
                        return null;
                }
            }
        }

        /// <summary>
        /// POSTs the object as JSON to the given path and returns the raw envelope on HTTP 200, or
        /// null for any other status. The JSON uses default Newtonsoft settings, not the ISO date
        /// settings of the document-creation methods. Callers must check both the envelope and its
        /// Dados.
        /// </summary>
        private ServerRequest<List<byte>> Post<K>(K o, Dictionary<string, string> headers, string uri)
        {
            var client = new RestClient(this.DadosAcesso.WsUrl);


            var request = new RestRequest(uri, Method.POST);
            request.RequestFormat = DataFormat.Json;
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            // Serialized here and added as the raw request body, so RestSharp's own serializer is
            // bypassed and the JSON keys are the object's property names as written.
            string json = JsonConvert.SerializeObject(o);

            request.RequestFormat = DataFormat.Json;
            request.AddParameter("application/json", json, ParameterType.RequestBody);

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var response = client.Execute<ServerRequest<List<byte>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                return null;
            }

            return response.Data;
        }

        /// <summary>
        /// Overload that forwards the receipt's Id, with IdVia defaulting to 1 when omitted.
        /// </summary>
        public byte[] ImprimirRecibo(Recibos Rec, bool A5, bool ComLogotipo, int IdVia = 1)
        {
            return ImprimirRecibo(Rec.Id, A5, ComLogotipo, IdVia);
        }
        /// <summary>
        /// Prints one receipt through the Recibos GET path. Every failure returns null with no
        /// message to the caller: missing access data, a non-200 status, an empty envelope or null
        /// bytes. Callers cannot tell these cases apart, which is why ImprimirDocumentos leaves Msg
        /// empty for receipts.
        /// </summary>
        public byte[] ImprimirRecibo(string idDoc, bool A5, bool ComLogotipo, int IdVia = 1)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
                return null;

            var client = new RestClient(this.DadosAcesso.WsUrl);


            // The id is appended with no trailing slash, so id "R1" gives
            // "api/Primavera/Documentosv2/Recibos/R1". Via and A5 (as 1 or 0) follow as parameters
            // and ComLogotipo as a header. No IBAN is sent for receipts.
            var request = new RestRequest("api/Primavera/Documentosv2/Recibos/" + idDoc, Method.GET);
            var a5 = 0;
            if (A5)
                a5 = 1;
            request.AddParameter("Via", IdVia);
            request.AddParameter("A5", a5);
            
            request.AddHeader("ComLogotipo", ComLogotipo.ToString());

            request.RequestFormat = DataFormat.Json;

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var response = client.Execute<ServerRequest<List<byte>>>(request);


            if (response.StatusCode != HttpStatusCode.OK)
            {
                var msg = response.StatusDescription;
                return null;
            }

            if (response.Data == null)
            {
                return null;
            }
            else
            {
                var DocMSG = response.Data.Message;
                if (response.Data.Dados != null)
                    return response.Data.Dados.ToArray();
                else
                    return null;
            }
        }

        /// <summary>
        /// Creates a sale document on the server and returns it in an APIResponse whose Success
        /// starts false. It becomes true only after a 200 reply with a successful envelope and a
        /// document. The local type code forms the URL, while the JSON body carries the mapped
        /// server code. For invoice-like types a payment reference is generated afterwards, and
        /// that step cannot change the returned outcome, because Success is already set and its
        /// exceptions are caught.
        /// </summary>
        public APIResponse<Documento> CriaDocumento(Documento Doc, string conIdent, string utilizador)
        {
            APIResponse<Documento> result = new APIResponse<Documento>() { Success = false };

            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                result.Message = "Sem dados de acesso";
                return result;
            }

            // Literal codes checked below, together with the Fatura description, to decide which
            // created documents get a payment reference.
            string cTipoDoc_FaturaAdiantamento = "FAC";
            string cTipoDoc_FaturaNormal = "FAP";
            string tipoDoc = Doc.TipoDocumento;
            string cTipoDoc_AUL = Utils.GetEnumDescription(TipoDocumento.AutoLiquidacao); 
            string cTipoDoc_Fatura = Utils.GetEnumDescription(TipoDocumento.Fatura); 

            // Maps the caller's code to the server code. A null or blank mapping stops here with
            // Success false, before Doc is modified or any request is made.
            var tipoDocFinal = DadosAcesso.GetTipoDocumentoPeloCodigo(Doc.TipoDocumento);
            if (string.IsNullOrWhiteSpace(tipoDocFinal))
            {
                result.Message = "Erro ao Processar Pedido. Tipo de documento inválido";
                return result;
            }

            // Doc is mutated so the serialized body carries the server code. It is restored
            // as soon as the body is serialized.
            Doc.TipoDocumento = tipoDocFinal;

            var client = new RestClient(this.DadosAcesso.WsUrl);
            // tipoDoc is the caller's code captured before Doc was mutated, so the path keeps the
            // local code. Example: local code "T" gives "api/Primavera/Documentosv2/T".
            var request = new RestRequest("api/Primavera/Documentosv2/" + tipoDoc, Method.POST);

            // The server code for self-liquidation is sent as the tipoaul header on every
            // creation, whatever the document's own type, together with the user name.
            var tipoDocAUL = DadosAcesso.GetTipoDocumentoPeloCodigo(cTipoDoc_AUL);
            var cTipoDoc_FaturaRecibo = Utils.GetEnumDescription(TipoDocumento.FaturaRecibo);
            request.AddHeader("tipoaul", tipoDocAUL);
            request.AddHeader("utilizador", utilizador);

            request.RequestFormat = DataFormat.Json;

            // Dates are serialized in the ISO date format set here. The same setting is
            // used by the other JSON document bodies in this class.
            var settings = new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.IsoDateFormat
            };

            var d = JsonConvert.SerializeObject(Doc, settings);
            Doc.TipoDocumento = tipoDoc;
            request.AddParameter("application/json", d, ParameterType.RequestBody);

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            ServerRequest<Documento> responja = new ServerRequest<Documento>();

            // This is the only request in this class that sets an explicit timeout; every other
            // call runs with the client's default.
            client.Timeout = 300000;
            // um pedido devia demorar no maximo 5 minutos 
            // 30*10000 = 300 000
            var response = client.Execute<ServerRequest<Documento>>(request);

            // The HTTP status is copied before any check, so callers can read it on failure paths
            // too.
            result.StatusCode = response.StatusCode;

            if (response.StatusCode != HttpStatusCode.OK)
            {
                // Combines the status description with RestSharp's error text. A null ErrorMessage
                // concatenates as empty, giving for example "Not Found ()". A status of 0 means no
                // HTTP response was received, and it is reported to the caller as RequestTimeout.
                result.Message = response.StatusDescription + " (" + response.ErrorMessage + ")";
                if (response.StatusCode == 0)
                    result.StatusCode = HttpStatusCode.RequestTimeout;

                return result;
            }

            if (response.Data == null)
            {
                result.Message = "Erro ao Processar Pedido";
                return result;
            }

            // A 200 reply whose envelope reports Success false, or carries no document, is a
            // failure: the server message is passed on and Success stays false.
            if (!response.Data.Success || response.Data.Dados==null)
            {
                result.Message = response.Data.Message;
                return result;
            }

            if (response.Data.Dados != null)
            {
                // Gives the returned document the caller's code back. For a FaturaRecibo, the
                // attached DocLiquidacao gets the local AUL code cTipoDoc_AUL, not its mapped
                // form, so this line needs the server to return a non-null DocLiquidacao for that
                // type.
                response.Data.Dados.TipoDocumento = tipoDoc;
                if (tipoDoc == cTipoDoc_FaturaRecibo)
                {
                    response.Data.Dados.DocLiquidacao.TipoDocumento = cTipoDoc_AUL;
                }
            }

            result.Message = response.Data.Message;
            result.Dados = response.Data.Dados;
            result.Success = true;

            // Eligibility is tested on tipoDocFinal, the mapped server code, not on the local
            // tipoDoc. A local code whose mapping is the Fatura description, "FAP" or "FAC" gets a
            // reference, and any other mapping gets none.
            string[] lstTiposDocsReferenciaMB = { cTipoDoc_Fatura, cTipoDoc_FaturaNormal, cTipoDoc_FaturaAdiantamento };
            decimal taxaCambioEuroMetical = 0;

            // When ISMZ matches the access NIF, GeraReferenciaMZ runs with a rate of 0; otherwise
            // GeraReferencia runs. Both receive the created id, its number as text, the total cast
            // to decimal, the date, the series and the user. An exception from either is
            // discarded, and the already-filled successful result is still returned.
            try
            {
                if (lstTiposDocsReferenciaMB.Contains(tipoDocFinal))
                {
                    Documento docCriado = result.Dados;
                    if (ISMZ(DadosAcesso.Nif))
                        IFTHENHELPER.GeraReferenciaMZ(conIdent, docCriado.IDdoc, docCriado.Numero.ToString(), (decimal)docCriado.TotalDocumento, docCriado.DataDoc, docCriado.Serie, taxaCambioEuroMetical, utilizador);
                    else
                        IFTHENHELPER.GeraReferencia(conIdent, docCriado.IDdoc, docCriado.Numero.ToString(), (decimal)docCriado.TotalDocumento, docCriado.DataDoc, docCriado.Serie, utilizador);
                }
            }
            catch (Exception)
            {
            }

            return result;
        }
        /// <summary>
        /// Creates a current-account pending document. A code with no server mapping is still
        /// accepted when a configured TipoDocsCC entry has exactly that Documento code, and is
        /// rejected otherwise. Doc.TipoDocumento holds the server code while the body is built, and
        /// the caller's code is put back on every return path after the request.
        /// </summary>
        public Documento CriaPendente(Documento Doc, out string Msg)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }
            Msg = "";

            var tipoDoc = Doc.TipoDocumento;
            var tipoDocFinal = DadosAcesso.GetTipoDocumentoPeloCodigo(Doc.TipoDocumento);
            if (string.IsNullOrWhiteSpace(tipoDocFinal))
            {
                // The ?. operator makes a null TipoDocsCC give null, which counts as an invalid
                // type. When an entry matches, nat.Documento equals the original code, so that
                // code is sent unchanged.
                TipoDocNatureza nat = DadosAcesso.TipoDocsCC?.Find(x => x.Documento == Doc.TipoDocumento);
                if (nat == null)
                {
                    Msg = "Erro ao Processar Pedido. Tipo de documento inválido";
                    return null;
                }
                else
                    tipoDocFinal = nat.Documento;
            }
            // Mutated before serialization. Unlike CriaDocumento, the original code is restored
            // only after the response is handled, separately in each of the three return branches
            // below.
            Doc.TipoDocumento = tipoDocFinal;

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/Pendentes", Method.POST);

            request.RequestFormat = DataFormat.Json;

            // ISO date format, the same setting as CriaDocumento, so dates in the pending document
            // are sent in the same text form.
            var settings = new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.IsoDateFormat
            };

            var d = JsonConvert.SerializeObject(Doc, settings);
            request.AddParameter("application/json", d, ParameterType.RequestBody);

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            ServerRequest<Documento> responja = new ServerRequest<Documento>();
            var response = client.Execute<ServerRequest<Documento>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                Doc.TipoDocumento = tipoDoc;

                return null;
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                Doc.TipoDocumento = tipoDoc;

                return null;
            }
            else
            {
                // The server message is always passed on. A returned document gets the caller's
                // code back, and null Dados reaches the caller as a null result carrying that
                // message.
                Msg = response.Data.Message;
                if (response.Data.Dados != null)
                    response.Data.Dados.TipoDocumento = tipoDoc;
                Doc.TipoDocumento = tipoDoc;

                return response.Data.Dados;
            }
        }

        /// <summary>
        /// Creates a treasury document through the v4 endpoint. No type-code mapping or restoring
        /// happens here: Doc is serialized exactly as given, with ISO dates, and the returned
        /// document is passed back as the server sent it.
        /// </summary>
        public Documento CriaDocumentoTesouraria(Documento Doc, out string Msg)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }
            Msg = "";

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv4/DocumentosTesouraria", Method.POST);

            request.RequestFormat = DataFormat.Json;

            var settings = new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.IsoDateFormat
            };

            var d = JsonConvert.SerializeObject(Doc, settings);
            request.AddParameter("application/json", d, ParameterType.RequestBody);

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            ServerRequest<Documento> responja = new ServerRequest<Documento>();
            var response = client.Execute<ServerRequest<Documento>>(request);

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
            else
            {
                Msg = response.Data.Message;
                var dam = response.Data.Dados;

                return response.Data.Dados;
            }
        }

       

        /// <summary>
        /// Creates one receipt settling the documents in LstDoc. Payment mode, series, bank
        /// account, document date, user and the server codes for the receipt type and the two
        /// current-account movement types all travel as headers. The pending-value cache is cleared
        /// first, so the next non-forced ValorPendente call goes back to the server instead of
        /// returning values held from before this receipt.
        /// </summary>
        public Documento CriaRecibo(List<Documento> LstDoc, string ModoPag, string serie, TipoDocumento TipoDoc, out string Msg, string ContaBancaria,DateTime DataDocumento,string  utilizador)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }
            Msg = "";

            // A null payment mode becomes "", so the modopag header is sent with an empty value.
            if (ModoPag == null)
                ModoPag = "";

            LimpaValoresPendentes();

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/Recibos/", Method.POST);

            request.AddHeader("modopag", ModoPag);
            request.AddHeader("serie", serie);
            // Each header value is the mapped server code. The receipt type comes from the TipoDoc
            // enum's description, and the other two are the fixed current-account movement types.
            var tipoDocRE = DadosAcesso.GetTipoDocumentoPeloCodigo(Utils.GetEnumDescription(TipoDoc));
            var tipoDocFAT = DadosAcesso.GetTipoDocumentoPeloCodigo(Utils.GetEnumDescription(TipoDocumento.MovDebitoContaCorrenteFac));
            var tipoDocRGC= DadosAcesso.GetTipoDocumentoPeloCodigo(Utils.GetEnumDescription(TipoDocumento.MovCreditoContaCorrenteRGC));

            request.AddHeader("tipodoc", tipoDocRE);
            request.AddHeader("tipofac", tipoDocFAT);
            request.AddHeader("tiporgc", tipoDocRGC);
            request.AddHeader("Contabanc", ContaBancaria);
            // yyyyMMdd gives a four-digit year, a two-digit month and a two-digit day with no
            // separators; the other date headers in this class use the same format.
            request.AddHeader("datadoc", DataDocumento.ToString("yyyyMMdd")); 
            request.AddHeader("utilizador", utilizador); 
            request.RequestFormat = DataFormat.Json;
            // The list goes through RestSharp's AddBody and its configured serializer, not
            // JsonConvert with the ISO date settings used by the other document bodies here.
            request.AddBody(LstDoc);

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            ServerRequest<Documento> responja = new ServerRequest<Documento>();
            var response = client.Execute<ServerRequest<Documento>>(request);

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
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados != null)
                    response.Data.Dados.TipoDocumento = Utils.GetEnumDescription(TipoDoc);
                return response.Data.Dados;
            }
        }

        /// <summary>
        /// Exports a SAFT file for a date range and returns its bytes and a file name. The name is
        /// "SAFT" + Nif + "_" + start + "-" + end + ".xml", with both dates as yyyyMMdd. With
        /// saftRecibos the prefix becomes "SAFT_RECIBOS" and the receipts export path is used.
        /// NomeFicheiro is "" only when access data is missing.
        /// </summary>
        public byte[] CriarSAFT(DateTime DataInicial,DateTime DataFinal,int Tipo,out string Msg,out string NomeFicheiro, bool saftRecibos)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                NomeFicheiro = "";
                Msg = "Sem dados de acesso";
                return null;
            }
            Msg = "";

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var saftUrl = "api/Primavera/Documentosv2/exp/saft";
            // The name is built before the request, so it is filled in even when the export then
            // fails and null is returned.
            NomeFicheiro = "SAFT" + DadosAcesso.Nif + "_" + DataInicial.ToString("yyyyMMdd") + "-" + DataFinal.ToString("yyyyMMdd") + ".xml";
            if (saftRecibos)
            {
                NomeFicheiro = "SAFT_RECIBOS" + DadosAcesso.Nif + "_" + DataInicial.ToString("yyyyMMdd") + "-" + DataFinal.ToString("yyyyMMdd") + ".xml";
                saftUrl = "api/Primavera/Documentosv2/exp/saftrecibos";
            }

            var request = new RestRequest(saftUrl, Method.GET);
            request.RequestFormat = DataFormat.Json;
            // Tipo, di and df are request parameters, which RestSharp places in the query string
            // on a GET. The DateTime values go in RestSharp's default text form, not as yyyyMMdd.
            request.AddParameter("tipo", Tipo);
            request.AddParameter("di", DataInicial);
            request.AddParameter("df", DataFinal);
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var response = client.Execute<ServerRequest<List<byte>>>(request);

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
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados != null)
                    return response.Data.Dados.ToArray();
                else
                    return null;
            }
        }

        /// <summary>
        /// Asks the server about a batch of request GUIDs, sent as a JSON array with default
        /// settings. Every failure returns null with no message. When Mocambique is true, the
        /// returned type codes are rewritten before they are returned.
        /// </summary>
        public List<DocRequestInfo> VerificarPedidos(List<GuidPedidos> ListaGuids,bool Mocambique)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/verificar", Method.POST);
            request.RequestFormat = DataFormat.Json;
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var dataString = JsonConvert.SerializeObject(ListaGuids);
            request.AddParameter("application/json", dataString, ParameterType.RequestBody);
            var response = client.Execute<ServerRequest<List<DocRequestInfo>>>(request);


            if (response.StatusCode != HttpStatusCode.OK)
            {
                var msg = response.StatusDescription;
                return null;
            }

            if (response.Data == null)
            {
                return null;
            }
            else
            {
                var DocMSG = response.Data.Message;
                if (response.Data.Dados != null)
                {
                    if (Mocambique)
                    {
                        foreach (var item in response.Data.Dados)
                        {
                            // Rewrites "FAP" and "FAC" to "FA", "NCR" to "NC" and "FAR" to "FR",
                            // and leaves every other code as it is. The checks run in order on the
                            // same item, and no output code matches a later input, so each item
                            // changes at most once.
                            if (item.TipoDoc == "FAP" || item.TipoDoc == "FAC")
                                item.TipoDoc = "FA";
                            if (item.TipoDoc == "NCR")
                                item.TipoDoc = "NC";
                            if (item.TipoDoc == "FAR")
                                item.TipoDoc = "FR";
                        }
                    }
                    return response.Data.Dados;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Prints each document in list order through ImprimirDocumentos and joins the resulting
        /// streams into one byte array. Documents that fail to print are skipped and their messages
        /// discarded. The method returns null only when nothing printed, which includes an empty
        /// input list.
        /// </summary>
        public byte[] ImprimirListaDocumentosVenda(List<Documento> LstDocs, int IdVia, bool A5, bool ComLogotipo,string IBAN,string cnnIdent,double txaEuroMetical)
        {
           
            List<Stream> lstMS = new List<Stream>();
            foreach (Documento doc in LstDocs)
            {
                // A fresh message variable for each document, because ImprimirDocumentos takes it
                // by ref and resets it anyway.
                string Msg="";
                var DocAsBytes = ImprimirDocumentos(doc, A5, ComLogotipo, IBAN, cnnIdent, IdVia, txaEuroMetical, ref Msg);

                if (DocAsBytes != null)
                {
                    var msDoc = new MemoryStream(DocAsBytes);
                    lstMS.Add(msDoc);
                }

            }

            if (lstMS.Count > 0)
            {
                return Utils.JuntarVariosPDFsNumSo(lstMS);
            }

            return null;

        }

        /// <summary>
        /// Same join for receipts through ImprimirRecibo. Since that method reports no messages,
        /// receipts that fail are simply left out of the joined result.
        /// </summary>
        public byte[] ImprimirListaDocumentosRecibo(List<Recibos> LstDocs, int IdVia, bool A5, bool ComLogotipo)
        {

            List<Stream> lstMS = new List<Stream>();
            foreach (Recibos doc in LstDocs)
            {

                var DocAsBytes = ImprimirRecibo(doc, A5, ComLogotipo, IdVia);

                if (DocAsBytes != null)
                {
                    var msDoc = new MemoryStream(DocAsBytes);
                    lstMS.Add(msDoc);
                }

            }

            if (lstMS.Count > 0)
            {
                return Utils.JuntarVariosPDFsNumSo(lstMS);
            }

            return null;

        }

        /// <summary>
        /// Posts a liquidation document with ISO dates to the AUL/FR recovery endpoint and returns
        /// the server's DocumentoLiquidacao. No type-code mapping is applied, and the server
        /// message ends up in Msg.
        /// </summary>
        public DocumentoLiquidacao RecuperaAUL_FaturaRecibo(DocumentoLiquidacao Doc, out string Msg)
        {
            Msg = "";
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/recuperar/AUL/FR", Method.POST);
            request.RequestFormat = DataFormat.Json;

            var settings = new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.IsoDateFormat
            };

            var d = JsonConvert.SerializeObject(Doc, settings);
            request.AddParameter("application/json", d, ParameterType.RequestBody);

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var response = client.Execute<ServerRequest<DocumentoLiquidacao>>(request);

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
            else
            {
                Msg = response.Data.Message;
                return response.Data.Dados;
            }
        }

        /// <summary>
        /// Loads one document by type, series and number. Example: a local code mapped to "S",
        /// series "A" and number 7 give "api/Primavera/Documentosv2/Dados/S/A/7". A code with no
        /// mapping stops before any request, and the returned document carries the caller's code
        /// CodTipoDoc.
        /// </summary>
        public Documento GetDadosDocumento(string CodTipoDoc,string Serie,int Numero,out string Msg)
        {
            Msg = "";
            var tipoDocFinal = DadosAcesso.GetTipoDocumentoPeloCodigo(CodTipoDoc);

            if (string.IsNullOrWhiteSpace(tipoDocFinal))
            {
                Msg = "Erro ao Processar Pedido. Tipo de documento inválido";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);

            var request = new RestRequest("api/Primavera/Documentosv2/Dados/" + tipoDocFinal + "/" + Serie + "/" + Numero, Method.GET);
            request.RequestFormat = DataFormat.Json;

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var response = client.Execute<ServerRequest<Documento>>(request);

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
            else
            {
                Msg = response.Data.Message;

                if (response.Data.Dados != null)
                    response.Data.Dados.TipoDocumento = CodTipoDoc;
                return response.Data.Dados;
            }
        }

        /// <summary>
        /// Current-account statement for one NIF between two dates. The NIF goes as a parameter and
        /// the dates as yyyyMMdd headers. Each returned line then gets its ReferenciaMB from a
        /// local ReferenciasDocService lookup, one lookup per line, so the cost grows with the
        /// number of lines.
        /// </summary>
        public List<ExtratoDocumentosContaCorrente> GetExtratoDocumentosContaCorrente(string NIF, DateTime DataInicio, DateTime DataFim, out string Msg)
        {
            Msg = "";
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/ExtratoCC", Method.GET);
            request.RequestFormat = DataFormat.Json;
            request.AddParameter("NIF", NIF);
            request.AddHeader("datainicio", DataInicio.ToString("yyyyMMdd"));
            request.AddHeader("datafim", DataFim.ToString("yyyyMMdd"));
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var response = client.Execute<ServerRequest<List<ExtratoDocumentosContaCorrente>>>(request);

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
            else
            {
                Msg = response.Data.Message;

                if (response.Data.Dados != null)
                {
                    foreach (var item in response.Data.Dados)
                    {
                        var iddoc = item.IdDoc;
                        
                        var serv = new ReferenciasDocService();
                        var referenciaMB=  serv.DaReferenciaMBDoDocumento(iddoc);

                        item.ReferenciaMB = referenciaMB;
                       
                    }
                }

                return response.Data.Dados;
            }
        }

        /// <summary>
        /// Cancels a receipt using the same mutate-and-restore pattern as CriaPendente: the server
        /// code goes into the ISO-dated body, and the caller's code is restored on each return path
        /// after the request. The result is the envelope's Success flag, and its message goes to
        /// Msg. The pending-value cache is cleared after the type is validated and before the
        /// request.
        /// </summary>
        public bool AnularRecibo(DocumentoLiquidacao Doc, out string Msg)
        {
            Msg = "";
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return false;
            }

            var tipoDoc = Doc.TipoDocumento;
            var tipoDocFinal = DadosAcesso.GetTipoDocumentoPeloCodigo(Doc.TipoDocumento);

            if (string.IsNullOrWhiteSpace(tipoDocFinal))
            {
                Msg = "Erro ao Processar Pedido. Tipo de documento inválido";
                return false;
            }

            LimpaValoresPendentes();

            Doc.TipoDocumento = tipoDocFinal;

            var client = new RestClient(this.DadosAcesso.WsUrl);

            var uri = "api/Primavera/Documentosv2/Recibos/Anular";


            var request = new RestRequest(uri, Method.POST);
            request.RequestFormat = DataFormat.Json;

            var settings = new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.IsoDateFormat
            };

            var d = JsonConvert.SerializeObject(Doc, settings);
            request.AddParameter("application/json", d, ParameterType.RequestBody);

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            ServerRequest<string> responja = new ServerRequest<string>();
            var response = client.Execute<ServerRequest<string>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                Doc.TipoDocumento = tipoDoc;
                return false;
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                Doc.TipoDocumento = tipoDoc;
                return false;
            }

            Doc.TipoDocumento = tipoDoc;
            Msg = response.Data.Message;
            return response.Data.Success;
        }

        /// <summary>
        /// Reverses a receipt by delegating the POST to WsService.POST_DadosV1, which handles the
        /// request and wraps its result. Before that, the method only clears the pending-value
        /// cache; it does no access-data check and no type mapping.
        /// </summary>
        public APIResponse<Documento> EstornarRecibo(DocumentoLiquidacao Doc)
        {

            LimpaValoresPendentes();

            var uri = "api/Primavera/Documentosv2/Recibos/estornar";
            var request = new RestRequest(uri, Method.POST);
            WsService _WS = new WsService(DadosAcesso, uri);
            return _WS.POST_DadosV1<Documento>(Doc);
        }

        /// <summary>
        /// Cancels a document by id. The id goes as a header, along with empty Observacoes and
        /// Motivo headers, and no body is sent. Success needs HTTP 200, a non-null envelope and
        /// Success true, and Msg carries the server message whether the result is true or false.
        /// The pending-value cache is cleared before the request.
        /// </summary>
        public bool AnulaDoc(string _idDoc, out string Msg)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return false;
            }

            LimpaValoresPendentes();

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/Documentos/Anula", Method.POST);
            request.RequestFormat = DataFormat.Json;

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            request.AddHeader("IdDoc", _idDoc);
            request.AddHeader("Observacoes", "");
            request.AddHeader("Motivo", "");

            var response = client.Execute<ServerRequest<string>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return false;
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return false;
            }

            if (!response.Data.Success)
            {
                Msg = response.Data.Message;
                return false;
            }

            Msg = response.Data.Message;
            return true;
        }

        /// <summary>
        /// Same request shape and result rules as AnulaDoc, on the AnulaNotaLancamento endpoint.
        /// This method leaves the pending-value cache as it is.
        /// </summary>
        public bool AnulaNotaLancamento(string _idDoc, out string Msg)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return false;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/Documentos/AnulaNotaLancamento", Method.POST);
            request.RequestFormat = DataFormat.Json;

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            request.AddHeader("IdDoc", _idDoc);
            request.AddHeader("Observacoes", "");
            request.AddHeader("Motivo", "");

            var response = client.Execute<ServerRequest<string>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return false;
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return false;
            }

            if (!response.Data.Success)
            {
                Msg = response.Data.Message;
                return false;
            }

            Msg = response.Data.Message;
            return true;
        }

        /// <summary>
        /// Pending document lines for every entity. The server codes for the two current-account
        /// movement types and the Fatura type go as the tipofac, tiporgc and tipofa headers. Null
        /// means missing access data or a non-200 status, while an empty list means the server
        /// answered without data.
        /// </summary>
        public List<LinhaPendentes> GetLinhasPendentes(out string Msg)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/Pendentes/LinhasDocPendentes", Method.GET);

            var tipoDocFAT = DadosAcesso.GetTipoDocumentoPeloCodigo(Utils.GetEnumDescription(TipoDocumento.MovDebitoContaCorrenteFac));
            var tipoDocRGC = DadosAcesso.GetTipoDocumentoPeloCodigo(Utils.GetEnumDescription(TipoDocumento.MovCreditoContaCorrenteRGC));
            var tipoDocFA = DadosAcesso.GetTipoDocumentoPeloCodigo(Utils.GetEnumDescription(TipoDocumento.Fatura));

            request.AddHeader("tipofac", tipoDocFAT);
            request.AddHeader("tiporgc", tipoDocRGC);
            request.AddHeader("tipofa", tipoDocFA);
            request.RequestFormat = DataFormat.Json;

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var response = client.Execute<ServerRequest<List<LinhaPendentes>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return null;
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return new List<LinhaPendentes>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<LinhaPendentes>();
                else 
                    return response.Data.Dados;
            }
            
        }

        /// <summary>
        /// Same as the overload above, filtered by appending Nif to the path as given. Example: Nif
        /// "N" gives "api/Primavera/Documentosv2/Pendentes/LinhasDocPendentes/N".
        /// </summary>
        public List<LinhaPendentes> GetLinhasPendentes(string Nif,out string Msg)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/Pendentes/LinhasDocPendentes/" + Nif, Method.GET);
            var tipoDocFAT = DadosAcesso.GetTipoDocumentoPeloCodigo(Utils.GetEnumDescription(TipoDocumento.MovDebitoContaCorrenteFac));
            var tipoDocRGC = DadosAcesso.GetTipoDocumentoPeloCodigo(Utils.GetEnumDescription(TipoDocumento.MovCreditoContaCorrenteRGC));
            var tipoDocFA = DadosAcesso.GetTipoDocumentoPeloCodigo(Utils.GetEnumDescription(TipoDocumento.Fatura));
            request.AddHeader("tipofa", tipoDocFA);
            request.AddHeader("tipofac", tipoDocFAT);
            request.AddHeader("tiporgc", tipoDocRGC);
            request.RequestFormat = DataFormat.Json;

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var response = client.Execute<ServerRequest<List<LinhaPendentes>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return null;
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return new List<LinhaPendentes>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<LinhaPendentes>();
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// Asks the server for the type code of one document id. A null or blank id returns "" at
        /// once, with no request and no access-data check. Every failure also returns "", so only
        /// Msg tells an error apart from an empty answer.
        /// </summary>
        public string GetDcIdDocTipoDOC(string IdDoc,out string Msg)
        {
            if (string.IsNullOrWhiteSpace(IdDoc))
            {
                Msg = "";
                return "";
            }
               

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/TipoDoc/"+IdDoc, Method.GET);
            request.RequestFormat = DataFormat.Json;

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var response = client.Execute<ServerRequest<string>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return "";
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return "";
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return "";
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// Fetches the TipoDoc dictionary from the server. Null is returned only when access data
        /// is missing; every other failure gives an empty dictionary, with the reason in Msg.
        /// </summary>
        public Dictionary<string,string> GetDcIdDocTipoDOC(out string Msg)
        {
            if(!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/TipoDoc", Method.GET);
            request.RequestFormat = DataFormat.Json;

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var response = client.Execute<ServerRequest<Dictionary<string, string>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return new Dictionary<string, string>();
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return new Dictionary<string, string>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new Dictionary<string, string>();
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// Sales series list. Null only for missing access data; HTTP errors, a missing envelope or
        /// null data all give an empty list.
        /// </summary>
        public List<SeriesDocs> GetSeriesTipoDOC(out string Msg)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/Series/Lista", Method.GET);
            request.RequestFormat = DataFormat.Json;

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var response = client.Execute<ServerRequest<List<SeriesDocs>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return new List<SeriesDocs>();
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return new List<SeriesDocs>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<SeriesDocs>();
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// Same rules as GetSeriesTipoDOC, but for the receipts series endpoint.
        /// </summary>
        public List<SeriesDocs> GetSeriesTipoDOCRE(out string Msg)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/SeriesRecibos/Lista", Method.GET);
            request.RequestFormat = DataFormat.Json;

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var response = client.Execute<ServerRequest<List<SeriesDocs>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return new List<SeriesDocs>();
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return new List<SeriesDocs>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<SeriesDocs>();
                else
                    return response.Data.Dados;
            }
        }


        /// <summary>
        /// Receipt lines without values for a date range, with the dates as yyyyMMdd headers. A
        /// non-200 status returns null, while a missing envelope or missing data returns an empty
        /// list.
        /// </summary>
        public List<LinhasLiq> GetLinhasRecibosSemValores(DateTime DataInicio,DateTime DataFim,out string Msg)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/Recibos/LinhasSemValores", Method.GET);
            request.RequestFormat = DataFormat.Json;

            request.AddHeader("datainicio", DataInicio.ToString("yyyyMMdd"));
            request.AddHeader("datafim", DataFim.ToString("yyyyMMdd"));

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var response = client.Execute<ServerRequest<List<LinhasLiq>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return null;
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return new List<LinhasLiq>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<LinhasLiq>();
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// Document lines for a date range, with the same header format and the same null or empty
        /// rules as GetLinhasRecibosSemValores.
        /// </summary>
        public List<LinhaPendentes> GetLinhasDocumentos(DateTime DataInicio, DateTime DataFim, out string Msg)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/LinhasDocumentos", Method.GET);
            request.RequestFormat = DataFormat.Json;

            request.AddHeader("datainicio", DataInicio.ToString("yyyyMMdd"));
            request.AddHeader("datafim", DataFim.ToString("yyyyMMdd"));

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var response = client.Execute<ServerRequest<List<LinhaPendentes>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return null;
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return new List<LinhaPendentes>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<LinhaPendentes>();
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// Lines for a given set of document ids, posted as the body through
        /// WsService.POST_DadosV1, which builds the request and wraps the result in an APIResponse.
        /// </summary>
        public APIResponse<List<LinhaPendentes>> GetLinhasDocumentos(List<string> LstIdsDoc)
        {
            WsService _WS = new WsService(DadosAcesso, "api/Primavera/Documentosv2/LinhasDocumentos/idsdoc/");
            return _WS.POST_DadosV1<List<LinhaPendentes>>(LstIdsDoc);
        }

        /// <summary>
        /// Last document date per series for the given type. The type adds a path suffix:
        /// FaturaRecibo "/FR", Fatura "/FA", NotaDeCredito "/NC" and FaturaProForma "/FP". Any
        /// other type posts to the bare path. The series list goes as JSON with default settings.
        /// </summary>
        public List<DataUltimoDocumento> DaUltimaDataDocumento(out string Msg, List<DocSerie> docsSeries, TipoDocumento TP)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            string urlNovaMetodo = "api/Primavera/Documentosv2/DataUtltimodocumentoPorSerie";

            if (TP == TipoDocumento.FaturaRecibo)
                urlNovaMetodo += "/FR";

            if (TP == TipoDocumento.Fatura)
                urlNovaMetodo += "/FA";

            if (TP == TipoDocumento.NotaDeCredito)
                urlNovaMetodo += "/NC";

            if (TP == TipoDocumento.FaturaProForma)
                urlNovaMetodo += "/FP";

            string jsonString = JsonConvert.SerializeObject(docsSeries);

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest(urlNovaMetodo, Method.POST);
            
            request.RequestFormat = DataFormat.Json;
            request.AddParameter("application/json", jsonString, ParameterType.RequestBody);

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var response = client.Execute<ServerRequest<List<DataUltimoDocumento>>>(request);

            // Success needs all three conditions at once. Any failure, including an HTTP error,
            // gives the generic message and an empty list, so the status description is not passed
            // on.
            if (response.StatusCode == HttpStatusCode.OK 
                && response.Data != null 
                && response.Data.Dados != null)
            {
                Msg = response.Data.Message;
                return response.Data.Dados;
            }

            Msg = "Erro ao Processar Pedido";
            return new List<DataUltimoDocumento>();
        }

        /// <summary>
        /// Document-state list. Null only for missing access data; every other failure gives an
        /// empty list with the reason in Msg.
        /// </summary>
        public List<EstadoDocumento> GetDocsAnuladosOuTerminados(out string Msg)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/EstadoDocumentos", Method.GET);
            request.RequestFormat = DataFormat.Json;

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var response = client.Execute<ServerRequest<List<EstadoDocumento>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return new List<EstadoDocumento>();
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return new List<EstadoDocumento>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<EstadoDocumento>();
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// Document-nature list, with the same null or empty rules. CriaPendente and
        /// ImprimirDocumentos read entries of this type from DadosAcesso.TipoDocsCC.
        /// </summary>
        public List<TipoDocNatureza> GetNaturezaDocs(out string Msg)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/TipoDocNatureza", Method.GET);
            request.RequestFormat = DataFormat.Json;

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var response = client.Execute<ServerRequest<List<TipoDocNatureza>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return new List<TipoDocNatureza>();
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return new List<TipoDocNatureza>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<TipoDocNatureza>();
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// CAE codes as plain strings, with the same null or empty rules as the other list lookups.
        /// </summary>
        public List<string> GetCAE(out string Msg)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/CAE", Method.GET);
            request.RequestFormat = DataFormat.Json;

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var response = client.Execute<ServerRequest<List<string>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return new List<string>();
            }

            if (response.Data == null)
            {
                Msg = "Erro ao Processar Pedido";
                return new List<string>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<string>();
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// Cache of pending values keyed by document id. Being static, it is shared by every
        /// instance in the process, whatever access data each one holds, and its keys carry only
        /// the id. Null means not built yet; ValorPendente creates it when first needed.
        /// </summary>
        private static Dictionary<string, ValorPendente> DicIdDocValorPendente;
        /// <summary>
        /// Lock object guarding every read and write of the cache; both LimpaValoresPendentes and
        /// ValorPendente take it.
        /// </summary>
        private static readonly object SemaforoValorPendente = new object();

        /// <summary>
        /// Empties the cache and drops it under the lock, so the next non-forced ValorPendente call
        /// starts from a new empty dictionary and fetches every id from the server. When the cache
        /// is already null, it does nothing.
        /// </summary>
        static void LimpaValoresPendentes()
        {
            lock (SemaforoValorPendente)
            {
                if (DicIdDocValorPendente != null)
                {
                    DicIdDocValorPendente.Clear();
                    DicIdDocValorPendente = null;
                }
            }
        }

        /// <summary>
        /// Pending values for a set of ids, served partly from the cache. Example: Ids
        /// ["A","B","A"] with "A" cached become ["A","B"], only ["B"] is posted, and the result is
        /// the server's B followed by the cached A. ForceReload skips the cache read and posts
        /// every distinct id.
        /// </summary>
        public List<ValorPendente> ValorPendente(List<string> Ids,bool ForceReload,out string Msg)
        {
            Msg = "";
            // Duplicates are removed first, so an id is neither requested nor returned twice. A
            // null Ids throws ArgumentNullException here.
            Ids = Ids.Distinct().ToList();
            List<ValorPendente> lstResult = new List<ValorPendente>();

            List<string> idsFinal = Ids;
            if (!ForceReload)
            {
                HashSet<string> hIds = new HashSet<string>(Ids);
                lock (SemaforoValorPendente)
                {
                    if (DicIdDocValorPendente == null)
                        DicIdDocValorPendente = new Dictionary<string, ValorPendente>();

                    // The missing ids and the cached hits are both taken under one lock, so they
                    // reflect the same cache state.
                    idsFinal = Ids.FindAll(IdDoc => !DicIdDocValorPendente.ContainsKey(IdDoc));

                    lstResult = DicIdDocValorPendente.Where(x => hIds.Contains(x.Key)).Select(y => y.Value).ToList();
                }
                // When every id is already cached, the method returns here with Msg "", before any
                // request and before the access-data check.
                if (idsFinal.Count == 0)
                    return lstResult;
            }

            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/GetValorPendente", Method.POST);
            var jsonString = JsonConvert.SerializeObject(idsFinal);
            request.RequestFormat = DataFormat.Json;
            request.AddParameter("application/json", jsonString, ParameterType.RequestBody);
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var response = client.Execute<ServerRequest<List<ValorPendente>>>(request);

            // On any failure only an empty list comes back, so cached hits gathered above are not
            // returned in that case.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return new List<ValorPendente>();
            }

            if (response.Data == null)
            {
                Msg = "Erro ao processar pedido";
                return new List<ValorPendente>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<ValorPendente>();
                else
                {
                    // The server list is extended in place with the cached hits, so server results
                    // come first. The combined list is then written back to the cache, and a later
                    // entry for the same IdDoc overwrites an earlier one.
                    List<ValorPendente> final = response.Data.Dados;
                    final.AddRange(lstResult);
                    lock (SemaforoValorPendente)
                    {
                        // Nothing is stored, and the values are only returned, when the cache was
                        // cleared by another call since the read above or was never built because
                        // ForceReload was set.
                        if (DicIdDocValorPendente != null)
                        {
                            foreach (var item in final)
                            {
                                if (!DicIdDocValorPendente.ContainsKey(item.IdDoc))
                                {
                                    DicIdDocValorPendente.Add(item.IdDoc, item);
                                }
                                else
                                {
                                    DicIdDocValorPendente[item.IdDoc] = item;
                                }
                            }
                        }
                    }
                    return final;
                }
            }
        }

        /// <summary>
        /// Notas de lançamento as statement lines. Only the tipofac and tiporgc server codes are
        /// sent as headers, and failures after the access check give an empty list.
        /// </summary>
        public List<ExtratoDocumentosContaCorrente> GetNotasLancamento(out string Msg)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/GetNotasLancamento", Method.GET);
            var tipoDocFAT = DadosAcesso.GetTipoDocumentoPeloCodigo(Utils.GetEnumDescription(TipoDocumento.MovDebitoContaCorrenteFac));
            var tipoDocRGC = DadosAcesso.GetTipoDocumentoPeloCodigo(Utils.GetEnumDescription(TipoDocumento.MovCreditoContaCorrenteRGC));
            var tipoDocFA = DadosAcesso.GetTipoDocumentoPeloCodigo(Utils.GetEnumDescription(TipoDocumento.Fatura));
            request.AddHeader("tipofac", tipoDocFAT);
            request.AddHeader("tiporgc", tipoDocRGC);

            request.RequestFormat = DataFormat.Json;

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            var response = client.Execute<ServerRequest<List<ExtratoDocumentosContaCorrente>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return new List<ExtratoDocumentosContaCorrente>();
            }

            if (response.Data == null)
            {
                Msg = "Erro ao processar pedido";
                return new List<ExtratoDocumentosContaCorrente>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<ExtratoDocumentosContaCorrente>();
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// Pending documents for fines, with no message output. Null only when access data is
        /// missing; every other failure gives an empty list.
        /// </summary>
        public List<DocumentosPendentes> GetDocumentosPendentesParaMultas()
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/PendentesParaMultas", Method.GET);

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var response = client.Execute<ServerRequest<List<DocumentosPendentes>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                return new List<DocumentosPendentes>();
            }

            if (response.Data == null)
            {
                return new List<DocumentosPendentes>();
            }
            else
            {
                if (response.Data.Dados == null)
                    return new List<DocumentosPendentes>();
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// Payment modes. Msg is overwritten on every path, so a value passed in never survives.
        /// Null only for missing access data, otherwise a list that may be empty.
        /// </summary>
        public List<ModosPagamento> GetModosPagamento(ref string Msg)
        {
            Msg = "";
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/ModosPagamento", Method.GET);

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var response = client.Execute<ServerRequest<List<ModosPagamento>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return new List<ModosPagamento>();
            }

            if (response.Data == null)
            {
                Msg = "Erro ao processar pedido";
                return new List<ModosPagamento>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<ModosPagamento>();
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// VAT codes, with the same Msg and null or empty rules as GetModosPagamento.
        /// </summary>
        public List<CodigosIVA> GetCodigosIVA(ref string Msg)
        {
            Msg = "";
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/codigosIVA", Method.GET);

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var response = client.Execute<ServerRequest<List<CodigosIVA>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return new List<CodigosIVA>();
            }

            if (response.Data == null)
            {
                Msg = "Erro ao processar pedido";
                return new List<CodigosIVA>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<CodigosIVA>();
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// Bank accounts, with the same Msg and null or empty rules as GetModosPagamento.
        /// </summary>
        public List<ContasBancarias> GetContasBancarias(ref string Msg)
        {
            Msg = "";
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/ContasBancarias", Method.GET);

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var response = client.Execute<ServerRequest<List<ContasBancarias>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return new List<ContasBancarias>();
            }

            if (response.Data == null)
            {
                Msg = "Erro ao processar pedido";
                return new List<ContasBancarias>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<ContasBancarias>();
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// Document history for a filter posted as JSON with default settings. Msg is not reset at
        /// the start but is set on every path. Each returned item gets its ReferenciaMB from a
        /// local lookup, one per item.
        /// </summary>
        public List<DocumentosHistorico> GetDocumentosHistorico(ref string Msg, DadosFiltro Filtro)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/Historico", Method.POST);
            var jsonString = JsonConvert.SerializeObject(Filtro);
            request.RequestFormat = DataFormat.Json;
            request.AddParameter("application/json", jsonString, ParameterType.RequestBody);
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var response = client.Execute<ServerRequest<List<DocumentosHistorico>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return new List<DocumentosHistorico>();
            }

            if (response.Data == null)
            {
                Msg = "Erro ao processar pedido";
                return new List<DocumentosHistorico>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<DocumentosHistorico>();
                else
                {
                    foreach (var item in response.Data.Dados)
                    {
                        var iddoc = item.Iddoc;

                        var serv = new ReferenciasDocService();
                        var referenciaMB = serv.DaReferenciaMBDoDocumento(iddoc);

                        item.ReferenciaMB = referenciaMB;

                    }
                    return response.Data.Dados;
                }
            }
        }

        /// <summary>
        /// Structured current account from the ExtratoCCGeral v2 endpoint, filtered by the posted
        /// JSON filter. Null only for missing access data, otherwise a list that may be empty.
        /// </summary>
        public List<ContaCorrenteEstruturadaV2> GetContaCorrente(ref string Msg, DadosFiltro Filtro)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/ExtratoCCGeral/v2", Method.POST);
            var jsonString = JsonConvert.SerializeObject(Filtro);
            request.RequestFormat = DataFormat.Json;
            request.AddParameter("application/json", jsonString, ParameterType.RequestBody);
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var response = client.Execute<ServerRequest<List<ContaCorrenteEstruturadaV2>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return new List<ContaCorrenteEstruturadaV2>();
            }

            if (response.Data == null)
            {
                Msg = "Erro ao processar pedido";
                return new List<ContaCorrenteEstruturadaV2>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<ContaCorrenteEstruturadaV2>();
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// All settlements. Null only for missing access data, otherwise a list that may be empty,
        /// with the reason in Msg.
        /// </summary>
        public List<Liquidacao> GetLiquidacoes(ref string Msg)
        {
            Msg = "";
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/Liquidacoes", Method.GET);

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var response = client.Execute<ServerRequest<List<Liquidacao>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return new List<Liquidacao>();
            }

            if (response.Data == null)
            {
                Msg = "Erro ao processar pedido";
                return new List<Liquidacao>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<Liquidacao>();
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// Settlements for one entity, with CodEntidade appended to the path as given.
        /// </summary>
        public List<Liquidacao> GetLiquidacoes(ref string Msg,string CodEntidade)
        {
            Msg = "";
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/Liquidacoes/entidade/"+CodEntidade, Method.GET);

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var response = client.Execute<ServerRequest<List<Liquidacao>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return new List<Liquidacao>();
            }

            if (response.Data == null)
            {
                Msg = "Erro ao processar pedido";
                return new List<Liquidacao>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<Liquidacao>();
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// All settlement lines, with the same rules as GetLiquidacoes.
        /// </summary>
        public List<LinhasLiquidacao> GetLinhasLiquidacoes(ref string Msg)
        {
            Msg = "";
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/LinhasLiquidacoes", Method.GET);

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var response = client.Execute<ServerRequest<List<LinhasLiquidacao>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return new List<LinhasLiquidacao>();
            }

            if (response.Data == null)
            {
                Msg = "Erro ao processar pedido";
                return new List<LinhasLiquidacao>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<LinhasLiquidacao>();
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// Settlement lines for one entity, with CodEntidade appended to the path as given.
        /// </summary>
        public List<LinhasLiquidacao> GetLinhasLiquidacoes(ref string Msg, string CodEntidade)
        {
            Msg = "";
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Documentosv2/LinhasLiquidacoes/entidade/" + CodEntidade, Method.GET);

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var response = client.Execute<ServerRequest<List<LinhasLiquidacao>>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return new List<LinhasLiquidacao>();
            }

            if (response.Data == null)
            {
                Msg = "Erro ao processar pedido";
                return new List<LinhasLiquidacao>();
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return new List<LinhasLiquidacao>();
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// Agenda documents for a school year, fetched through WsService.GET_Dados with the year
        /// appended to the path; Msg is reset, then passed on by ref.
        /// </summary>
        public List<DocumentosHistorico> GetListaDocumentosAgendas(ref string Msg, int AnoLetivo)
        {
            Msg = "";
            WsService _WS = new WsService(DadosAcesso, "api/Primavera/Documentosv2/Agendas/Anoletivo/" + AnoLetivo);
            return _WS.GET_Dados<DocumentosHistorico>(ref Msg);
        }

        /// <summary>
        /// Saves a sales series posted as JSON and returns the series the server sends back. Every
        /// failure returns null, with the reason in Msg.
        /// </summary>
        public SeriesDocs GravaSerieDocumentoVenda(out string Msg, SeriesDocs InfoSerie)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var uri = "api/Primavera/Documentosv2/SeriesVendas/gravar";

            var jsonString = JsonConvert.SerializeObject(InfoSerie);

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest(uri, Method.POST);

            request.RequestFormat = DataFormat.Json;
            request.AddParameter("application/json", jsonString, ParameterType.RequestBody);

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);


            var response = client.Execute<ServerRequest<SeriesDocs>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return null;
            }

            if (response.Data == null)
            {
                Msg = "Erro ao processar pedido";
                return null;
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return null;
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// Same as GravaSerieDocumentoVenda, on the receipts series endpoint.
        /// </summary>
        public SeriesDocs GravaSerieDocumentoRecibo(out string Msg, SeriesDocs InfoSerie)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var uri = "api/Primavera/Documentosv2/SeriesRecibos/gravar";

            var jsonString = JsonConvert.SerializeObject(InfoSerie);

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest(uri, Method.POST);

            request.RequestFormat = DataFormat.Json;
            request.AddParameter("application/json", jsonString, ParameterType.RequestBody);

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);


            var response = client.Execute<ServerRequest<SeriesDocs>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return null;
            }

            if (response.Data == null)
            {
                Msg = "Erro ao processar pedido";
                return null;
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return null;
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// Same as GravaSerieDocumentoVenda, on the pending-document series endpoint.
        /// </summary>
        public SeriesDocs GravaSerieDocumentoPendente(out string Msg, SeriesDocs InfoSerie)
        {
            if (!Utils.TemDadosAcesso(this.DadosAcesso))
            {
                Msg = "Sem dados de acesso";
                return null;
            }

            var uri = "api/Primavera/Documentosv2/SeriesPendentes/gravar";

            var jsonString = JsonConvert.SerializeObject(InfoSerie);

            var client = new RestClient(this.DadosAcesso.WsUrl);
            var request = new RestRequest(uri, Method.POST);

            request.RequestFormat = DataFormat.Json;
            request.AddParameter("application/json", jsonString, ParameterType.RequestBody);

            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);


            var response = client.Execute<ServerRequest<SeriesDocs>>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Msg = response.StatusDescription;
                return null;
            }

            if (response.Data == null)
            {
                Msg = "Erro ao processar pedido";
                return null;
            }
            else
            {
                Msg = response.Data.Message;
                if (response.Data.Dados == null)
                    return null;
                else
                    return response.Data.Dados;
            }
        }

        /// <summary>
        /// Queries the DocumentoExportado endpoint for IdDoc through WsService.GET_Geral and
        /// returns its bool result wrapped in an APIResponse.
        /// </summary>
        public APIResponse<bool> DocumentoExportadoSAFT(string IdDoc)
        {
          

            WsService _WS = new WsService(DadosAcesso, "api/Primavera/Documentosv2/SAFT/DocumentoExportado/" + IdDoc);
            return _WS.GET_Geral<bool>();
        }


        /// <summary>
        /// Queries the v4 TipoAutoLiquidacao endpoint, with TipoDoc appended to the path as given,
        /// and returns the string result wrapped in an APIResponse.
        /// </summary>
        public APIResponse<string> DataTipoDocumentoAUL(string TipoDoc)
        {


            WsService _WS = new WsService(DadosAcesso, "api/Primavera/Documentosv4/Vendas/TipoAutoLiquidacao//" + TipoDoc);
            return _WS.GET_Geral<string>();
        }

        /// <summary>
        /// Body of the POST print request in ImprimirDocumentos. Post serializes it with default
        /// Newtonsoft settings, so the JSON keys are these property names with their exact casing,
        /// and renaming a property changes what the server receives.
        /// </summary>
        public class ConfigPrintHelper
        {
            public string IDDoc { get; set; }
            public decimal valor1 { get; set;}
            public decimal valor2 { get; set; }
            public string referencia1 { get; set; }
            public string referencia2 { get; set; }
            public decimal cambioeurometical { get; set; }
            public int Via { get; set; }
            public bool A5 { get; set; }
            public bool ComLogotipo { get; set; }
            public string IBAN { get; set; }
        }

    }
}
