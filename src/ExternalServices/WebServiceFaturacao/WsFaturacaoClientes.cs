/*
 * Wraps the client endpoints of a remote invoicing web service, called over HTTP with RestSharp,
 * and keeps a local table that links student ids to client codes in step with it. Every public
 * method first checks the stored access data. It then builds a fresh RestClient on its base URL
 * with HTTP Basic authentication from Nif and Secret, sends one request (one per group for the
 * bulk save) and unwraps a ServerRequest envelope. Failures are reported by returning null or
 * false with a message in the out parameter. The two save methods also use ClienteService to read
 * and write the student-client table: before the request to fill in missing codes, and after it to
 * record the codes the service returned.
 */
using System.Collections.Generic;
using System.Linq;
using Faturacao.DBASE.Models.Cliente;
using Faturacao.DBASE.Services.Cliente;
using Faturacao.ExternalServices.Domain;
using Faturacao.Helpers;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Net;

namespace Faturacao.ExternalServices.WebServiceFaturacao
{
    public class WsFaturacaoClientes
    {
        /// <summary>
        /// Connection settings shared by every call: WsUrl is the base address, and Nif and Secret
        /// are sent as the Basic authentication user and password.
        /// </summary>
        private AcessoServico DadosAcesso;

        /// <summary>
        /// There is no validation here, so a missing or incomplete AcessoServico only shows up when
        /// a method runs and its access check fails.
        /// </summary>
        public WsFaturacaoClientes(AcessoServico DadosAcesso)
        {
            this.DadosAcesso = DadosAcesso;
        }

        /// <summary>
        /// Posts the ids as a JSON array and returns the matching clients. Unlike the list methods
        /// further down, a null Dados in a 200 reply is passed back as null rather than as an empty
        /// list.
        /// </summary>
        public List<DadosCliente> GetClientesListaIds(List<string> Lids, out string Msg)
        {
            // Without access data no request is made, and the caller gets null and a fixed
            // message.
            if (!Utils.TemDadosAcesso(DadosAcesso)) { Msg = "Sem dados de acesso"; return null; }

            Msg = "";
            var client = new RestClient(DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Clientes/Get/Lista", Method.POST);
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            request.RequestFormat = DataFormat.Json;
            // The whole list goes in one request body with no grouping, unlike
            // GuardarListaClientes.
            request.AddBody(Lids);
            
            // The reply is read as a ServerRequest envelope: Dados carries the payload and Message
            // is copied to Msg.
            var Response = client.Execute<ServerRequest<List<DadosCliente>>>(request);
            // Any status other than 200 OK counts as failure, another 2xx included, and the HTTP
            // status description becomes the message.
            if (Response.StatusCode != HttpStatusCode.OK)
            {
                Msg = Response.StatusDescription; return null;
            }

            // A 200 reply whose body did not deserialize into the envelope leaves Data null and is
            // reported with a generic message.
            if (Response.Data == null)
            {
                Msg = "Erro ao Processar Pedido"; return null;
            }
            // The server's message is passed through on success too, so callers must test the
            // return value, not Msg, to detect failure.
            Msg = Response.Data.Message;
            
            return Response.Data.Dados;
        }

        /// <summary>
        /// Fetches one client by code, sent as the last path segment. A null Dados in a 200 reply
        /// comes back as null with the server's message.
        /// </summary>
        public DadosCliente GetCliente(string Cod, out string Msg)
        {
            if (!Utils.TemDadosAcesso(DadosAcesso)) { Msg = "Sem dados de acesso"; return null; }

            Msg = "";
            var client = new RestClient(DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Clientes/" + Cod, Method.GET);
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var Response = client.Execute<ServerRequest<DadosCliente>>(request);
            if (Response.StatusCode != HttpStatusCode.OK)
            {
                Msg = Response.StatusDescription; return null;
            }

            if (Response.Data == null)
            {
                Msg = "Erro ao Processar Pedido"; return null;
            }
            Msg = Response.Data.Message;
            return Response.Data.Dados;
        }

        /// <summary>
        /// Works like GetCliente but looks up by the Nif argument under the cf path. This Nif
        /// belongs to the client, not the DadosAcesso.Nif used for authentication.
        /// </summary>
        public DadosCliente GetClienteNif(string Nif, out string Msg)
        {
            if (!Utils.TemDadosAcesso(DadosAcesso)) { Msg = "Sem dados de acesso"; return null; }

            Msg = "";
            var client = new RestClient(DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Clientes/cf/" + Nif, Method.GET);
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var Response = client.Execute<ServerRequest<DadosCliente>>(request);
            if (Response.StatusCode != HttpStatusCode.OK)
            {
                Msg = Response.StatusDescription; return null;
            }

            if (Response.Data == null)
            {
                Msg = "Erro ao Processar Pedido"; return null;
            }
            Msg = Response.Data.Message;
            return Response.Data.Dados;
        }

        /// <summary>
        /// Saves one client. For a client tied to a student it first makes sure a student-client
        /// row exists and reuses that row's code when the client has none. It then posts the client
        /// and writes back the returned code if it changed.
        /// </summary>
        public DadosCliente GuardarCliente(DadosCliente Cliente, out string Msg)
        {
            if (!Utils.TemDadosAcesso(DadosAcesso)) { Msg = "Sem dados de acesso"; return null; }

            var clienteSvc = new ClienteService();
            AlunoCliente alunoCliente = null;
            // Clients with IdAluno zero or below skip all student-client bookkeeping, so
            // alunoCliente stays null and the update after saving is skipped as well.
            if (Cliente.IdAluno > 0)
            {
                alunoCliente = clienteSvc.GetClienteIdAluno(Cliente.IdAluno);
                //não existe registo, cria-se o registo na tabela dos clientes dos alunos
                if (alunoCliente == null)
                {   
                    // The new row takes the code the client carries now, which may be empty, and
                    // the row returned by SaveClienteAluno replaces the local one.
                    alunoCliente = new AlunoCliente(0, Cliente.IdAluno, Cliente.CodEntidade);
                    alunoCliente = clienteSvc.SaveClienteAluno(alunoCliente, "GuardarCliente()");
                }
                //caso o cliente não tenha código envia-se o código antigo no pedido
                if (string.IsNullOrEmpty(Cliente.CodEntidade)) { Cliente.CodEntidade = alunoCliente.Codigo; }
            }
            
            
            Msg = "";
            var client = new RestClient(DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Clientes/Novo", Method.POST);
            request.RequestFormat = DataFormat.Json;
            // The caller's object was changed above, so a code filled in from the table stays on
            // it after this call.
            request.AddBody(Cliente);
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var Response = client.Execute<ServerRequest<DadosCliente>>(request);
            if (Response.StatusCode != HttpStatusCode.OK)
            {
                Msg = Response.StatusDescription; return null;
            }

            if (Response.Data == null)
            {
                Msg = "Erro ao Processar Pedido"; return null;
            }
            
            // The stored code is replaced only when a student row exists, the service returned a
            // client and the codes differ. For example, stored A1 and returned A2 writes A2, while
            // equal codes cause no write. If the request failed, a row created above is kept as it
            // was.
            if (alunoCliente != null && alunoCliente.IdAluno > 0 && Response.Data.Dados != null && alunoCliente.Codigo != Response.Data.Dados.CodEntidade)
            {
                clienteSvc.AtualizaCodigoClienteAluno(alunoCliente.IdAluno, Response.Data.Dados.CodEntidade, "GuardarCliente()");
            }
            Msg = Response.Data.Message;
            return Response.Data.Dados;
        }

        /// <summary>
        /// Deletes a client by the given Nif. The result is the envelope's Success flag, so a 200
        /// reply with Success false still returns false, together with the server's message.
        /// </summary>
        public bool RemoveCliente(string Nif, out string Msg)
        {
            if (!Utils.TemDadosAcesso(DadosAcesso)) { Msg = "Sem dados de acesso"; return false; }

            Msg = "";
            var client = new RestClient(DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Clientes/" + Nif, Method.DELETE);
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var Response = client.Execute<ServerRequest<string>>(request);
            if (Response.StatusCode != HttpStatusCode.OK)
            {
                Msg = Response.StatusDescription; return false;
            }

            if (Response.Data == null)
            {
                Msg = "Erro ao Processar Pedido"; return false;
            }
            Msg = Response.Data.Message;
            return Response.Data.Success;
        }


        /// <summary>
        /// Returns pending documents for one client Nif. A 200 reply without Dados becomes an empty
        /// list, so null here only means the call failed.
        /// </summary>
        public List<DocumentosPendentes> GetPendentesCliente(string Nif, out string Msg)
        {
            if (!Utils.TemDadosAcesso(DadosAcesso)) { Msg = "Sem dados de acesso"; return null; }

            Msg = "";
            var client = new RestClient(DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Clientes/Pendentes/" + Nif, Method.GET);
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var Response = client.Execute<ServerRequest<List<DocumentosPendentes>>>(request);
            if (Response.StatusCode != HttpStatusCode.OK)
            {
                Msg = Response.StatusDescription; return null;
            }

            if (Response.Data == null)
            {
                Msg = "Erro ao Processar Pedido"; return null;
            }
            Msg = Response.Data.Message;
            if (Response.Data.Dados == null)
            {
                return new List<DocumentosPendentes>();
            }
            else
            {
                return Response.Data.Dados;
            }
        }

        /// <summary>
        /// Returns pending documents up to the given date, with no client filter in the request. In
        /// this signature the out parameter comes before the date.
        /// </summary>
        public List<DocumentosPendentes> GetPendentes(out string Msg,DateTime ate)
        {
            if (!Utils.TemDadosAcesso(DadosAcesso)) { Msg = "Sem dados de acesso"; return null; }

            Msg = "";
            var client = new RestClient(DadosAcesso.WsUrl);
            // The date goes into the path as four-digit year, two-digit month and two-digit day
            // joined by hyphens, and the time of day is dropped.
            string dtSql = ate.ToString("yyyy-MM-dd");
            var request = new RestRequest("api/Primavera/Clientes/PendentesData/" + dtSql, Method.GET);
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var Response = client.Execute<ServerRequest<List<DocumentosPendentes>>>(request);
            if (Response.StatusCode != HttpStatusCode.OK)
            {
                Msg = Response.StatusDescription; return null;
            }

            if (Response.Data == null)
            {
                Msg = "Erro ao Processar Pedido"; return null;
            }
            Msg = Response.Data.Message;
            if (Response.Data.Dados == null)
            {
                return new List<DocumentosPendentes>();
            }
            else
            {
                return Response.Data.Dados;
            }
        }

        /// <summary>
        /// Full client list. As with the pending lists, a missing Dados is turned into an empty
        /// list.
        /// </summary>
        public List<DadosCliente> GetListaClientes(out string Msg)
        {
            if (!Utils.TemDadosAcesso(DadosAcesso)) { Msg = "Sem dados de acesso"; return null; }

            Msg = "";
            var client = new RestClient(DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Clientes", Method.GET);
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var Response = client.Execute<ServerRequest<List<DadosCliente>>>(request);
            if (Response.StatusCode != HttpStatusCode.OK)
            {
                Msg = Response.StatusDescription; return null;
            }

            if (Response.Data == null)
            {
                Msg = "Erro ao Processar Pedido"; return null;
            }
            Msg = Response.Data.Message;
            if (Response.Data.Dados == null)
            {
                return new List<DadosCliente>();
            }
            else
            {
                return Response.Data.Dados;
            }
        }

        /// <summary>
        /// Same pattern as GetListaClientes, but for the reduced ClienteSimplificado shape from the
        /// simples endpoint.
        /// </summary>
        public List<ClienteSimplificado> GetListaClientesSimples(out string Msg)
        {
            if (!Utils.TemDadosAcesso(DadosAcesso)) { Msg = "Sem dados de acesso"; return null; }

            Msg = "";
            var client = new RestClient(DadosAcesso.WsUrl);
            var request = new RestRequest("api/Primavera/Clientes/simples", Method.GET);
            client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
            var Response = client.Execute<ServerRequest<List<ClienteSimplificado>>>(request);
            if (Response.StatusCode != HttpStatusCode.OK)
            {
                Msg = Response.StatusDescription; return null;
            }

            if (Response.Data == null)
            {
                Msg = "Erro ao Processar Pedido"; return null;
            }
            Msg = Response.Data.Message;
            if (Response.Data.Dados == null)
            {
                return new List<ClienteSimplificado>();
            }
            else
            {
                return Response.Data.Dados;
            }
        }

        /// <summary>
        /// Bulk save: fills in missing codes from the student-client table, posts the clients in
        /// groups, and after each successful group records the codes returned for students. A
        /// failure part way stops the loop, so earlier groups stay saved and are returned while Msg
        /// holds the failing group's error.
        /// </summary>
        public List<DadosCliente> GuardarListaClientes(List<DadosCliente> LstClientes, out string Msg)
        {
            if (!Utils.TemDadosAcesso(DadosAcesso)) { Msg = "Sem dados de acesso"; return null; }

            var clienteSvc = new ClienteService();
            //Lista de todos os clientes que possuem o id do aluno, vai servir para atualizar os codigos na tabela dos clientes dos alunos
            var lstAux = LstClientes.FindAll(x => x.IdAluno > 0);
            //dos clientes que possuem o id do aluno vai ser buscar uma lista com todos os id's de alunos
            var lstIds = lstAux.Select(x => x.IdAluno).Distinct().ToList();

            //atraves dos id's dos alunos vai atualizar os codigos dos clientes
            var dicIdAlunoCliente = clienteSvc.GetDicIdAlunoCliente(lstIds);
            // Only clients still without a code get one from the table, and a code already set is
            // sent unchanged. Items are changed in place, so the new code also shows in
            // LstClientes and in the groups built from it.
            foreach (var item in lstAux)
            {
                if (string.IsNullOrEmpty(item.CodEntidade) && dicIdAlunoCliente.ContainsKey(item.IdAluno))
                {
                    var clAluno = dicIdAlunoCliente[item.IdAluno];
                    item.CodEntidade = clAluno.Codigo;
                }
            }


            // Groups come from Utils.GetSplittedList with 100 as its size argument, and each group
            // becomes one POST.
            var lstGrupos = Utils.GetSplittedList(LstClientes, 100);
            var lstDadosClientes = new List<DadosCliente>();
            Msg = "";
            // Msg is overwritten on every group, so it ends with the message of the last group
            // sent.
            foreach (var grp in lstGrupos)
            {
                var client = new RestClient(DadosAcesso.WsUrl);
                var request = new RestRequest("api/Primavera/Clientes/gravar/Lista", Method.POST);
                request.RequestFormat = DataFormat.Json;
                request.AddBody(grp);
                client.Authenticator = new HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);
                var Response = client.Execute<ServerRequest<List<DadosCliente>>>(request);
                if (Response.StatusCode != HttpStatusCode.OK)
                {
                    // break stops the remaining groups, whose clients are neither saved nor
                    // returned, and no exception is raised.
                    Msg = Response.StatusDescription; break;
                }

                if (Response.Data == null)
                {
                    Msg = "Erro ao Processar Pedido"; break;
                }
                Msg = Response.Data.Message;
                // A successful group with a null Dados adds nothing to the result and updates no
                // codes.
                if (Response.Data.Dados != null)
                {
                    var aux = Response.Data.Dados.FindAll(x => x.IdAluno > 0);

                    //atualizaçãoo códigos dos clientes, caso o código devolvido seja diferente
                    foreach (var clienteDevolvido in aux)
                    {
                        // The dictionary holds the table as read before the loop and is never
                        // refreshed, so every comparison is against the codes read at the start.
                        if (dicIdAlunoCliente.ContainsKey(clienteDevolvido.IdAluno))
                        {
                            if (dicIdAlunoCliente[clienteDevolvido.IdAluno].Codigo != clienteDevolvido.CodEntidade)
                            {
                                clienteSvc.AtualizaCodigoClienteAluno(clienteDevolvido.IdAluno, clienteDevolvido.CodEntidade, "GuardarListaClientes()");
                            }
                        }
                        else 
                        {
                            // Students not yet in the table get a new row holding the code the
                            // service returned.
                            var alunoCliente = new AlunoCliente(0, clienteDevolvido.IdAluno, clienteDevolvido.CodEntidade);
                            clienteSvc.SaveClienteAluno(alunoCliente, "GuardarListaClientes()");
                        }
                    }
                    lstDadosClientes.AddRange(Response.Data.Dados);
                }
            }
            // Past the access check this method returns a list, never null, even when a group
            // failed.
            return lstDadosClientes;
        }
    }
}
