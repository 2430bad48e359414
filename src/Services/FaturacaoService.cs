/*
 * Turns school agenda lines into billing documents, reshapes data from a remote invoicing web
 * service into lookup tables and reports, and prepares SEPA direct-debit remittances and their XML
 * files. Agenda lines go through DevLinhasAgendaAgrupada, which fills document descriptions from
 * the database and groups the lines by plan, product and expected billing date, adding the NC
 * lines as separate negated groups. GeraListaDocumentosAgendaAgrupado and
 * GeraListaDocumentosAgendaIndividual build documents whose series come from GetSeriePorDefeito
 * and the payment plan. CriaRemessaComBaseDocumentos, ValidaContasBancarias, ValidaDataCobranca
 * and GerarSepaCobranca then take direct-debit invoices to a remittance, check it and write its
 * file. Most other methods load access record 1 from a connection identifier and key web-service
 * results by document id or NIF. The class has no fields, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using ServiceStack.OrmLite;
using Faturacao.API.V1;
using Faturacao.API.V2;
using Faturacao.Helpers;
using System.Xml.XPath;
using System.Data;
using Faturacao.DBASE.Services.Agendas;
using Faturacao.DBASE.Services.Documentos;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Net.Mime;
using Faturacao.Logs.Models;
using System.Timers;
using InovarMais.Core.Extensions.Data;
using Faturacao.Logs;
using Faturacao.ExternalServices;
using Faturacao.ExternalServices.Domain;
using InovarMais.Core;
using InovarMais.Core.Shared;
using Faturacao.ExternalServices.WebServiceFaturacao;
using RestSharp;

namespace Faturacao.Services
{
    public class FaturacaoService
    {
        /// <summary>
        /// Builds one LinhaAgendaAgrupada per distinct text key
        /// "IdPlano#IdProduto#DataFaturacaoEsperada", in the order each key first appears. For
        /// example, lines (plan 3, product 7, date D, responsible 0) and (plan 3, product 7, date
        /// D, responsible 12) share the key "3#7#D" and form a single group whose main line is the
        /// one with responsible 0. It is used for ordinary lines and, through
        /// DevLinhasAgendaAgrupadaNC, for the generated credit-note lines.
        /// </summary>
        List<LinhaAgendaAgrupada> DevLinhasAgendaAgrupadaSemNC(Faturacao.DBASE.Models.Agenda.Agenda Agenda, List<Faturacao.DBASE.Models.Agenda.LinhaAgenda> LinhasAgenda)
        {
            var lstResposta = new List<LinhaAgendaAgrupada>();
            var Agrupamento = new Dictionary<string, List<Faturacao.DBASE.Models.Agenda.LinhaAgenda>>();
            // The key is plain string concatenation, so two lines group together only when the
            // text of their dates is identical; Distinct keeps the first-seen order, which becomes
            // the order of the returned groups.
            var lstChaves = LinhasAgenda.Select(x => x.IdPlano + "#" + x.IdProduto + "#" + x.DataFaturacaoEsperada).Distinct().ToList();

            foreach (var Chave in lstChaves)
            {
                var linhaAgendaAgrupada = new LinhaAgendaAgrupada();
                // Each key rescans the whole list, so the work grows with lines times keys; the
                // key text must be built exactly as above or no line will match it.
                var Linhas = LinhasAgenda.FindAll(x => x.IdPlano + "#" + x.IdProduto + "#" + x.DataFaturacaoEsperada == Chave);
                // The key came from one of these lines, so at least one line always matches and
                // every key produces a group.
                if (Linhas.Count > 0)
                {
                    // Sorting by IdResponsavel puts the lowest id first, so a line with
                    // responsible 0 becomes LinhaPrincipal when the group has one; OrderBy is
                    // stable, so equal ids keep their input order.
                    Linhas = Linhas.OrderBy(x => x.IdResponsavel).ToList();
                    linhaAgendaAgrupada.LinhaPrincipal = Linhas.FirstOrDefault();

                    // A lone line with responsible 0 leaves Linhas unassigned and carries its data
                    // only in LinhaPrincipal; two or more lines, or any line with a responsible,
                    // fill Linhas with the whole sorted group.
                    if (Linhas.Count > 1 || Linhas.Exists(x => x.IdResponsavel != 0))
                    {
                        linhaAgendaAgrupada.Linhas = Linhas;
                    }

                    lstResposta.Add(linhaAgendaAgrupada);
                }
            }

            return lstResposta;
        }

        /// <summary>
        /// Loads the agenda's lines, fetches in a single call every sale document they need a
        /// description for, writes those descriptions onto the lines, and returns the ordinary
        /// groups followed by the credit-note groups. The lines are changed in place, so the
        /// descriptions set here are also what DevLinhasAgendaAgrupadaNC copies into the negated
        /// lines.
        /// </summary>
        public List<LinhaAgendaAgrupada> DevLinhasAgendaAgrupada(Faturacao.DBASE.Models.Agenda.Agenda Agenda, string CnnIdent, bool Mocambique)
        {
            var lstIdsDoc = new List<string>();
            var uService = new Faturacao.DBASE.Services.Agendas.AgendaService();
            var LinhasAgenda = uService.GetLinhasAgendas(Agenda.ID);

            // With Mocambique set, every line that has a document id is looked up again, so stored
            // descriptions are overwritten; otherwise only lines whose description is still empty
            // are looked up.
            if (Mocambique)
            {
                lstIdsDoc.AddRange(LinhasAgenda.FindAll(x => !String.IsNullOrEmpty(x.IDdoc)).Select(y => y.IDdoc));
                lstIdsDoc.AddRange(LinhasAgenda.FindAll(x => !String.IsNullOrEmpty(x.IdDocNC)).Select(y => y.IdDocNC));
            }
            else {
                var PrecisamIdDoc = LinhasAgenda.FindAll(x => String.IsNullOrEmpty(x.DescricaoDocumento) && !String.IsNullOrEmpty(x.IDdoc));
                var PrecisamIdDocNC = LinhasAgenda.FindAll(x => String.IsNullOrEmpty(x.DescrNC) && !String.IsNullOrEmpty(x.IdDocNC));

                lstIdsDoc.AddRange(PrecisamIdDoc.Select(y => y.IDdoc));
                lstIdsDoc.AddRange(PrecisamIdDocNC.Select(y => y.IdDocNC));
            }
            // Distinct stops the same id from being requested twice when one document is
            // referenced by several lines, or as both invoice and credit note.
            lstIdsDoc = lstIdsDoc.Distinct().ToList();

            var dcIdDoc = new Dictionary<string, Faturacao.DBASE.Models.Documentos.DocumentoDeVenda>();

            // With no ids the database is not called and dcIdDoc stays empty, so the loop below
            // changes nothing and the lines keep their stored descriptions.
            if (lstIdsDoc.Count > 0)
            {
                var dbDocVendaService = new Faturacao.DBASE.Services.Documentos.DocumentosGeralService();
                dcIdDoc = dbDocVendaService.GetDicIdDocumentoVenda(lstIdsDoc);
            }

            foreach (var Linha in LinhasAgenda)
            {
                // Ids that GetDicIdDocumentoVenda did not return are skipped, and the line keeps
                // whatever description it had.
                if (!String.IsNullOrEmpty(Linha.IdDocNC) && dcIdDoc.ContainsKey(Linha.IdDocNC))
                {
                    Linha.DescrNC = dcIdDoc[Linha.IdDocNC].GetDescricaoDoc();
                }
                if (!String.IsNullOrEmpty(Linha.IDdoc) && dcIdDoc.ContainsKey(Linha.IDdoc))
                {
                    Linha.DescricaoDocumento = dcIdDoc[Linha.IDdoc].GetDescricaoDoc();
                }
            }

            // Order matters: ordinary groups come first and the credit-note groups are appended
            // after them, each marked with SaoNotasDeCredito.
            var lstResposta = DevLinhasAgendaAgrupadaSemNC(Agenda, LinhasAgenda);
            var lstNotasDeCredito = DevLinhasAgendaAgrupadaNC(Agenda, LinhasAgenda, dcIdDoc);

            lstResposta.AddRange(lstNotasDeCredito);

            return lstResposta;
        }

        /// <summary>
        /// For each line flagged NC, builds a new agenda line with id 0, a fresh Guid and the value
        /// -ValorNC, then groups these lines with the same rule as ordinary lines. For example, an
        /// NC line with ValorNC 25 yields a line whose value is -25. Every resulting group is
        /// marked as credit notes. DcIdDoc is the dictionary already loaded by
        /// DevLinhasAgendaAgrupada, so no new lookup is made here.
        /// </summary>
        List<LinhaAgendaAgrupada> DevLinhasAgendaAgrupadaNC(Faturacao.DBASE.Models.Agenda.Agenda Agenda, List<Faturacao.DBASE.Models.Agenda.LinhaAgenda> LinhasAgenda, Dictionary<string, Faturacao.DBASE.Models.Documentos.DocumentoDeVenda> DcIdDoc)
        {
            // The NC groups are built against a copy of the agenda that carries only its ID,
            // school year, student and NIF.
            var AgendaNC = new Faturacao.DBASE.Models.Agenda.Agenda(Agenda.ID, Agenda.AnoLetivo, Agenda.IdAluno, Agenda.NIF);
            var LinhasComNC = LinhasAgenda.FindAll(x => x.NC);
            var LinhasAgendaNC = new List<Faturacao.DBASE.Models.Agenda.LinhaAgenda>();

            foreach (var Linha in LinhasComNC)
            {
                // The arguments are positional: -Linha.ValorNC is passed twice and
                // Linha.DataPrevNC three times. Their meaning depends entirely on the order of
                // LinhaAgenda's constructor parameters, so inserting or moving an argument shifts
                // every later value without any compile error.
                var NovaLinhaNC = new Faturacao.DBASE.Models.Agenda.LinhaAgenda(
                   0,
                   Linha.AgendaID,
                   Linha.IdPlano,
                   Linha.IdProduto,
                   Linha.NomeProd,
                   Linha.Descricao,
                   Linha.Referencia,
                   Linha.Iva,
                   Linha.DataPrevNC,
                   -Linha.ValorNC,
                   Linha.IdResponsavel,
                   Linha.DataPrevNC,
                   Linha.Desconto,
                   "",
                   Linha.PrSD,
                   Linha.Quantidade,
                   Linha.NC,
                   -Linha.ValorNC,
                   "",
                   Linha.DataPrevNC,
                   Linha.NC,
                   "",
                   Linha.DescrNC,
                   Linha.TxDescontoNC,
                   false,
                    "", "", "", Guid.NewGuid().ToString(), Linha.DescrNC, "", Linha.PrecoUnitario, Linha.QuantVariavel);

                // The new line takes the credit-note document id as its own IDdoc, so later code
                // treats it as a line already tied to that document.
                NovaLinhaNC.IDdoc = Linha.IdDocNC;

                NovaLinhaNC.DescrNC = Linha.DescrNC;
                NovaLinhaNC.DescricaoDocumento = Linha.DescrNC;
                // When the credit-note document was found, DescrNC takes its looked-up
                // description. Because DevLinhasAgendaAgrupada already wrote the same lookup into
                // Linha.DescrNC, both fields end up with that description when called from there.
                if (!string.IsNullOrEmpty(Linha.IdDocNC))
                {
                    if (DcIdDoc.ContainsKey(Linha.IdDocNC))
                    {
                        NovaLinhaNC.DescrNC = DcIdDoc[Linha.IdDocNC].GetDescricaoDoc();
                        NovaLinhaNC.DescricaoDocumento = Linha.DescrNC;
                    }
                }

                LinhasAgendaNC.Add(NovaLinhaNC);
            }
            // The grouping key uses the plan, product and expected billing date of the new lines,
            // which all come from the constructor call above.
            var lstLinhasAgrupadasNC = DevLinhasAgendaAgrupadaSemNC(AgendaNC, LinhasAgendaNC);

            foreach (var Linha in lstLinhasAgrupadasNC)
            {
                // The flag is what lets callers tell these groups apart once
                // DevLinhasAgendaAgrupada has merged them with the ordinary ones.
                Linha.SaoNotasDeCredito = true;
            }
            return lstLinhasAgrupadasNC;
        }

        /// <summary>
        /// Returns SeriePorDefeito of the access record's first TipoDocs entry whose CodTipoDoc
        /// matches, or "" when none matches. With NC true the lookup uses the credit-note code and
        /// TipoDocumento is ignored; for example, NC true with TipoDocumento "FA" still returns the
        /// credit-note series.
        /// </summary>
        public string GetSeriePorDefeito(AcessoServico Ac, bool NC, string TipoDocumento)
        {
            var serie = "";
            // The credit-note code is the enum's description string, which is the value compared
            // against CodTipoDoc.
            var TipoNC = Faturacao.Helpers.Utils.GetEnumDescription(Faturacao.ExternalServices.TipoDocumento.NotaDeCredito);

            if (NC)
            {
                var tipoDoc = Ac.TipoDocs.Find(x => x.CodTipoDoc == TipoNC);
                if (tipoDoc != null)
                {
                    serie = tipoDoc.SeriePorDefeito;
                }
            }
            else
            {
                var tipoDoc = Ac.TipoDocs.Find(x => x.CodTipoDoc == TipoDocumento);
                if (tipoDoc != null)
                {
                    serie = tipoDoc.SeriePorDefeito;
                }
            }

            return serie;
        }

        /// <summary>
        /// Prints a document through the version 2 documents web service and returns the bytes it
        /// produces. Types in the short receipt list go to ImprimirRecibo, which takes no IBAN; all
        /// others go to ImprimirDocumentos. IdVia defaults to 1 and is passed through to both
        /// calls.
        /// </summary>
        public byte[] ImprimirDocumentos(string cnnIdent, string idDocumento, string tipoDocumento, bool A5, bool ComLogotipo, string IBAN, int IdVia = 1)
        {
            var svAc = new Faturacao.API.V1.AcessoAoServico(cnnIdent);

            var Ac = svAc.Get(1);

            // Only for the access record with this fixed NIF, four-letter codes are first changed
            // to two-letter ones: "FAC" and "FAP" become "FA", "FAR" becomes "FR", "NCR" becomes
            // "NC", and "REC" becomes "RE", so "REC" still takes the receipt path below.
            if (Ac.Nif == "600063500")
            {
                if (tipoDocumento == "FAC" || tipoDocumento == "FAP")
                {
                    tipoDocumento = "FA";
                }
                if (tipoDocumento == "FAR")
                {
                    tipoDocumento = "FR";
                }
                if (tipoDocumento == "NCR")
                {
                    tipoDocumento = "NC";
                }
                if(tipoDocumento == "REC")
                {
                    tipoDocumento = "RE";
                }
            }

            // Membership in this list alone decides which print call is used; a type not listed is
            // printed as a regular document.
            var lstTPDocs = new List<string>() {  "RE" ,  "AUL" , "REC"  ,  "NPC","NCL"};
            var serviceDocs = new WsFaturacaoDocumentosV2(Ac);

            if (lstTPDocs.Contains(tipoDocumento))
            {
                return serviceDocs.ImprimirRecibo(idDocumento, A5, ComLogotipo, IdVia);
            }
            else
            {
                // idMB is required by the ref parameter; whatever the call writes into it is
                // discarded.
                var idMB = "";
                return serviceDocs.ImprimirDocumentos(idDocumento, tipoDocumento, A5, ComLogotipo,IBAN,cnnIdent, IdVia, 0, ref idMB);
            }
        }

        /// <summary>
        /// Calls the ExtratoCCGeral REST endpoint for one NIF and wraps the result in an
        /// APIResponse. The checks run in order and each returns early: missing access data, a
        /// non-200 status, an empty body, and a body that reports failure. Only when all pass is
        /// Success true, with the web service's Dados passed through unchanged.
        /// </summary>
        public APIResponse<List<ContaCorrenteEstruturada>> GetContaCorrenteGeralByNIF(string cnnIdent, string nif)
        {

            var svAc = new Faturacao.API.V1.AcessoAoServico(cnnIdent);

            var DadosAcesso = svAc.Get(1);

            // When TemDadosAcesso rejects the access record, no request is sent.
            if (!Faturacao.Helpers.Utils.TemDadosAcesso(DadosAcesso))
            {
                return new APIResponse<List<ContaCorrenteEstruturada>>
                {
                    Success = false,
                    Message = "Sem dados de acesso"
                };
            }

            var client = new RestClient(DadosAcesso.WsUrl);
            // HTTP basic authentication uses the access record's Nif as user name and its Secret
            // as password.
            client.Authenticator = new RestSharp.Authenticators.HttpBasicAuthenticator(DadosAcesso.Nif, DadosAcesso.Secret);

            // The NIF is appended as the last segment of the request path.
            var restRequest = new RestRequest("api/Primavera/Documentosv2/ExtratoCCGeral/" + nif, Method.GET);

            // RestSharp deserializes the JSON body into ServerRequest; when no response arrives
            // the status is not OK, so that case returns StatusDescription as the message.
            var response = client.Execute<ServerRequest<List<ContaCorrenteEstruturada>>>(restRequest);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                return new APIResponse<List<ContaCorrenteEstruturada>>
                {
                    Success = false,
                    Message = response.StatusDescription
                };
            }

            // A 200 response whose body could not be deserialized lands here with a generic
            // message.
            if (response.Data == null)
            {
                return new APIResponse<List<ContaCorrenteEstruturada>>
                {
                    Success = false,
                    Message = "Erro ao Processar Pedido"
                };
            }

            // The remote side can answer 200 and still report failure; its own message is passed
            // on.
            if (!response.Data.Success)
            {
                return new APIResponse<List<ContaCorrenteEstruturada>>
                {
                    Success = false,
                    Message = response.Data.Message
                };
            }

            return new APIResponse<List<ContaCorrenteEstruturada>>
            {
                Success = true,
                Message = "Sucesso",
                Dados = response.Data.Dados
            };
        }

        /// <summary>
        /// Returns the default series for an enum document type: the first TipoDocs entry whose
        /// code equals the enum's description, or "" when none matches.
        /// </summary>
        private string GetSeriePorDefeito(AcessoServico Ac, Faturacao.ExternalServices.TipoDocumento TipoDocumento)
        {
            var TipoDoc = Faturacao.Helpers.Utils.GetEnumDescription(TipoDocumento);
            var serie = "";

            var tipoDoc = Ac.TipoDocs.Find(x => x.CodTipoDoc == TipoDoc);
            if (tipoDoc != null)
            {
                serie = tipoDoc.SeriePorDefeito;
            }

            return serie;
        }

        /// <summary>
        /// Builds the credit-note documents still to be issued for the given agendas. It runs only
        /// when Mocambique is set and only when some NC line has an invoice id but no credit-note
        /// id. It gathers the plans, the stored "FA" documents for those invoices, and the
        /// invoices' cancelled or finished status from the version 3 web service, then hands each
        /// agenda with lines to GeraNotasCreditoProcessar with the shared credit-note series.
        /// </summary>
        public List<Faturacao.ExternalServices.Domain.Documento> GeraListaNotasDeCredito(DateTime DataDocumento, List<Faturacao.DBASE.Models.Agenda.Agenda> LstAg,string CnnIdent, bool Mocambique)
        {

            var ListaDocumentos = new List<Faturacao.ExternalServices.Domain.Documento>();

            // Without Mocambique, and with no agendas, the result is an empty list and no service
            // is called.
            if (!Mocambique)
            {
                return ListaDocumentos;
            }

            if (LstAg.Count == 0)
            {
                return ListaDocumentos;
            }

            var serviceAgendas = new Faturacao.DBASE.Services.Agendas.AgendaService();
            var lstIdsAgenda = LstAg.Select(x => x.ID).ToList();
            var dpLinhasAgendas = serviceAgendas.GetDicIdAgendaLinhasAgenda(lstIdsAgenda);

            var lstLinhasAgenda = dpLinhasAgendas.SelectMany(x => x.Value).ToList();

            // This Exists check exits before any plan, history or web-service call when no line
            // awaits a credit note.
            var ExistemLinhasAgendaSemNomeDoc = lstLinhasAgenda.Exists(x => x.NC == true && String.IsNullOrWhiteSpace(x.IdDocNC) && !String.IsNullOrWhiteSpace(x.IDdoc));

            if (!ExistemLinhasAgendaSemNomeDoc)
            {
                return ListaDocumentos;
            }

            var LinhasAgendasSemNomeDoc = lstLinhasAgenda.FindAll(x => x.NC == true && String.IsNullOrWhiteSpace(x.IdDocNC) && !String.IsNullOrWhiteSpace(x.IDdoc));
            // The set holds the invoice ids of the waiting NC lines and filters the stored history
            // below.
            var hashIdsDoc = new HashSet<string>(LinhasAgendasSemNomeDoc.Select(x => x.IDdoc).Distinct());

            var clPlanos = new Faturacao.API.V1.PlanosDePagamento(CnnIdent);
            var acAcesso = new Faturacao.API.V1.AcessoAoServico(CnnIdent);
            var dadosAcesso = acAcesso.Get(1);
            var lstAgendasIdPlano = serviceAgendas.GetIdsPlanoEmAgendas(LstAg.Select(x => x.ID).ToList());

            var lstPlanos = clPlanos.GetPorIds(lstAgendasIdPlano);
            // ToDictionary throws if GetPorIds returns the same plan Id twice.
            var DictPlanos = lstPlanos.ToDictionary(x => x.Id, y => y);

            var dbDocVendaService = new Faturacao.DBASE.Services.Documentos.DocumentosVendaService();
            // Only stored documents of type "FA" whose external id belongs to a waiting NC line
            // are kept.
            var dadosHistorico = dbDocVendaService.GetDocumentosAgenda(lstIdsAgenda).FindAll(y=>y.TipoDoc == "FA" && hashIdsDoc.Contains(y.ExternalIDdoc));

            var dcDadosHisto = new Dictionary<string, Faturacao.DBASE.Models.Documentos.DocumentoDeVenda>();
            foreach (var Linha in dadosHistorico)
            {
                // NIFEntidade is replaced with the entity code before the documents are passed on.
                if (Mocambique)
                {
                    Linha.NIFEntidade = Linha.CodEntidade;
                }

                // When several stored documents share an external id, only the first is kept.
                if (!dcDadosHisto.ContainsKey(Linha.ExternalIDdoc))
                {
                    dcDadosHisto.Add(Linha.ExternalIDdoc, Linha);
                }
            }

            var dcDocsCancelados = new Dictionary<string, Faturacao.ExternalServices.Domain.EstadoDocumento>();

            WsFaturacaoDocumentosV3 serviceDocs = new WsFaturacaoDocumentosV3(dadosAcesso);


            string erro = "";

            var lstDocsFAaVerificar = new List<string>(dcDadosHisto.Keys);

            // The status list is keyed by IdCabecDoc and only the first entry per id is kept; the
            // erro text is not examined, so an empty or partial list simply yields fewer entries.
            var LstDadosStatus = serviceDocs.GetDocsAnuladosOuTerminados(lstDocsFAaVerificar, out erro);

            foreach (var Doc in LstDadosStatus)
            {
                if (!dcDocsCancelados.ContainsKey(Doc.IdCabecDoc))
                {
                    dcDocsCancelados.Add(Doc.IdCabecDoc, Doc);
                }
            }

            // The credit-note series is read once and used for every agenda.
            var SerieDoc = GetSeriePorDefeito(dadosAcesso, Faturacao.ExternalServices.TipoDocumento.NotaDeCredito);

            foreach (Faturacao.DBASE.Models.Agenda.Agenda Ag in LstAg)
            {
                // Agendas with no entry in the line dictionary add nothing.
                if (dpLinhasAgendas.ContainsKey(Ag.ID))
                {
                    var Linhas = dpLinhasAgendas[Ag.ID];
                    ListaDocumentos.AddRange(
                            serviceAgendas.GeraNotasCreditoProcessar(dadosAcesso, DictPlanos, DataDocumento, dcDocsCancelados, dcDadosHisto, Ag, Linhas, SerieDoc)
                                );
                }
            }
            return ListaDocumentos;
        }

        /// <summary>
        /// Returns the default series for a non-credit-note document type, using access record 1 of
        /// the given connection; "" when the type has no entry.
        /// </summary>
        public string SeriesDoTipo(string CnnIdent, string tipoDoc)
        {
            var svAc = new Faturacao.API.V1.AcessoAoServico(CnnIdent);
            var Ac = svAc.Get(1);
            return GetSeriePorDefeito(Ac, false, tipoDoc);
        }

        public List<Faturacao.ExternalServices.Domain.Documento> GeraListaDocumentosAgendaAgrupado(int IdAgenda, int Ano, Faturacao.ExternalServices.Domain.DadosCliente DadosClienteAluno, string TipoDocumento, DateTime DataDocumento, DateTime DataVencimento, Dictionary<int, Artigos> DcProdutos, Dictionary<int, Responsavel> DcResponsaveis, List<Faturacao.DBASE.Models.Agenda.LinhaAgenda> Linhas, bool SetorPublico, string CnnIdent, bool Angola)
        {
            // A document date later than the due date is pulled back to the due date.
            if (DataDocumento > DataVencimento)
            {
                DataDocumento = DataVencimento;
            }

            // Only lines whose description and LinhaGuid are exactly "" are billed; a null in
            // either field excludes the line.
            var LinhasSemDescricaoDoc = Linhas.FindAll(x => x.DescricaoDocumento == "" && x.AgendaID == IdAgenda&&x.LinhaGuid == "");

            var ListaDocumentos = new List<Faturacao.ExternalServices.Domain.Documento>();
            // Plans are loaded for every line passed in, not only for those filtered above.
            var lstIdPlanos = Linhas.Select(x => x.IdPlano).Distinct().ToList();

            var clPlanos = new Faturacao.API.V1.PlanosDePagamento(CnnIdent);

            var lstPlanos = clPlanos.GetPorIds(lstIdPlanos);
            var DictPlanos = lstPlanos.ToDictionary(x => x.Id, y => y);

            var TipoFatura = Faturacao.Helpers.Utils.GetEnumDescription(Faturacao.ExternalServices.TipoDocumento.Fatura);
            var TipoNC = Faturacao.Helpers.Utils.GetEnumDescription(Faturacao.ExternalServices.TipoDocumento.NotaDeCredito);

            var TipoDocumentoUsar = TipoDocumento;

            var acAcesso = new Faturacao.API.V1.AcessoAoServico(CnnIdent);
            var Ac = acAcesso.Get(1);
            // Base series for the requested type, read once; each line may replace it below
            // through its plan.
            var SerieDoc = GetSeriePorDefeito(Ac, false, TipoDocumento);
            foreach (var Linha in LinhasSemDescricaoDoc)
            {
                // A line whose product is not in DcProdutos is skipped and produces no document
                // line.
                if (!DcProdutos.ContainsKey(Linha.IdProduto))
                {
                    continue;
                }

                var Artigo = DcProdutos[Linha.IdProduto];

                var NifResponsavel = "";
                var NomeResponsavel = "";
                int IdResponsavel = 0;
                string strAngola = "";

                var SerieDocResp = SerieDoc;

                if (DictPlanos.ContainsKey(Linha.IdPlano))
                {
                    var Plano = DictPlanos[Linha.IdPlano];
                    // EscolheSeriePlano receives the document type and the base series and returns
                    // the series for this line.
                    SerieDocResp = Plano.EscolheSeriePlano(TipoDocumentoUsar, SerieDoc);
                }

                // This empty client is used only when a responsible exists and is not billed in
                // the student's name; every other path replaces it with a clone of
                // DadosClienteAluno.
                var _cliente = new Faturacao.ExternalServices.Domain.DadosCliente();

                // Without a known responsible the student is the client; cloning keeps later
                // changes to the document's client off the shared DadosClienteAluno.
                if (!DcResponsaveis.ContainsKey(Linha.IdResponsavel))
                {
                    _cliente = DadosClienteAluno.Clone();
                }
                else
                {
                    var Responsavel = DcResponsaveis[Linha.IdResponsavel];
                    NifResponsavel = Responsavel.Nif;
                    NomeResponsavel = Responsavel.NomeResponsavel;
                    IdResponsavel = Responsavel.Id;

                    // The Obs text names the responsible: with Angola it is "Nome: ..., Cliente:
                    // NIF"; otherwise "Responsável pelo Pagamento NIF: ..." or, for the public
                    // sector, the same with "Ent:".
                    if (Angola)
                    {
                        strAngola = "Nome: " + NomeResponsavel + ", Cliente: " + Responsavel.Nif;
                    }
                    else
                    {
                        strAngola = "Responsável pelo Pagamento NIF: " + Responsavel.Nif + ", " + NomeResponsavel;
                        if (SetorPublico)
                        {
                            strAngola = "Responsável pelo Pagamento Ent: " + Responsavel.Nif + ", " + NomeResponsavel;
                        }
                    }

                    // Billing in the responsible's name copies the responsible's name, NIF,
                    // address, currency, country, billing NIF and entity code into the client;
                    // with Angola the Obs then names the student and the student's Nif instead.
                    if (!Responsavel.FaturarEmNomeAluno)
                    {
                        _cliente.Nome = Responsavel.NomeResponsavel;
                        _cliente.Nif = Responsavel.Nif;
                        _cliente.CodPostal = Responsavel.CodPostal;
                        _cliente.Localidade = Responsavel.Localidade;
                        _cliente.Moeda = Responsavel.Moeda;
                        _cliente.Morada = Responsavel.Morada;
                        _cliente.Country = Responsavel.Country;
                        _cliente.NIFFaturacao = Responsavel.NIFfaturacao;
                        _cliente.CodEntidade = Responsavel.CodEntidade;
                        if (Angola)
                        {
                            strAngola = "Nome: " + DadosClienteAluno.Nome + ", Processo: " + DadosClienteAluno.Nif;
                        }
                    }
                    else
                    {
                        _cliente = DadosClienteAluno.Clone();
                    }

                    // IdResponsavel is set on the client in both branches, including when the
                    // document is in the student's name.
                    _cliente.IdResponsavel = Responsavel.Id;
                }

                // Matching on these five fields decides merging: a second line with the same
                // client NIF, responsible NIF, agenda, series and type is appended to the existing
                // document instead of starting a new one.
                var DocumentosIgualResponsavel = ListaDocumentos.Find(x =>
                                           x.Cliente.Nif == _cliente.Nif &&
                                           x.NifResponsavel == NifResponsavel &&
                                           x.RefIdAgenda == IdAgenda &&
                                           x.Serie == SerieDocResp &&
                                           x.TipoDocumento == TipoDocumentoUsar);

                if (DocumentosIgualResponsavel == null)
                {
                    DocumentosIgualResponsavel = new Faturacao.ExternalServices.Domain.Documento();
                    DocumentosIgualResponsavel.AnoEconomico = Ano.ToString();
                    DocumentosIgualResponsavel.RefIdAgenda = IdAgenda;
                    DocumentosIgualResponsavel.NifResponsavel = NifResponsavel;
                    DocumentosIgualResponsavel.RefIdResponsavel = IdResponsavel;
                    DocumentosIgualResponsavel.Obs = strAngola;


                    DocumentosIgualResponsavel.DataDoc = DataDocumento;
                    DocumentosIgualResponsavel.DataVencimento = DataVencimento;
                    DocumentosIgualResponsavel.LinhasDoc = new List<Faturacao.ExternalServices.Domain.LinhasDocumento>();
                    DocumentosIgualResponsavel.TipoDocumento = TipoDocumentoUsar;
                    DocumentosIgualResponsavel.Serie = SerieDocResp;

                    // The product's VAT is written onto the caller's agenda line before
                    // ConvertLinhaDocumento, so the converted line and the agenda line both carry
                    // it.
                    Linha.Iva = Artigo.Iva;

                    var linhaDoc = Linha.ConvertLinhaDocumento(Artigo.Referencia);

                    linhaDoc.Iva = Artigo.Iva;
                    linhaDoc.RefLinhaAgenda = Linha;
                    linhaDoc.CodigoIva = Artigo.MotivoIsencao;
                    DocumentosIgualResponsavel.Cliente = _cliente;

                    // The line amount is made positive, so a negative agenda value still adds to
                    // the document total.
                    linhaDoc.Valor = Math.Abs(linhaDoc.Valor);

                    linhaDoc.PrecoUnitario = Linha.PrecoUnitario;
                    linhaDoc.QuantVariavel = Linha.QuantVariavel;
                    linhaDoc.Quantidade = Linha.Quantidade;
                    DocumentosIgualResponsavel.LinhasDoc.Add(linhaDoc);

                    // The total is recalculated from all lines after each addition, so it always
                    // equals the sum of the positive line amounts.
                    DocumentosIgualResponsavel.TotalDocumento = DocumentosIgualResponsavel.LinhasDoc.Sum(x => x.Valor);
                    ListaDocumentos.Add(DocumentosIgualResponsavel);
                }
                else
                {
                    // Same line building as above, appended to the matching document whose header
                    // is already set.
                    Linha.Iva = Artigo.Iva;
                    var linhaDoc = Linha.ConvertLinhaDocumento(Artigo.Referencia);

                    linhaDoc.Iva = Artigo.Iva;
                    linhaDoc.RefLinhaAgenda = Linha;
                    linhaDoc.CodigoIva = Artigo.MotivoIsencao;

                    linhaDoc.Valor = Math.Abs(linhaDoc.Valor);
                    linhaDoc.PrecoUnitario = Linha.PrecoUnitario;
                    linhaDoc.QuantVariavel = Linha.QuantVariavel;
                    linhaDoc.Quantidade = Linha.Quantidade;
                    DocumentosIgualResponsavel.LinhasDoc.Add(linhaDoc);

                    DocumentosIgualResponsavel.TotalDocumento = DocumentosIgualResponsavel.LinhasDoc.Sum(x => x.Valor);
                }

            }

            return ListaDocumentos;
        }

        /// <summary>
        /// Same filtering, series choice and client choice as GeraListaDocumentosAgendaAgrupado,
        /// but every billed line becomes its own document with one line. For example, two lines for
        /// the same responsible produce two documents, each total equal to its line's absolute
        /// value. When a responsible is billed in their own name outside Angola, Obs is left empty
        /// here, where the grouped method keeps the responsible text.
        /// </summary>
        public List<Faturacao.ExternalServices.Domain.Documento> GeraListaDocumentosAgendaIndividual(int IdAgenda, int Ano, Faturacao.ExternalServices.Domain.DadosCliente DadosClienteAluno, string TipoDocumento, DateTime DataDocumento, DateTime DataVencimento, Dictionary<int, Artigos> DcProdutos, Dictionary<int, Responsavel> DcResponsaveis, List<Faturacao.DBASE.Models.Agenda.LinhaAgenda> Linhas, bool SetorPublico, string CnnIdent, bool Angola)
        {
            if (DataDocumento > DataVencimento)
            {
                DataDocumento = DataVencimento;
            }

            // Lines are billed only when description and LinhaGuid are exactly ""; those already
            // tied to a document are left out.
            var LinhasSemDescricaoDoc = Linhas.FindAll(x => x.DescricaoDocumento == "" && x.AgendaID == IdAgenda && x.LinhaGuid == "");

            var ListaDocumentos = new List<Faturacao.ExternalServices.Domain.Documento>();
            var lstIdPlanos = Linhas.Select(x => x.IdPlano).Distinct().ToList();

            var clPlanos = new Faturacao.API.V1.PlanosDePagamento(CnnIdent);

            var lstPlanos = clPlanos.GetPorIds(lstIdPlanos);
            var DictPlanos = lstPlanos.ToDictionary(x => x.Id, y => y);

            var TipoFatura = Faturacao.Helpers.Utils.GetEnumDescription(Faturacao.ExternalServices.TipoDocumento.Fatura);
            var TipoNC = Faturacao.Helpers.Utils.GetEnumDescription(Faturacao.ExternalServices.TipoDocumento.NotaDeCredito);

            var TipoDocumentoUsar = TipoDocumento;

            var acAcesso = new Faturacao.API.V1.AcessoAoServico(CnnIdent);
            var Ac = acAcesso.Get(1);
            var SerieDoc = GetSeriePorDefeito(Ac, false, TipoDocumento);

            foreach (var Linha in LinhasSemDescricaoDoc)
            {
                // Lines with unknown products are dropped without creating a document.
                if (!DcProdutos.ContainsKey(Linha.IdProduto))
                {
                    continue;
                }

                var _cliente = new Faturacao.ExternalServices.Domain.DadosCliente();
                var Artigo = DcProdutos[Linha.IdProduto];

                var NifResponsavel = "";
                var NomeResponsavel = "";
                int IdResponsavel = 0;
                string strAngola = "";

                var SerieDocResp = SerieDoc;

                if (DictPlanos.ContainsKey(Linha.IdPlano))
                {
                    var Plano = DictPlanos[Linha.IdPlano];
                    SerieDocResp = Plano.EscolheSeriePlano(TipoDocumentoUsar, SerieDoc);
                }

                if (!DcResponsaveis.ContainsKey(Linha.IdResponsavel))
                {
                    _cliente = DadosClienteAluno.Clone();
                }
                else
                {
                    var Responsavel = DcResponsaveis[Linha.IdResponsavel];
                    NifResponsavel = Responsavel.Nif;
                    NomeResponsavel = Responsavel.NomeResponsavel;
                    IdResponsavel = Responsavel.Id;

                    if (Angola)
                    {
                        strAngola = "Nome: " + NomeResponsavel + ", Cliente: " + Responsavel.Nif;
                    }
                    else
                    {
                        strAngola = "Responsável pelo Pagamento NIF: " + Responsavel.Nif + ", " + NomeResponsavel;
                        if (SetorPublico)
                        {
                            strAngola = "Responsável pelo Pagamento Ent: " + Responsavel.Nif + ", " + NomeResponsavel;
                        }
                    }

                    if (!Responsavel.FaturarEmNomeAluno)
                    {
                        _cliente.Nome = Responsavel.NomeResponsavel;
                        _cliente.Nif = Responsavel.Nif;
                        _cliente.CodPostal = Responsavel.CodPostal;
                        _cliente.Localidade = Responsavel.Localidade;
                        _cliente.Moeda = Responsavel.Moeda;
                        _cliente.Morada = Responsavel.Morada;
                        _cliente.Country = Responsavel.Country;
                        _cliente.NIFFaturacao = Responsavel.NIFfaturacao;
                        _cliente.CodEntidade = Responsavel.CodEntidade;
                        if (Angola)
                        {
                            strAngola = "Nome: " + DadosClienteAluno.Nome + ", Processo: " + DadosClienteAluno.Nif;
                        }
                        else
                        {
                            // Outside Angola, billing in the responsible's name clears the
                            // responsible note set above.
                            strAngola = "";
                        }
                    }
                    else
                    {
                        _cliente = DadosClienteAluno.Clone();
                    }
                    _cliente.IdResponsavel = Responsavel.Id;
                }
                // A fresh document per line: no search for an existing document takes place here.
                var DocumentosIgualResponsavel = new Faturacao.ExternalServices.Domain.Documento();
                DocumentosIgualResponsavel.AnoEconomico = Ano.ToString();
                DocumentosIgualResponsavel.RefIdAgenda = IdAgenda;
                DocumentosIgualResponsavel.NifResponsavel = NifResponsavel;
                DocumentosIgualResponsavel.RefIdResponsavel = IdResponsavel;
                DocumentosIgualResponsavel.Obs = strAngola;
                DocumentosIgualResponsavel.DataDoc = DataDocumento;
                DocumentosIgualResponsavel.DataVencimento = DataVencimento;
                DocumentosIgualResponsavel.LinhasDoc = new List<Faturacao.ExternalServices.Domain.LinhasDocumento>();
                DocumentosIgualResponsavel.TipoDocumento = TipoDocumentoUsar;
                DocumentosIgualResponsavel.Serie = SerieDocResp;

                Linha.Iva = Artigo.Iva;
                var linhaDoc = Linha.ConvertLinhaDocumento(Artigo.Referencia);

                linhaDoc.Iva = Artigo.Iva;
                linhaDoc.RefLinhaAgenda = Linha;
                linhaDoc.CodigoIva = Artigo.MotivoIsencao;

                DocumentosIgualResponsavel.Cliente = _cliente;

                // Amounts are made positive here too, so TotalDocumento on the next line equals
                // the absolute value of the line.
                linhaDoc.Valor = Math.Abs(linhaDoc.Valor);

                linhaDoc.PrecoUnitario = Linha.PrecoUnitario;
                linhaDoc.QuantVariavel = Linha.QuantVariavel;
                linhaDoc.Quantidade = Linha.Quantidade;
                DocumentosIgualResponsavel.LinhasDoc.Add(linhaDoc);

                DocumentosIgualResponsavel.TotalDocumento = DocumentosIgualResponsavel.LinhasDoc.Sum(x => x.Valor);
                ListaDocumentos.Add(DocumentosIgualResponsavel);

            }

            return ListaDocumentos;
        }

        /// <summary>
        /// Calls AtribuiDadosDocumentoParaVerificacao on every document except those whose type
        /// equals the pro-forma description; the documents are changed in place and nothing is
        /// returned.
        /// </summary>
        public void AtribuirGuidsDocumentosLinhaAgenda(List<Faturacao.ExternalServices.Domain.Documento> ListaDocs)
        {
            foreach (var Doc in ListaDocs)
            {
                if (Doc.TipoDocumento!=Faturacao.Helpers.Utils.GetEnumDescription(ExternalServices.TipoDocumento.FaturaProForma))
                {
                    Doc.AtribuiDadosDocumentoParaVerificacao();
                }
            }
        }

        /// <summary>
        /// Builds a bank remittance from the direct-debit invoices in LstDocs through
        /// RemessasBanco.ProcessaRemBancariaAgendaDocs. The collection date is the due date of the
        /// first document in the list, even when that document is not a direct debit. An empty
        /// list, or one with no invoice whose ModoPag is "DD", returns a new empty RemessaBancaria
        /// without calling the service.
        /// </summary>
        public RemessaBancaria CriaRemessaComBaseDocumentos(List<Faturacao.ExternalServices.Domain.Documento> LstDocs, int Ano, string CnnIdent)
        {

            if (LstDocs.Count == 0)
            {
                return new RemessaBancaria();
            }

            var DataCobranca = LstDocs.FirstOrDefault().DataVencimento;
            var TipoFatura = Faturacao.Helpers.Utils.GetEnumDescription(Faturacao.ExternalServices.TipoDocumento.Fatura);

            // Only documents with ModoPag "DD" and the invoice type code are collected; other
            // documents in the list only supply the collection date.
            var LstFatSEPA = LstDocs.FindAll(x => x.ModoPag == "DD" && x.TipoDocumento == TipoFatura);

            if (LstFatSEPA.Count == 0)
            {
                return new RemessaBancaria();
            }
            var service = new RemessasBanco(CnnIdent);

            return service.ProcessaRemBancariaAgendaDocs(Ano, LstFatSEPA, DataCobranca);
        }

        /// <summary>
        /// Returns the messages for any problem found in the creditor's data and in the active
        /// mandates of the given NIFs; an empty list means all checks passed. An empty input
        /// returns one message rather than an empty list, and a NIF without an active mandate
        /// produces no message at all.
        /// </summary>
        public List<string> ValidaContasBancarias(List<string> LstNifs, string CnnIdent)
        {
            var listaErrosValidacao = new List<string>();
            if (LstNifs.Count == 0)
            {
                listaErrosValidacao.Add("Não há dados para validar.");
                return listaErrosValidacao;
            }

            var serviceMandatos = new MandatosCliente(CnnIdent);
            var serviceDadosCredor = new DadosDoCredor(CnnIdent);

            var lstMandatosAtuais = serviceMandatos.GetAtivos();
            // Mandates are filtered with List.Contains, so the cost grows with mandates times
            // NIFs.
            var LstMandatos = lstMandatosAtuais.FindAll(x => LstNifs.Contains(x.NIF));
            var Dados = serviceDadosCredor.Get(1);
            // Without creditor data the method returns at once and no mandate is checked.
            if (Dados == null)
            {
                listaErrosValidacao.Add("Não há dados referentes ao Credor.");
                return listaErrosValidacao;
            }
            // The creditor checks do not stop at the first problem; each failing field adds its
            // own message.
            if (String.IsNullOrWhiteSpace(Dados.NumSEPA))
            {
                listaErrosValidacao.Add("O Nº de identificação de credor CEPA é inválido.");
            }
            if (String.IsNullOrWhiteSpace(Dados.NomeCredor))
            {
                listaErrosValidacao.Add("O Nome do Credor é inválido.");
            }
            if (!Faturacao.Helpers.Utils.IsValidateIBAN(Dados.IBAN))
            {
                listaErrosValidacao.Add("O IBAN do Credor " + Dados.NomeCredor + " é inválido.");
            }
            if (!Faturacao.Helpers.Utils.IsValidSwift(Dados.BIC))
            {
                listaErrosValidacao.Add("O B.I.C do Credor " + Dados.NomeCredor + " é inválido.");
            }

            // Each mandate can add up to three messages: missing authorization number, invalid
            // IBAN and invalid BIC.
            foreach (var Mand in LstMandatos)
            {
                if (String.IsNullOrWhiteSpace(Mand.GetMandatoStr()))
                {
                    listaErrosValidacao.Add("O Cliente " + Mand.NomeCliente + ", NIF " + Mand.NIF + ", Não tem nº autorizacao para débito direto.");
                }

                if (!Faturacao.Helpers.Utils.IsValidateIBAN(Mand.IBAN))
                {
                    listaErrosValidacao.Add("O Cliente " + Mand.NomeCliente + ", NIF " + Mand.NIF +
                        ", Nº Autorizacao " + Mand.GetMandatoStr() + ", Tem o IBAN inválido.");
                }
                if (!Faturacao.Helpers.Utils.IsValidSwift(Mand.BIC))
                {
                    listaErrosValidacao.Add("O Cliente " + Mand.NomeCliente + ", NIF " + Mand.NIF +
                        ", Nº Autorizacao " + Mand.GetMandatoStr() + ", Tem o B.I.C inválido.");
                }
            }

            return listaErrosValidacao;
        }

        /// <summary>
        /// Checks a remittance's lines against SEPA sequence rules and each mandate's last recorded
        /// collection, returning messages and filling ListaErrosNifs with the NIF of every rejected
        /// line. The passed list is replaced, not added to. In the second loop the first failing
        /// rule per line adds its message and skips the rest. For example, with a last FRST
        /// collection on day D, an RCUR line collected on D+3 is rejected because 3 is under 4, and
        /// the message gives D+4 as the earliest valid date.
        /// </summary>
        public List<string> ValidaDataCobranca(RemessaBancaria Rem, string CnnIdent, ref List<string> ListaErrosNifs)
        {
            ListaErrosNifs = new List<string>();

            var listaErrosValidacao = new List<string>();

            var serviceRemessasBanco = new RemessasBanco(CnnIdent);

            var dbEstadosCobrancaMandatos = serviceRemessasBanco.GetInformacaoMandatosUltimaCobranca();

            var lstValidar = new List<String>();

            // A mandate's second and later FRST lines in the same remittance each add a message
            // and the line's NIF; the first FRST line of a mandate adds nothing here.
            foreach (var Linha in Rem.LinhasRem.FindAll(x => x.EstadoCobranca == "FRST"))
            {
                if (lstValidar.Contains(Linha.Mandato))
                {
                    var Erro = "O Mandato Nº" + Linha.Mandato + ", tem mais que uma cobrança INICIAL para " + Rem.DataCobranca.ToString("dd-MM-yyyy") + "\r\n";
                    Erro += "Só pode enviar uma cobrança INICIAL nesta data para o Mandato Nº " + Linha.Mandato;
                    listaErrosValidacao.Add(Erro);
                    ListaErrosNifs.Add(Linha.NIF);
                }
                lstValidar.Add(Linha.Mandato);
            }
            // Lines whose mandate has no recorded collection pass every check below.
            foreach (var Linha in Rem.LinhasRem)
            {
                if (dbEstadosCobrancaMandatos.ContainsKey(Linha.Mandato))
                {
                    var ligacaoMandaparaRemessa = dbEstadosCobrancaMandatos[Linha.Mandato];
                    // A last collection with reversal code "RS01" blocks any RCUR line for that
                    // mandate.
                    if (ligacaoMandaparaRemessa.CodigoReversao == "RS01" && Linha.EstadoCobranca == "RCUR")
                    {
                        listaErrosValidacao.Add("O Mandato Nº"
                           + Linha.Mandato + ", estado da cobrança " + Linha.EstadoCobranca
                           + ", não será válido para ficheiro. Recomenda-se que se crie um novo mandato."
                           );
                        ListaErrosNifs.Add(Linha.NIF);
                        continue;
                    }

                    // An FRST line on the very date of a previous FRST collection is rejected.
                    if (Rem.DataCobranca == ligacaoMandaparaRemessa.DataCobranca && Linha.EstadoCobranca == "FRST"
                        && ligacaoMandaparaRemessa.EstadoTipoCobranca == "FRST")
                    {
                        listaErrosValidacao.Add("O Mandato Nº"
                           + Linha.Mandato + ", já tem uma cobrança inicial nesta data e não pode ser cobrado.");
                        ListaErrosNifs.Add(Linha.NIF);
                        continue;
                    }

                    // An FRST line after an RCUR collection is rejected: the mandate was already
                    // in recurring use.
                    if (Linha.EstadoCobranca == "FRST" && ligacaoMandaparaRemessa.EstadoTipoCobranca == "RCUR")
                    {
                        var Erro = "O Mandato Nº"
                           + Linha.Mandato + ", tem como ultima cobrança o estado " + ligacaoMandaparaRemessa.EstadoTipoCobranca + ", na data " + ligacaoMandaparaRemessa.DataCobranca.ToString("dd-MM-yyyy") + "\r\n";
                        Erro += "e foi alterado para FRST. Esta alteração irá dar origem a rejeição no CEPA.";
                        listaErrosValidacao.Add(Erro);
                        ListaErrosNifs.Add(Linha.NIF);
                        continue;
                    }

                    // An FRST line after an FRST collection on another date is rejected; the
                    // same-date case was caught above.
                    if (Linha.EstadoCobranca == "FRST" && ligacaoMandaparaRemessa.EstadoTipoCobranca == "FRST")
                    {
                        var Erro = "O Mandato Nº"
                           + Linha.Mandato + ", tem como ultima cobrança o estado " + ligacaoMandaparaRemessa.EstadoTipoCobranca + ", na data " + ligacaoMandaparaRemessa.DataCobranca.ToString("dd-MM-yyyy") + ".\r\n";
                        Erro += "Deve alterar este estado para RCUR, ou criar um novo mandato.";
                        listaErrosValidacao.Add(Erro);
                        ListaErrosNifs.Add(Linha.NIF);
                        continue;
                    }

                    // Subtracting dates gives whole days, so an RCUR line must come at least 4
                    // days after the initial FRST collection.
                    if (Linha.EstadoCobranca == "RCUR" && ligacaoMandaparaRemessa.EstadoTipoCobranca == "FRST")
                    {
                        var diasSubtraidos = (Rem.DataCobranca - ligacaoMandaparaRemessa.DataCobranca).Days;
                        if (diasSubtraidos < 4)
                        {
                            var Erro = "O Mandato Nº"
                           + Linha.Mandato + ", tem uma cobrança inicial em "
                           + ligacaoMandaparaRemessa.DataCobranca.ToString("dd-MM-yyyy") + " e está a tentar fazer uma cobrança recorrente em " + Rem.DataCobranca.ToString("dd-MM-yyyy") + "\r\n";
                            Erro += "Esta cobrança deve ser efetuada a partir de " + ligacaoMandaparaRemessa.DataCobranca.AddDays(4).ToString("dd-MM-yyyy");

                            listaErrosValidacao.Add(Erro);
                            ListaErrosNifs.Add(Linha.NIF);
                            continue;
                        }
                    }

                    // An RCUR line dated before the last RCUR collection is rejected; the same day
                    // passes because 0 is not below 0.
                    if (Linha.EstadoCobranca == "RCUR" && ligacaoMandaparaRemessa.EstadoTipoCobranca == "RCUR")
                    {
                        var diasSubtraidos = (Rem.DataCobranca - ligacaoMandaparaRemessa.DataCobranca).Days;
                        if (diasSubtraidos < 0)
                        {
                            var Erro = "O Mandato Nº"
                           + Linha.Mandato + ", tem uma cobrança anterior em "
                           + ligacaoMandaparaRemessa.DataCobranca.ToString("dd-MM-yyyy") + "\r\n";
                            Erro += "A data de cobrança deve ser superior ou igual a " + ligacaoMandaparaRemessa.DataCobranca.ToString("dd-MM-yyyy");

                            listaErrosValidacao.Add(Erro);
                            ListaErrosNifs.Add(Linha.NIF);
                            continue;
                        }
                    }

                    if (Linha.EstadoCobranca == "FRST" && ligacaoMandaparaRemessa.EstadoTipoCobranca == "RCUR")
                    {
                        var diasSubtraidos = (Rem.DataCobranca - ligacaoMandaparaRemessa.DataCobranca).Days;
                        if (diasSubtraidos < 0)

                        {
                            var Erro = "O Mandato Nº"
                           + Linha.Mandato + ", tem uma cobrança anterior em "
                           + ligacaoMandaparaRemessa.DataCobranca.ToString("dd-MM-yyyy") + "\r\n";
                            Erro += "A data de cobrança deve ser superior ou igual a " + ligacaoMandaparaRemessa.DataCobranca.ToString("dd-MM-yyyy");

                            listaErrosValidacao.Add(Erro);
                            ListaErrosNifs.Add(Linha.NIF);
                            continue;
                        }
                    }

                    // Given the checks above, an FRST line reaches here only when the mandate's
                    // last collection is neither FRST nor RCUR. If the mandate has several FRST
                    // lines, each of them adds this message, on top of those from the first loop.
                    if (Linha.EstadoCobranca == "FRST")
                    {
                        var lstCobrFRST = Rem.LinhasRem.FindAll(x => x.Mandato == Linha.Mandato && x.EstadoCobranca == "FRST");
                        if (lstCobrFRST.Count > 1)
                        {
                            var Erro = "O Mandato Nº"
                           + Linha.Mandato + ", tem mais que uma cobrança INICIAL para " + ligacaoMandaparaRemessa.DataCobranca.ToString("dd-MM-yyyy") + "\r\n";
                            Erro += "Só pode enviar uma cobrança INICIAL nesta data para o Mandato Nº " + Linha.Mandato;
                            listaErrosValidacao.Add(Erro);
                            ListaErrosNifs.Add(Linha.NIF);
                        }
                    }
                }
            }
            return listaErrosValidacao;
        }

        /// <summary>
        /// Builds the SEPA direct-debit XML as a string without saving a file or record: it gives a
        /// new FicheiroSEPA a message id, turns each remittance line into a movement, and makes one
        /// payment block per distinct EstadoCobranca. Each block id is MsgId, type and remittance
        /// id joined with "-", such as "&lt;MsgId&gt;-RCUR-15" for remittance 15. A null remittance
        /// returns "".
        /// </summary>
        public string GerarSepaXMLCobrancaPrevisao(ref RemessaBancaria Remessa, string CnnIdent)
        {
            if (Remessa == null)
            {
                return "";
            }
            var DataAtual = DateTime.Now;

            CEPAservice cepa = new CEPAservice();

            var serviceDadosCredor = new DadosDoCredor(CnnIdent);

            var strSegundos = DataAtual.ToString("yyyyMMddHHmmss");

            var FicheiroSEPA = new FicheiroSEPA(0, "", DataAtual, "");

            // The message id is set in memory only; this record is never saved, so each call gets
            // its own id.
            FicheiroSEPA.SetMsgId();

            var Dados = serviceDadosCredor.Get(1);

            List<Faturacao.ExternalServices.Domain.DadosFicheiroBanco.InformacaoPagamento> pag = new List<Faturacao.ExternalServices.Domain.DadosFicheiroBanco.InformacaoPagamento>();
            List<Faturacao.ExternalServices.Domain.DadosFicheiroBanco.InformacaoPagamento.Movimentos> movs = new List<Faturacao.ExternalServices.Domain.DadosFicheiroBanco.InformacaoPagamento.Movimentos>();

            // Each remittance line becomes one movement carrying its IBAN, BIC, total, mandate,
            // authorization date, client name, reference and collection types.
            foreach (var Linha in Remessa.LinhasRem)
            {
                var strDataAutorizacao = Linha.DataAutorizacao.ToString("yyyy-MM-dd");

                var LinhaMovimento = new Faturacao.ExternalServices.Domain.DadosFicheiroBanco.InformacaoPagamento.Movimentos(
                    Linha.IBAN,
                    Linha.SwiftBIC,
                    Linha.TotalDocumento,
                    Linha.Mandato,
                    Linha.DataAutorizacao,
                    Linha.NomeCliente,
                    Linha.Referencia,
                    Linha.TipoCobranca
                    , Linha.EstadoCobranca);

                movs.Add(LinhaMovimento);
            }

            // Sequence types keep the order in which they first appear in the remittance lines,
            // and that is the order of the payment blocks.
            var LstTipos = movs.Select(x => x.EstadoCobranca).Distinct().ToList();

            foreach (var Tipo in LstTipos)
            {
                var lstMov = movs.FindAll(x => x.EstadoCobranca == Tipo);
                var strPMIId = FicheiroSEPA.MsgId + "-" + Tipo + "-" + Remessa.Id.ToString();
                // Every payment block uses the creditor's name, IBAN, BIC and SEPA number from
                // DadosDoCredor record 1.
                var NovoPag = new Faturacao.ExternalServices.Domain.DadosFicheiroBanco.InformacaoPagamento(Tipo, strPMIId, Remessa.DataCobranca, Dados.NomeCredor, Dados.IBAN, Dados.BIC, Dados.NumSEPA, lstMov);
                pag.Add(NovoPag);
            }

            var DadosFicheiro = new Faturacao.ExternalServices.Domain.DadosFicheiroBanco(DataAtual, FicheiroSEPA.MsgId, Dados.NomeCredor, pag);

            return cepa.GeraFicheiroSEPA_XML(DadosFicheiro);
        }

        /// <summary>
        /// Writes the remittance's SEPA file into FICHEIROS_SEPA under PhysicalWebPath and returns
        /// its file record. When the remittance already points to a file record, its PathFile and
        /// MsgId are reused, so the file at that path is written again; otherwise a record is
        /// created and saved and the remittance is relinked to it. A null remittance returns null
        /// before the folder or any record is touched.
        /// </summary>
        public FicheiroSEPA GerarSepaCobranca(ref RemessaBancaria Remessa, string PhysicalWebPath, string CnnIdent)
        {
            if (Remessa == null)
            {
                return null;
            }
            var DataAtual = DateTime.Now;

            CEPAservice cepa = new CEPAservice();

            string Caminho = PhysicalWebPath;
            string CaminhoFicheiroSEPA = Path.Combine(Caminho, "FICHEIROS_SEPA");

            // The folder is created on demand, so the first call on a new server needs no setup.
            if (!Directory.Exists(CaminhoFicheiroSEPA))
            {
                Directory.CreateDirectory(CaminhoFicheiroSEPA);
            }

            var serviceFicheiroSEPA = new FichSEPA(CnnIdent);
            var serviceRemessasBanco = new RemessasBanco(CnnIdent);
            var serviceDadosCredor = new DadosDoCredor(CnnIdent);

            var FicheiroSEPA = serviceFicheiroSEPA.Get(Remessa.IdFicheiro);

            // An id that does not resolve is treated like a remittance with no file, so a new
            // record is created.
            if (FicheiroSEPA == null)
            {
                FicheiroSEPA = new FicheiroSEPA();
            }
            var PathFile = FicheiroSEPA.PathFile;

            // Id 0 marks an unsaved record; it must be saved before UpdateIdFicheiro so the
            // remittance can point to the new Id, and the returned Remessa replaces the caller's
            // through ref.
            if (FicheiroSEPA.Id == 0)
            {
                var strSegundos = DataAtual.ToString("yyyyMMddHHmmss");
                // The name is the current time to the second followed by "PAIN008.xml", so two new
                // files created in the same second get the same path.
                var NomeFicheiro = strSegundos + "PAIN008.xml";

                PathFile = Path.Combine(CaminhoFicheiroSEPA, NomeFicheiro);

                FicheiroSEPA.DataCriacao = DataAtual;
                FicheiroSEPA.NomeFicheiro = NomeFicheiro;
                FicheiroSEPA.PathFile = PathFile;

                FicheiroSEPA = serviceFicheiroSEPA.Save(FicheiroSEPA);

                Remessa = serviceRemessasBanco.UpdateIdFicheiro(Remessa, FicheiroSEPA.Id);
            }

            var Dados = serviceDadosCredor.Get(1);

            List<Faturacao.ExternalServices.Domain.DadosFicheiroBanco.InformacaoPagamento> pag = new List<Faturacao.ExternalServices.Domain.DadosFicheiroBanco.InformacaoPagamento>();
            List<Faturacao.ExternalServices.Domain.DadosFicheiroBanco.InformacaoPagamento.Movimentos> movs = new List<Faturacao.ExternalServices.Domain.DadosFicheiroBanco.InformacaoPagamento.Movimentos>();

            foreach (var Linha in Remessa.LinhasRem)
            {
                var strDataAutorizacao = Linha.DataAutorizacao.ToString("yyyy-MM-dd");

                var LinhaMovimento = new Faturacao.ExternalServices.Domain.DadosFicheiroBanco.InformacaoPagamento.Movimentos(
                    Linha.IBAN,
                    Linha.SwiftBIC,
                    Linha.TotalDocumento,
                    Linha.Mandato,
                    Linha.DataAutorizacao,
                    Linha.NomeCliente,
                    Linha.Referencia,
                    Linha.TipoCobranca
                    , Linha.EstadoCobranca);

                movs.Add(LinhaMovimento);
            }

            var LstTipos = movs.Select(x => x.EstadoCobranca).Distinct().ToList();

            foreach (var Tipo in LstTipos)
            {
                var lstMov = movs.FindAll(x => x.EstadoCobranca == Tipo);
                // Block ids use the MsgId of the saved or reused file record, joined with the type
                // and remittance id.
                var strPMIId = FicheiroSEPA.MsgId + "-" + Tipo + "-" + Remessa.Id.ToString();
                var NovoPag = new Faturacao.ExternalServices.Domain.DadosFicheiroBanco.InformacaoPagamento(Tipo, strPMIId, Remessa.DataCobranca, Dados.NomeCredor, Dados.IBAN, Dados.BIC, Dados.NumSEPA, lstMov);
                pag.Add(NovoPag);
            }

            var DadosFicheiro = new Faturacao.ExternalServices.Domain.DadosFicheiroBanco(DataAtual, FicheiroSEPA.MsgId, Dados.NomeCredor, pag);

            // The XML is written to PathFile, the new path for a new record or the stored path for
            // an existing one.
            cepa.GeraFicheiroSEPA(DadosFicheiro, PathFile);

            return FicheiroSEPA;
        }

        /// <summary>
        /// Builds a receipts report for a date range, with one row per payment mode, NIF, day and
        /// user. It takes account-extract documents of the receipt types, optionally keeps only one
        /// user's documents, tags each document with the user from the emission logs, and sums
        /// totals per group. For example, two receipts for one NIF, day, mode and user with totals
        /// -10 and -15.5 give one row of 25.5. Mode codes are shown with their web-service
        /// descriptions.
        /// </summary>
        public List<Faturacao.ExternalServices.Domain.ExtratoDocumentosContaCorrente> GetMapaRecebimentosModoPagamento(string CnnIdent, DateTime DataInicial, DateTime DataFinal, string IdUtilizador)
        {

            var LstResposta = new List<Faturacao.ExternalServices.Domain.ExtratoDocumentosContaCorrente>();

            var svAc = new Faturacao.API.V1.AcessoAoServico(CnnIdent);

            var Ac = svAc.Get(1);

            // A missing access record is replaced by an empty one so the web-service client can
            // still be built.
            if (Ac == null)
            {
                Ac = new AcessoServico(0, "", "", "", false, false);
            }

            string erro = "";
            var svDocs = new Faturacao.ExternalServices.WebServiceFaturacao.WsFaturacaoDocumentosV2(Ac);

            // An empty NIF is passed as the filter, with the requested dates; a null result
            // returns an empty report.
            var FAC = svDocs.GetExtratoDocumentosContaCorrente("", DataInicial, DataFinal, out erro);

            var TipoFACRec = Faturacao.Helpers.Utils.GetEnumDescription(Faturacao.ExternalServices.TipoDocumento.FaturaRecibo);
            var TipoRec = Faturacao.Helpers.Utils.GetEnumDescription(Faturacao.ExternalServices.TipoDocumento.Recibo);
            var TipoNPC = Faturacao.Helpers.Utils.GetEnumDescription(Faturacao.ExternalServices.TipoDocumento.PagamentoAClientes);
            var TipoRec2 = Faturacao.Helpers.Utils.GetEnumDescription(Faturacao.ExternalServices.TipoDocumento.RecebimentoClientes2);
            var TipoRAD = "RAD";

            // Only these five types count as receipts; "RAD" is compared as a literal code.
            var DocsRecebimentos = new List<string>() { TipoFACRec, TipoRec, TipoNPC, TipoRec2, TipoRAD };

            if (FAC == null)
            {
                return LstResposta;
            }

            // Sorting before grouping makes rows come out by date and then payment mode, since
            // each group takes the place of its first document.
            FAC = FAC.OrderBy(x => x.DataDoc).ThenBy(y => y.ModoPag).ToList();

            // Dates are compared without time, so both range ends are inclusive.
            FAC = FAC.FindAll(x => x.DataDoc.Date >= DataInicial.Date && x.DataDoc.Date <= DataFinal.Date && DocsRecebimentos.Contains(x.TipoDoc));

            var ModosPagamentoAcesso = new Dictionary<string, string>();

            var LstModosPagamento = svDocs.GetModosPagamento(ref erro);

            // Payment-mode codes map to descriptions; the first description per code is kept.
            foreach (var ModoPagAcesso in LstModosPagamento)
            {
                if (!ModosPagamentoAcesso.ContainsKey(ModoPagAcesso.CodMov))
                {
                    ModosPagamentoAcesso.Add(ModoPagAcesso.CodMov, ModoPagAcesso.Desc);
                }
            }

            var ExisteDocumentoRAD = FAC.Exists(x => x.TipoDoc == TipoRAD);

            var twRegistos = new Faturacao.Logs.LogsService();
            var lstUsersDocs = new List<EmissaoFaturaRecibo>();
            var lstPendentes = new List<EmissaoPendente>();

            // "0" means all users. Any other id keeps only documents that user emitted, in an
            // emission record or a pending emission. Pending RAD emissions are loaded only when a
            // RAD document is present in the period.
            if (IdUtilizador != "0")
            {
                // The user's emission records and, when an "RAD" document exists in the range,
                // their pending emissions supply the ids a document must have to stay in the
                // report.
                var ListaDocsUser = twRegistos.GetEmissaoFaturaRecibo(IdUtilizador);

                lstUsersDocs = ListaDocsUser.ToList();
                if (ExisteDocumentoRAD)
                {
                    lstPendentes = twRegistos.GetEmissaoPendentes(IdUtilizador).ToList();
                }

                var idsDocsUser = ListaDocsUser.Select(x => x.IDDoc).Concat(lstPendentes.Select(x => x.IDDoc));

                FAC = FAC.Where(x => idsDocsUser.Contains(x.IdDoc)).ToList();
            }
            else
            {
                // For all users every emission record is loaded, plus all pending ones when an
                // "RAD" document exists, so each document can still be tagged with its user.
                lstUsersDocs = twRegistos.ReadAll().ToList();
                if (ExisteDocumentoRAD)
                {
                    lstPendentes = twRegistos.GetEmissaoPendentes().ToList();
                }
            }

            var dcMoloniosDocs = new Dictionary<string, string>();
            // Emission records are added before pending ones, so for an id present in both the
            // emission record's user wins; a null user is stored as "".
            foreach (var Emissao in lstUsersDocs)
            {
                if (String.IsNullOrEmpty(Emissao.IDUser))
                {
                    Emissao.IDUser = "";
                }
                if (!dcMoloniosDocs.ContainsKey(Emissao.IDDoc))
                {
                    dcMoloniosDocs.Add(Emissao.IDDoc, Emissao.IDUser);
                }
            }

            foreach (var Emissao in lstPendentes)
            {
                if (String.IsNullOrEmpty(Emissao.IDUser))
                {
                    Emissao.IDUser = "";
                }
                if (!dcMoloniosDocs.ContainsKey(Emissao.IDDoc))
                {
                    dcMoloniosDocs.Add(Emissao.IDDoc, Emissao.IDUser);
                }
            }

            // Documents with no emission record get user "", and all of them then group under that
            // empty user.
            foreach (var Doc in FAC)
            {
                var IdUtilizadorDoc = "";
                if (dcMoloniosDocs.ContainsKey(Doc.IdDoc))
                {
                    IdUtilizadorDoc = dcMoloniosDocs[Doc.IdDoc];
                }

                Doc.IdUtilizador = IdUtilizadorDoc;

                // FR totals are negated so they share the sign of the other receipt types before
                // the final sign flip; for example, an FR total of 40 becomes -40 here and shows
                // as 40 in its row.
                if (Doc.TipoDoc == TipoFACRec)
                {
                    Doc.Total = -Doc.Total;
                }
            }

            var dcModoPagemento = new Dictionary<string, string>();

            foreach (var Doc in FAC)
            {
                // The key is mode, NIF, date and user joined with "#"; only the first document of
                // each key builds a row, and its document, number, series and id represent the
                // whole group.
                var strChave = Doc.ModoPag + "#" + Doc.Nif + "#" + Doc.DataDoc.Date + "#" + Doc.IdUtilizador;
                if (!dcModoPagemento.ContainsKey(strChave))
                {
                    dcModoPagemento.Add(strChave, strChave);

                    var idUserLinha = Doc.IdUtilizador;

                    var LstLinhasModoPag = FAC.FindAll(x => x.Nif == Doc.Nif && x.ModoPag == Doc.ModoPag && x.DataDoc.Date == Doc.DataDoc.Date && x.IdUtilizador == idUserLinha);

                    if (LstLinhasModoPag.Count == 0)
                    {
                        continue;
                    }

                    var Linha = new Faturacao.ExternalServices.Domain.ExtratoDocumentosContaCorrente();

                    Linha.DataDoc = Doc.DataDoc.Date;
                    Linha.DataLiq = Doc.DataLiq;
                    Linha.DataVenc = Doc.DataVenc;
                    Linha.Documento = Doc.Documento;
                    Linha.Filial = Doc.Filial;
                    Linha.IdDoc = Doc.IdDoc;
                    Linha.ModoPag = Doc.ModoPag;
                    // The code is replaced by its description when known; an empty result gets the
                    // label "Recebimento sem modo definido".
                    if (ModosPagamentoAcesso.ContainsKey(Doc.ModoPag))
                    {
                        Linha.ModoPag = ModosPagamentoAcesso[Doc.ModoPag];
                    }
                    if (Linha.ModoPag == "")
                    {
                        Linha.ModoPag = "Recebimento sem modo definido";
                    }
                    Linha.Nif = Doc.Nif;
                    Linha.NomeCliente = Doc.NomeCliente;
                    Linha.Numero = Doc.Numero;
                    Linha.Pendente = 0;
                    Linha.Serie = Doc.Serie;
                    Linha.TipoDoc = Doc.TipoDoc;
                    // The group sum is rounded to 2 places with halves away from zero and then
                    // flipped in sign: -25.505 rounds to -25.51 and shows as 25.51.
                    Linha.Total = Math.Round(LstLinhasModoPag.Sum(x => x.Total), 2, MidpointRounding.AwayFromZero);
                    Linha.Total = Linha.Total * -1;
                    Linha.ValorDesconto = 0;
                    Linha.IdUtilizador = idUserLinha;
                    LstResposta.Add(Linha);
                }
            }

            return LstResposta;
        }

        /// <summary>
        /// Returns, for one NIF, each pending document id with the descriptions of its pending
        /// lines joined by "; "; for example, lines "Propina" and "Seguro" on one document give
        /// "Propina; Seguro". A null result from the web service gives an empty dictionary.
        /// </summary>
        public Dictionary<string, string> GetDcIdDocDescricaoLinhasPendendentes(string CnnIdent,string Nif)
        {

            var LstResposta = new Dictionary<string, string>();

            var svAc = new Faturacao.API.V1.AcessoAoServico(CnnIdent);

            var Ac = svAc.Get(1);

            if (Ac == null)
            {
                Ac = new AcessoServico(0, "", "", "", false, false);
            }

            string erro = "";
            var svDocs = new Faturacao.ExternalServices.WebServiceFaturacao.WsFaturacaoDocumentosV2(Ac);

            var Pendentes = svDocs.GetLinhasPendentes(Nif, out erro);

            if (Pendentes == null)
            {
                return LstResposta;
            }

            foreach (var Linha in Pendentes)
            {
                if (!LstResposta.ContainsKey(Linha.IdDoc))
                {
                    LstResposta.Add(Linha.IdDoc, Linha.Descricao);
                }
                else
                {
                    LstResposta[Linha.IdDoc] = LstResposta[Linha.IdDoc] + "; " + Linha.Descricao;
                }
            }
            return LstResposta;
        }

        /// <summary>
        /// Returns every pending line from the web service grouped by NIF, in the order received; a
        /// null result gives an empty dictionary.
        /// </summary>
        public Dictionary<string, List<Faturacao.ExternalServices.Domain.LinhaPendentes>> GetDcNifLinhasPendendentes(string CnnIdent)
        {

            var LstResposta = new Dictionary<string, List<Faturacao.ExternalServices.Domain.LinhaPendentes>>();

            var svAc = new Faturacao.API.V1.AcessoAoServico(CnnIdent);

            var Ac = svAc.Get(1);

            if (Ac == null)
            {
                Ac = new AcessoServico(0, "", "", "", false, false);
            }

            string erro = "";
            var svDocs = new Faturacao.ExternalServices.WebServiceFaturacao.WsFaturacaoDocumentosV2(Ac);

            var Pendentes = svDocs.GetLinhasPendentes(out erro);

            if (Pendentes == null)
            {
                return LstResposta;
            }

            foreach (var Linha in Pendentes)
            {
                if (!LstResposta.ContainsKey(Linha.NIF))
                {
                    LstResposta.Add(Linha.NIF, new List<ExternalServices.Domain.LinhaPendentes>());
                }
                LstResposta[Linha.NIF].Add(Linha);
            }
            return LstResposta;
        }

        /// <summary>
        /// Returns receipt lines for the date range grouped by their id; GroupBy yields each key
        /// once, so ToDictionary cannot meet a duplicate here. A null result gives an empty
        /// dictionary.
        /// </summary>
        public Dictionary<string, List<LinhasLiq>> GetDcIdLinhasRecibosSemValores(DateTime DataInicio, DateTime DataFim,string CnnIdent)
        {

            var LstResposta = new Dictionary<string, List<LinhasLiq>>();

            var svAc = new Faturacao.API.V1.AcessoAoServico(CnnIdent);

            var Ac = svAc.Get(1);

            if (Ac == null)
            {
                Ac = new AcessoServico(0, "", "", "", false, false);
            }

            string erro = "";
            var svDocs = new Faturacao.ExternalServices.WebServiceFaturacao.WsFaturacaoDocumentosV2(Ac);

            var Pendentes = svDocs.GetLinhasRecibosSemValores(DataInicio,DataFim, out erro);

            if (Pendentes == null)
            {
                return LstResposta;
            }

            LstResposta = Pendentes.GroupBy(x => x.id).ToDictionary(x => x.Key, y => y.ToList());

            return LstResposta;
        }



        /// <summary>
        /// Returns the document lines issued in the date range grouped by document id;
        /// GetContaCorrenteGeral uses it for the notes on invoice-type rows.
        /// </summary>
        public Dictionary<string, List<Faturacao.ExternalServices.Domain.LinhaPendentes>> GetDcIdDocLinhasDocumento(DateTime DataInicio, DateTime DataFim, string CnnIdent)
        {

            var LstResposta = new Dictionary<string, List<Faturacao.ExternalServices.Domain.LinhaPendentes>>();

            var svAc = new Faturacao.API.V1.AcessoAoServico(CnnIdent);

            var Ac = svAc.Get(1);

            if (Ac == null)
            {
                Ac = new AcessoServico(0, "", "", "", false, false);
            }

            string erro = "";
            var svDocs = new Faturacao.ExternalServices.WebServiceFaturacao.WsFaturacaoDocumentosV2(Ac);

            var Pendentes = svDocs.GetLinhasDocumentos(DataInicio, DataFim, out erro);

            if (Pendentes == null)
            {
                return LstResposta;
            }

            foreach (var Linha in Pendentes)
            {
                if (!LstResposta.ContainsKey(Linha.IdDoc))
                {
                    LstResposta.Add(Linha.IdDoc, new List<ExternalServices.Domain.LinhaPendentes>());
                }
                LstResposta[Linha.IdDoc].Add(Linha);
            }

            return LstResposta;
        }

        /// <summary>
        /// Same grouping as the date-range overload, but for the given ids and access record; an
        /// empty id list returns at once without calling the web service, and a response with no
        /// Dados gives an empty dictionary.
        /// </summary>
        public Dictionary<string, List<Faturacao.ExternalServices.Domain.LinhaPendentes>> GetDcIdDocLinhasDocumento(AcessoServico DadosAcesso, List<string> LstIdsDoc)
        {

            var LstResposta = new Dictionary<string, List<Faturacao.ExternalServices.Domain.LinhaPendentes>>();

            if (LstIdsDoc.Count == 0)
            {
                return LstResposta;
            }

            var svDocs = new Faturacao.ExternalServices.WebServiceFaturacao.WsFaturacaoDocumentosV2(DadosAcesso);

            var Pendentes = svDocs.GetLinhasDocumentos(LstIdsDoc);

            if (Pendentes.Dados == null)
            {
                return LstResposta;
            }

            foreach (var Linha in Pendentes.Dados)
            {
                if (!LstResposta.ContainsKey(Linha.IdDoc))
                {
                    LstResposta.Add(Linha.IdDoc, new List<ExternalServices.Domain.LinhaPendentes>());
                }
                LstResposta[Linha.IdDoc].Add(Linha);
            }

            return LstResposta;
        }

        /// <summary>
        /// Returns every pending line grouped by document id, in contrast to
        /// GetDcNifLinhasPendendentes, which groups the same call by NIF.
        /// </summary>
        public Dictionary<string, List<Faturacao.ExternalServices.Domain.LinhaPendentes>> GetDcIdDocLinhasPendendentes(string CnnIdent)
        {

            var LstResposta = new Dictionary<string, List<Faturacao.ExternalServices.Domain.LinhaPendentes>>();

            var svAc = new Faturacao.API.V1.AcessoAoServico(CnnIdent);

            var Ac = svAc.Get(1);

            if (Ac == null)
            {
                Ac = new AcessoServico(0, "", "", "", false, false);
            }

            string erro = "";
            var svDocs = new Faturacao.ExternalServices.WebServiceFaturacao.WsFaturacaoDocumentosV2(Ac);

            var Pendentes = svDocs.GetLinhasPendentes(out erro);

            if (Pendentes == null)
            {
                return LstResposta;
            }

            foreach (var Linha in Pendentes)
            {
                if (!LstResposta.ContainsKey(Linha.IdDoc))
                {
                    LstResposta.Add(Linha.IdDoc, new List<ExternalServices.Domain.LinhaPendentes>());
                }
                LstResposta[Linha.IdDoc].Add(Linha);
            }
            return LstResposta;
        }

        /// <summary>
        /// Returns the web service's agenda documents for a school year that are not stored locally
        /// as one of the invoice types, sorted by last update. A document with no NIF takes its
        /// entity code as NIF. For the NIF equal to this fixed value, the invoice types are "FAC"
        /// and "FAR" instead of "FA" and "FR".
        /// </summary>
        public List<DocumentosHistorico> GetDocsPrimaveraNaoPresentesAgenda(string CnnIdent, int AnoLetivo, string NIFEscola)
        {
            var LstResposta = new List<DocumentosHistorico>();
            var svAc = new Faturacao.API.V1.AcessoAoServico(CnnIdent);

            var Ac = svAc.Get(1);

            if (Ac == null)
            {
                Ac = new AcessoServico(0, "", "", "", false, false);
            }

            string erro = "";
            var svDocs = new Faturacao.ExternalServices.WebServiceFaturacao.WsFaturacaoDocumentosV2(Ac);
            var ListaDocsPRIMAVERA = svDocs.GetListaDocumentosAgendas(ref erro, AnoLetivo);

            var serviceAgenda = new AgendaService();
            var lstAgendas = serviceAgenda.GetAgendasAnoLetivo(AnoLetivo);
            lstAgendas = lstAgendas.FindAll(x => x.ID > 0);

            var dcDocsAgendas = new Dictionary<string, int>();

            var lstTipoDocs = new List<string>() { "FA", "FR" };

            if (NIFEscola == "600063500")
            {
                lstTipoDocs = new List<string>() { "FAC", "FAR" };
            }


            var serviceDocsVenda = new DocumentosVendaService();
            var lstDocsVenda = serviceDocsVenda.GetDocumentosAgenda();

            // Only stored documents of the invoice types enter the dictionary, so a web-service
            // document of any other type is never matched and always stays in the result.
            foreach (var Doc in lstDocsVenda)
            {
                if (lstTipoDocs.Contains(Doc.TipoDoc) && !dcDocsAgendas.ContainsKey(Doc.ExternalIDdoc))
                {
                    dcDocsAgendas.Add(Doc.ExternalIDdoc, Doc.IdAgenda);
                }
            }

            foreach (var Doc in ListaDocsPRIMAVERA)
            {
                if (String.IsNullOrEmpty(Doc.NIF))
                {
                    Doc.NIF = Doc.Entidade;
                }

                // A document stays in the result when its id is not among the stored invoice
                // external ids.
                if (!dcDocsAgendas.ContainsKey(Doc.Iddoc))
                {
                    LstResposta.Add(Doc);
                }
            }
            // The result is ordered by DataUltimaActualizacao, oldest first.
            LstResposta = LstResposta.OrderBy(x => x.DataUltimaActualizacao).ToList();
            return LstResposta;
        }

        /// <summary>
        /// Groups every settlement line from the web service by the document id it settles, keeping
        /// the order received within each group.
        /// </summary>
        public Dictionary<string, List<Faturacao.ExternalServices.Domain.LinhasLiquidacao>> GetDcIdDocLinhasLiquidacao(string CnnIdent)
        {
            var svAc = new Faturacao.API.V1.AcessoAoServico(CnnIdent);

            var Ac = svAc.Get(1);

            string erroDoc = "";
            var svDocs = new Faturacao.ExternalServices.WebServiceFaturacao.WsFaturacaoDocumentosV2(Ac);

            var LinhasLiquidacoesDocumentos = svDocs.GetLinhasLiquidacoes(ref erroDoc);

            var Resultado = new Dictionary<string, List<Faturacao.ExternalServices.Domain.LinhasLiquidacao>>();

            foreach (var Linha in LinhasLiquidacoesDocumentos)
            {
                if (!Resultado.ContainsKey(Linha.IdDoc))
                {
                    Resultado.Add(Linha.IdDoc, new List<Faturacao.ExternalServices.Domain.LinhasLiquidacao>());
                }

                Resultado[Linha.IdDoc].Add(Linha);
            }

            return Resultado;
        }

        /// <summary>
        /// Keys the filtered historical documents by id; when an id appears more than once, the
        /// first occurrence is kept.
        /// </summary>
        public Dictionary<string, Faturacao.ExternalServices.Domain.DocumentosHistorico> GetDicIdDocDocumentosHistorico(string CnnIdent, Faturacao.ExternalServices.Domain.DadosFiltro Filtro)
        {
            var resposta = new Dictionary<string, DocumentosHistorico>();
            var svAc = new Faturacao.API.V1.AcessoAoServico(CnnIdent);

            var Ac = svAc.Get(1);

            string erro = "";
            var svDocs = new Faturacao.ExternalServices.WebServiceFaturacao.WsFaturacaoDocumentosV2(Ac);

            var ListaDocsPRIMAVERA = svDocs.GetDocumentosHistorico(ref erro, Filtro);

            foreach (var Doc in ListaDocsPRIMAVERA)
            {
                if (!resposta.ContainsKey(Doc.Iddoc))
                {
                    resposta.Add(Doc.Iddoc, Doc);
                }
            }
            return resposta;
        }

        /// <summary>
        /// Counts, from the email log, how many sends included each document and collects the
        /// errors of those sends. For example, a document present in three sends, one of which has
        /// an error, ends with NumEnvios 3 and one error. Sends without documents and documents
        /// without an id are skipped.
        /// </summary>
        public Dictionary<string, DetalhesEnvioDocEmail> GetDicIdDocDetalhesEnvioEmail()
        {
            var Resultado = new Dictionary<string, DetalhesEnvioDocEmail>();
            var Historico = new LogsService();

            var RegistosEnvioEmails = Historico.ReadAllEnvioDeEmail();

            foreach (var Envio in RegistosEnvioEmails)
            {
                if (Envio.Documentos == null)
                {
                    continue;
                }

                foreach (var doc in Envio.Documentos)
                {
                    if (String.IsNullOrEmpty(doc.IDDoc))
                    {
                        continue;
                    }

                    if (!Resultado.ContainsKey(doc.IDDoc))
                    {
                        // The first send seen for a document starts the count at 1; later sends
                        // add 1 each and append their error if any.
                        var DadosDoc = new DetalhesEnvioDocEmail(doc.IDDoc, 1, new List<string>());
                        if (!String.IsNullOrEmpty(Envio.Erro))
                        {
                            DadosDoc.Erros.Add(Envio.Erro);
                        }

                        Resultado.Add(doc.IDDoc, DadosDoc);
                    }
                    else
                    {
                        var DadosDoc = Resultado[doc.IDDoc];

                        DadosDoc.NumEnvios += 1;
                        if (!String.IsNullOrEmpty(Envio.Erro))
                        {
                            DadosDoc.Erros.Add(Envio.Erro);
                        }
                    }
                }
            }

            return Resultado;
        }

        /// <summary>
        /// Stores a web-service document locally against an agenda and then copies its settlements.
        /// The sale document is saved only when its id is not stored yet. Each receipt returned by
        /// the version 3 web service is saved with its lines only when the receipt itself is not
        /// stored; a receipt already stored is skipped whole, lines included.
        /// </summary>
        public void GravaDocumentoVendaNaAgenda(DocumentosHistorico Doc, int IdAgenda, AcessoServico DadosAcesso, string CnnIdent, string Utilizador, int IdAluno, string AnoEscolar, string Turma)
        {

            var serviceDocsVenda = new Faturacao.DBASE.Services.Documentos.DocumentosVendaService();

            var ExisteDocVendas = serviceDocsVenda.ExisteDoc(Doc.Iddoc);

            if (!ExisteDocVendas)
            {
                // The local type code is worked out from the external code; both are stored on the
                // new document.
                string TipoDoc = Faturacao.Helpers.TipoDocumentosHelper.GetNossoTipoDoc(Doc.TipoDoc, CnnIdent);

                var DocVenda = new Faturacao.DBASE.Models.Documentos.DocumentoDeVenda(
                    0, Doc.Iddoc, Doc.Entidade, Doc.NomeEnt, Doc.NIF,
                    TipoDoc, Doc.TipoDoc, Doc.Serie, Doc.NumDoc, Doc.DataDoc,
                    Doc.DataVenc, Doc.ValorTotal, Doc.Anulado, Doc.CAE, "",
                    Doc.ModoPag, Doc.CondPag, Doc.DataIntroducao,
                    Doc.DataUltimaActualizacao, IdAgenda, AnoEscolar, Turma
                    );

                DocVenda = serviceDocsVenda.SaveDocumento(DocVenda, Utilizador);
            }

            var serviceDoc = new Faturacao.ExternalServices.WebServiceFaturacao.WsFaturacaoDocumentosV3(DadosAcesso);

            var dbLiquidacao = new Faturacao.DBASE.Services.Documentos.DocumentosLiquidacaoService();

            string erro = "";

            var LstReqLiq = serviceDoc.GetLiquidacoesDocumento(ref erro, new List<string>() { Doc.Iddoc });

            foreach (var Liq in LstReqLiq)
            {
                if (!dbLiquidacao.ExisteDoc(Liq.Recibo.IdRecibo))
                {
                    var Rec = Liq.Recibo;
                    var LstLinhasRecibo = Liq.LinhaRecibo;

                    var DocLiq = new Faturacao.DBASE.Models.Documentos.DocumentoDeLiquidacao(
                            0, Rec.IdRecibo, Rec.NomeCli, Rec.Entidade, Rec.NIF,
                            Rec.DataDoc, Rec.TipoDoc, Rec.TipoDoc, Rec.Serie,
                            Rec.NumDoc, Rec.Valor, Rec.ModoPag, Rec.Obs, Rec.DataIntro,
                            Rec.DataAtualizacao, IdAgenda);

                    // The receipt is saved first because its lines need the Id returned here to
                    // link to it.
                    DocLiq = dbLiquidacao.SaveDocumento(DocLiq, Utilizador);

                    foreach (var Linha in LstLinhasRecibo)
                    {
                        var LinhaReciboDB = new Faturacao.DBASE.Models.Documentos.LinhaDocumentoDeLiquidacao(
                                    0, Linha.IdLinha, Linha.IdRecibo, DocLiq.ID, Linha.ValorRecebido,
                                    Linha.ValorPendente, Linha.TipoDocOrig, Linha.SerieOrig, Linha.NumDocOrig, Linha.IdDoc);

                        dbLiquidacao.SaveLinhaDocumento(LinhaReciboDB, Utilizador);
                    }
                }
            }


        }

        /// <summary>
        /// Returns true when the FICHEIROS_SEPA folder already exists or was created, and false if
        /// any exception occurs, such as a failure to create the folder.
        /// </summary>
        public bool CriaCaminhoSEPA(string PhysicalWebPath)
        {
            try
            {
                string Caminho = PhysicalWebPath;
                string CaminhoFicheiroSEPA = Path.Combine(Caminho, "FICHEIROS_SEPA");

                if (!Directory.Exists(CaminhoFicheiroSEPA))
                {
                    Directory.CreateDirectory(CaminhoFicheiroSEPA);
                }
                return true;
            }
            catch { return false; }
            
        }

        /// <summary>
        /// Builds a current-account statement per NIF: a header with debit, credit and balance
        /// totals and one detail row per document with a running balance and notes. Documents come
        /// from the account extract for the range and are marked Anulado when their document number
        /// appears more than once. Debit or credit comes from the web service's nature list. Notes
        /// come from pending lines, document lines or receipt lines depending on the type. An empty
        /// statement is returned when the extract is null.
        /// </summary>
        public List<Faturacao.ExternalServices.Domain.ContaCorrenteEstruturada> GetContaCorrenteGeral(string CnnIdent, string NifProcurar, DateTime DataInicio, DateTime DataFim)
        {
            var Resposta = new List<Faturacao.ExternalServices.Domain.ContaCorrenteEstruturada>();

            var svAc = new Faturacao.API.V1.AcessoAoServico(CnnIdent);
            var DadosAcesso = svAc.Get(1);

            if (DadosAcesso == null)
            {
                DadosAcesso = new AcessoServico(0, "", "", "", false, false);
            }

            var svDocs = new Faturacao.ExternalServices.WebServiceFaturacao.WsFaturacaoDocumentosV2(DadosAcesso);

            string erro = "";
            var FAC = svDocs.GetExtratoDocumentosContaCorrente(NifProcurar, DataInicio, DataFim, out erro);

            if (FAC == null)
            {
                return Resposta;
            }

            // OrderBy is stable, so within each NIF the documents keep the order the web service
            // returned, and the running balance below follows that order.
            FAC = FAC.OrderBy(x => x.Nif).ToList();

            var DtAct = DateTime.Now;
            var dtHoje = new DateTime(DtAct.Year, DtAct.Month, DtAct.Day);
            // Receipt lines are fetched up to today or DataFim, whichever is later.
            var dtFinal = dtHoje;
            if (dtFinal < DataFim.Date)
            {
                dtFinal = DataFim.Date;
            }

            var dicIdDocLinhasDocumentos = GetDcIdDocLinhasDocumento(DataInicio, DataFim, CnnIdent);

            var dcRecibosSemLinhas = GetDcIdLinhasRecibosSemValores(DataInicio, dtFinal, CnnIdent);

            var dicDocumentosAnulados = new Dictionary<string, Faturacao.ExternalServices.Domain.ExtratoDocumentosContaCorrente>();

            // The first document with a given number is marked not cancelled; every later one with
            // the same number marks both itself and that first document as cancelled.
            foreach (var Doc in FAC)
            {
                if (!dicDocumentosAnulados.ContainsKey(Doc.Documento))
                {
                    Doc.Anulado = false;
                    dicDocumentosAnulados.Add(Doc.Documento, Doc);
                }
                else
                {
                    Doc.Anulado = true;
                    dicDocumentosAnulados[Doc.Documento].Anulado = true;

                }
            }

            var lstNifs = FAC.Select(x => x.Nif).Distinct().ToList();

            var LstNatureza = svDocs.GetNaturezaDocs(out erro);
            var DictNatureza = LstNatureza.ToDictionary(x => x.Documento, y => y.Natureza);

            // Type codes come from the access service, so comparisons below follow the codes
            // configured for this connection.
            var TipoFacReciboTodos = svAc.GetTipoDocumentoPeloTipoCodigo(Faturacao.ExternalServices.TipoDocumento.FaturaRecibo);
            var TipoFAC = svAc.GetTipoDocumentoPeloTipoCodigo(Faturacao.ExternalServices.TipoDocumento.Fatura);
            var TipoFACCC = svAc.GetTipoDocumentoPeloTipoCodigo(Faturacao.ExternalServices.TipoDocumento.MovDebitoContaCorrenteFac);
            var TipoRGC = svAc.GetTipoDocumentoPeloTipoCodigo(Faturacao.ExternalServices.TipoDocumento.MovCreditoContaCorrenteRGC);
            var TipoNC = svAc.GetTipoDocumentoPeloTipoCodigo(Faturacao.ExternalServices.TipoDocumento.NotaDeCredito);
            var TipoND = svAc.GetTipoDocumentoPeloTipoCodigo(Faturacao.ExternalServices.TipoDocumento.NotaDeDebito);
            var TipoRC = svAc.GetTipoDocumentoPeloTipoCodigo(Faturacao.ExternalServices.TipoDocumento.Recibo);

            // Types with nature "D" count as debit and "C" as credit; a type in neither list adds
            // nothing to totals or balance.
            var DocsDebito = LstNatureza.FindAll(x => x.Natureza == "D").Select(x => x.Documento).ToList();
            var DocsCredito = LstNatureza.FindAll(x => x.Natureza == "C").Select(x => x.Documento).ToList();

            // Pending lines by NIF are fetched only when the extract holds a current-account debit
            // or credit movement, the only rows that use them.
            var ExisteDocCCPendente = FAC.Exists(x => x.TipoDoc == TipoFACCC || x.TipoDoc == TipoRGC);
            var dcDocDescricao = new Dictionary<string, List<Faturacao.ExternalServices.Domain.LinhaPendentes>>();

            if (ExisteDocCCPendente)
            {
                dcDocDescricao = GetDcNifLinhasPendendentes(CnnIdent);
            }


            foreach (var Nif in lstNifs)
            {
                var LstDocs = FAC.FindAll(x => x.Nif == Nif);

                if (LstDocs.Count == 0)
                {
                    continue;
                }



                var DocInfo = LstDocs.FirstOrDefault();

                // The balance is total debit minus the absolute total credit: an FA of 100 and an
                // RE of -30 give Debito 100, Credito 30 and Saldo 70.
                var SaldoDebito = LstDocs.FindAll(x => DocsDebito.Contains(x.TipoDoc)).Sum(x => (decimal)x.Total);
                var SaldoCredito = LstDocs.FindAll(x => DocsCredito.Contains(x.TipoDoc)).Sum(x => (decimal)x.Total);

                SaldoCredito = Math.Abs(SaldoCredito);

                var Saldo = SaldoDebito - SaldoCredito;

                var Linha = new Faturacao.ExternalServices.Domain.ContaCorrenteEstruturada();
                Linha.LinhaCabecalho.NifCliente = Nif;
                Linha.LinhaCabecalho.Credito = (double)SaldoCredito;
                Linha.LinhaCabecalho.Debito = (double)SaldoDebito;
                Linha.LinhaCabecalho.Documento = "";
                Linha.LinhaCabecalho.NomeCliente = DocInfo.NomeCliente;
                Linha.LinhaCabecalho.Saldo = (double)Saldo;
                Linha.LinhaCabecalho.TipoDoc = "";
                Linha.LinhaCabecalho.Serie = "";
                Linha.LinhaCabecalho.IdDoc = "";
                Linha.LinhaCabecalho.Obs = "";

                // The running balance restarts at zero for each NIF.
                var SaldoTemporario = 0m;

                foreach (var Doc in LstDocs)
                {

                    var LinhaDetalhe = new Faturacao.ExternalServices.Domain.ContaCorrente();

                    LinhaDetalhe.NomeCliente = Doc.NomeCliente;
                    LinhaDetalhe.Numero = Doc.Numero;
                    LinhaDetalhe.Serie = Doc.Serie;
                    LinhaDetalhe.Documento = Doc.Documento;
                    LinhaDetalhe.IdDoc = Doc.IdDoc;
                    LinhaDetalhe.TipoDoc = Doc.TipoDoc;
                    LinhaDetalhe.DataDoc = Doc.DataDoc;
                    LinhaDetalhe.NifCliente = Doc.Nif;

                    var DebitoLinha = 0m;
                    var CreditoLinha = 0m;

                    if (DocsDebito.Contains(Doc.TipoDoc))
                    {
                        DebitoLinha = (decimal)Doc.Total;
                    }

                    if (DocsCredito.Contains(Doc.TipoDoc))
                    {
                        // Credit totals come negative from the extract and are flipped to positive
                        // here, then subtracted from the running balance: an RE of -30 gives
                        // Credito 30 and lowers the running balance by 30.
                        CreditoLinha = (decimal)Doc.Total * -1;
                    }

                    if (DebitoLinha != 0)
                    {
                        SaldoTemporario = SaldoTemporario + DebitoLinha;
                    }
                    if (CreditoLinha != 0)
                    {
                        SaldoTemporario = SaldoTemporario - CreditoLinha;
                    }

                    LinhaDetalhe.Debito = (double)DebitoLinha;
                    LinhaDetalhe.Credito = (double)CreditoLinha;
                    LinhaDetalhe.Saldo = (double)SaldoTemporario;
                    LinhaDetalhe.Obs = "";
                    // Current-account movements take the descriptions of the client's pending
                    // lines for this document, joined with "; ".
                    if (LinhaDetalhe.TipoDoc == TipoFACCC || LinhaDetalhe.TipoDoc == TipoRGC)
                    {
                        if (dcDocDescricao.ContainsKey(LinhaDetalhe.NifCliente))
                        {
                            var listaDescrP = dcDocDescricao[LinhaDetalhe.NifCliente];

                            var lstDescricoes = listaDescrP.FindAll(x => x.IdDoc == LinhaDetalhe.IdDoc).Select(y => y.Descricao).ToList();

                            LinhaDetalhe.Obs = String.Join("; ", lstDescricoes);
                        }
                    }
                    else if (LinhaDetalhe.TipoDoc == TipoFAC || LinhaDetalhe.TipoDoc == TipoNC || LinhaDetalhe.TipoDoc == TipoND || LinhaDetalhe.TipoDoc == TipoFacReciboTodos)
                    {
                        // Invoices, credit notes, debit notes and FR take the descriptions of
                        // their own lines, one per text line.
                        if (dicIdDocLinhasDocumentos.ContainsKey(LinhaDetalhe.IdDoc))
                        {
                            var listaDescrP = dicIdDocLinhasDocumentos[LinhaDetalhe.IdDoc];

                            var lstDescricoes = listaDescrP.FindAll(x => x.IdDoc == LinhaDetalhe.IdDoc).Select(y => y.Descricao).ToList();

                            LinhaDetalhe.Obs = String.Join(Environment.NewLine, lstDescricoes);
                        }
                    }
                    else if (LinhaDetalhe.TipoDoc == TipoRC && dcRecibosSemLinhas.ContainsKey(LinhaDetalhe.IdDoc))
                    {
                        var lstLinhas = dcRecibosSemLinhas[LinhaDetalhe.IdDoc];
                        var Descricao = new StringBuilder();

                        foreach (var LinhaRecibo in lstLinhas)
                        {
                            var tipoDoc = LinhaRecibo.TipoDocOrig;
                            var SerieDoc = LinhaRecibo.SerieOrig;
                            var NumDoc = LinhaRecibo.NumDocOrig;

                            // Each origin document of a receipt becomes one note line of type,
                            // series and number with a backslash between series and number, such
                            // as "FA A\12".
                            Descricao.AppendLine(String.Format("{0} {1}\\{2}", tipoDoc, SerieDoc, NumDoc));
                        }

                        LinhaDetalhe.Obs = Descricao.ToString();
                    }

                    Linha.LinhasDetalhe.Add(LinhaDetalhe);
                }

                Resposta.Add(Linha);
            }

            return Resposta;
        }

        /// <summary>
        /// Returns, for each given document id stored locally against an agenda, a dedicated IBAN
        /// computed from the access record's base IBANdedicado and the student's process number.
        /// Documents whose computed IBAN fails IBAN_Dedicado_Valido, or that have no agenda row,
        /// are left out. An empty id list returns at once without a query.
        /// </summary>
        public Dictionary<string, string> GetDicIdDocumento_IBANDedicado(AcessoServico Dados, List<string> LstIdsDocs)
        {
            var Resposta = new Dictionary<string, string>();

            if (LstIdsDocs.Count == 0)
            {
                return Resposta;
            }

            var strIBAnDedicado = Dados.IBANdedicado;

            // The ids are placed into the IN clause by BuildIn, which is why the empty-list return
            // above must come first.
            var strSQl = @"SELECT Doc.ExternalIDdoc,Aluno.NumeroProcesso,Doc.NIFEntidade FROM FATURACAO_DocumentoDeVenda Doc 
                JOIN FATURACAO_Agenda Ag ON Ag.ID=Doc.IdAgenda
                JOIN I_IdentAluno Aluno ON Aluno.PK_IdentAluno=Ag.IdAluno
                WHERE Doc.ExternalIDdoc IN " + Faturacao.Helpers.Utils.BuildIn(LstIdsDocs);
            var dbTable = InovarMais.Core.SQL.Q(BdItem.FaturacaoDB, strSQl);

            foreach (DataRow Linha in dbTable.Rows)
            {
                var strExternalIDdoc = Linha.Try("ExternalIDdoc", "");
                // A missing process number reads as 0, and the dedicated IBAN is then computed
                // from "0".
                var intNumProcesso = Linha.Try("NumeroProcesso", 0);
                var strNIFEntidade = Linha.Try("NIFEntidade", "");

                var ibanDedicadoCalculado = Faturacao.Helpers.Utils.CalculaIBAN_Dedicado(strIBAnDedicado, intNumProcesso.ToString());

                if (Faturacao.Helpers.Utils.IBAN_Dedicado_Valido(ibanDedicadoCalculado))
                {
                    // When a document id appears in several rows, the first valid IBAN is kept.
                    if (!Resposta.ContainsKey(strExternalIDdoc))
                    {
                        Resposta.Add(strExternalIDdoc, ibanDedicadoCalculado);
                    }
                }
            }
            return Resposta;
        }
    }



}
