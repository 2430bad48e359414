/*
 * Records user actions of a billing system as log rows and reads them back as typed models or as
 * display text. Each writer method fills a GenericLog whose Model holds the action's details, and
 * Save serializes that model to JSON in LogFat.DataMember next to its ClassName before handing it
 * to LogDBService. Each reader asks LogDBService for rows by class name, date or user, then
 * deserializes DataMember into the model type that matches ClassName. Email-sending logs are also
 * kept in a static in-memory list shared by every instance; it is extended on each read under a
 * lock.
 */
namespace Faturacao.Logs
{

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Faturacao.DBASE;
    using Faturacao.DBASE.Models;
    using Faturacao.ExternalServices;
    using Faturacao.ExternalServices.Domain;
    using Faturacao.Helpers;
    using Faturacao.Logs.Models;
    using Faturacao.Services;

    using ServiceStack;

    using Documento = Faturacao.ExternalServices.Domain.Documento;

    /// <summary>
    /// Holds no instance state of its own. The only shared state is the static email-log cache, so
    /// instances can be created freely per call.
    /// </summary>
    public class LogsService
    {
        public const string EMAIL_ENVIADO = "Enviado";
        public const string EMAIL_NAO_ENVIADO = "Não Enviado";

        /// <summary>
        /// Flattens a typed log into one LogFat row; the model becomes JSON text, so its type is
        /// known later only through ClassName.
        /// </summary>
        public void Save<T>(GenericLog<T> log, string Utilizador) where T : IDesc
        {
            LogFat l = new LogFat();
            // The readers find rows by comparing ClassName with a model type's simple name (for
            // example "EnvioDeEmail") and then parse this text as that type. A row whose ClassName
            // does not match one of those names is never read back as a typed model.
            l.DataMember = log.Model.SerializeToString();
            l.ClassName = log.ClassName;
            l.IDUtilizador = log.IDUtilizador;
            l.Data = log.Data;
            l.ActionDetailsDescription = log.ActionDetailsDescription;
            l.FromMenu = log.FromMenu;
            // The user name goes to LogDBService separately from IDUtilizador, which stays inside
            // the row.
            new LogDBService().Save(l, Utilizador);
        }

        /// <summary>
        /// Two steps: LogDBService finds the user ids that have logs with any of the given class
        /// names between start and ends, then PermissoesService resolves those ids against the
        /// users connection string into the returned dictionary.
        /// </summary>
        public Dictionary<string, string> GetDicNomeUtilizador( string conUsers, string[] logName, DateTime start, DateTime ends)
        {
            IEnumerable<string> ids = new LogDBService().Users(logName, start, ends);
            return PermissoesService.GetUtilizadores(ids, conUsers);
        }

        /// <summary>
        /// Listar emissão documentos/recibos
        /// </summary>
        /// <param name="idUser">
        /// The id User.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public IEnumerable<EmissaoFaturaRecibo> GetEmissaoFaturaRecibo(string idUser)
        {
            List<EmissaoFaturaRecibo> rst = new List<EmissaoFaturaRecibo>();
            // Both invoice-receipt and plain receipt logs are requested here, and every row is
            // parsed as EmissaoFaturaRecibo whichever of the two classes it was saved as.
            string[] name = { new EmissaoFaturaRecibo().GetType().Name, new EmissaoRecibo().GetType().Name };
            IEnumerable<LogFat> data = new LogDBService().ReadAll(name, idUser);
            EmissaoFaturaRecibo o;
            foreach (var item in data)
            {
                // The stored JSON does not carry the user id in a form used here, so IDUser is
                // copied from the row's own IDUtilizador after parsing.
                o = item.DataMember.FromJson<EmissaoFaturaRecibo>();
                o.IDUser = item.IDUtilizador;
                rst.Add(o);
            }
            return rst;
        }

        /// <summary>
        /// Listar emissões pendentes
        /// </summary>
        /// <param name="idUser">
        /// The id User.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public IEnumerable<EmissaoPendente> GetEmissaoPendentes(string idUser)
        {
            List<EmissaoPendente> rst = new List<EmissaoPendente>();
            // Both entries hold the same name, so only EmissaoPendente rows are requested.
            string[] name = { new EmissaoPendente().GetType().Name, new EmissaoPendente().GetType().Name };
            IEnumerable<LogFat> data = new LogDBService().ReadAll(name, idUser);
            EmissaoPendente o;
            foreach (var item in data)
            {
                o = item.DataMember.FromJson<EmissaoPendente>();
                o.IDUser = item.IDUtilizador;
                rst.Add(o);
            }
            return rst;
        }

        /// <summary>
        /// Listar emissões pendentes
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public IEnumerable<EmissaoPendente> GetEmissaoPendentes()
        {
            // Same as the overload above, but with no user filter, so pending-issue logs of every
            // user are returned.
            List<EmissaoPendente> rst = new List<EmissaoPendente>();
            string[] name = { new EmissaoPendente().GetType().Name, new EmissaoPendente().GetType().Name };
            IEnumerable<LogFat> data = new LogDBService().ReadAll(name);
            EmissaoPendente o;
            foreach (var item in data)
            {
                o = item.DataMember.FromJson<EmissaoPendente>();
                o.IDUser = item.IDUtilizador;
                rst.Add(o);
            }
            return rst;
        }

        /// <summary>
        /// Returns issue logs of every user; each row, whether saved as EmissaoFaturaRecibo or
        /// EmissaoRecibo, is parsed as EmissaoFaturaRecibo with IDUser taken from the row.
        /// </summary>
        public IEnumerable<EmissaoFaturaRecibo> ReadAll()
        {
            List<EmissaoFaturaRecibo> rst = new List<EmissaoFaturaRecibo>();
            string[] name = { new EmissaoFaturaRecibo().GetType().Name, new EmissaoRecibo().GetType().Name };
            IEnumerable<LogFat> data = new LogDBService().ReadAll(name);
            EmissaoFaturaRecibo o;
            foreach (var item in data)
            {
                o = item.DataMember.FromJson<EmissaoFaturaRecibo>();
                o.IDUser = item.IDUtilizador;
                rst.Add(o);
            }
            return rst;
        }

     
        /// <summary>
        /// Lista de logs do envio dos emails
        /// </summary>
        private static List<EnvioDeEmail> Envios { get; set; }
        /// <summary>
        /// Lock object for the static Envios list; every read and extension of that list happens
        /// inside lock(SemaforoEnvios), so concurrent calls cannot add the same rows twice or
        /// enumerate while another call adds.
        /// </summary>
        private static readonly object SemaforoEnvios = new object();

        /// <summary>
        /// Incremental cache read. The first call, or any call while the cache is empty, loads
        /// every email log; later calls ask LogDBService only for rows from the newest cached date
        /// onward and append them. All instances share the result.
        /// </summary>
        public IEnumerable<EnvioDeEmail> ReadAllEnvioDeEmail()
        {
            lock (SemaforoEnvios)
            {
                string[] name = { new EnvioDeEmail().GetType().Name, new EnvioDeEmail().GetType().Name };
                List<LogFat> data = new List<LogFat>();
                // An empty cache counts as unloaded, so if no email logs exist yet every call
                // repeats the full read.
                if (Envios == null || !Envios.Any())
                {
                    data = new LogDBService().ReadAll(name).ToList();
                    Envios = new List<EnvioDeEmail>();
                }
                else
                {
                    // Cached Data values come from each row's CreatedOn (set below), so this is
                    // the creation time of the newest cached row and acts as the cut-off for the
                    // next query.
                    DateTime maiorData = Envios.Max(o => o.Data);
                    data = new LogDBService().ReadAll(name, maiorData).ToList();
                }
                EnvioDeEmail envio;
                foreach (var item in data)
                {
                    envio = item.DataMember.FromJson<EnvioDeEmail>();
                    // The send time stored in the JSON is replaced by the database creation time,
                    // so the cut-off above and the cached rows use the same clock.
                    envio.Data = item.CreatedOn; 
                    envio.IDUser = item.IDUtilizador;
                    // Null Erro, Estado and Documentos are replaced by empty values so callers can
                    // use them without null checks.
                    if (string.IsNullOrEmpty(envio.Erro))
                    {
                        envio.Erro = "";
                    }
                    if (string.IsNullOrEmpty(envio.Estado))
                    {
                        envio.Estado = "";
                    }
                    if (envio.Documentos == null)
                    {
                        envio.Documentos = new List<EnvioDeEmail.DocsEmail>();
                    }
                    // Rows are appended in the order LogDBService returns them; the list only
                    // grows and is never cleared while the process runs.
                    Envios.Add(envio);
                }
                // A copy is returned, so later calls do not change the collection the caller holds.
                return Envios.ToList();
            }
        }


        ///// REGISTOS GERAIS DO SISTEMA

        #region Registos------------------------------------->


        /// <summary>
        /// Grava um documento e insere nos logs
        /// </summary>
        /// <param name="DadosDoc">
        /// The Dados Doc.
        /// </param>
        /// <param name="IDUtilizador">
        /// The Id Utilizador.
        /// </param>
        /// <param name="FromMenu">
        /// The From Menu.
        /// </param>
        public void GravaLogDocumento(Documento DadosDoc, string IDUtilizador, string FromMenu,string Utilizador)
        {
            // Any exception from the description lookups or the log writers is caught and
            // discarded, so a failed log never stops the caller.
            try
            {
                // TipoDocumento on Documento is compared as text, so each enum value is first
                // turned into its description string to match that text.
                string Fatura = Faturacao.Helpers.Utils.GetEnumDescription(TipoDocumento.Fatura);
                string FaturaRecibo = Faturacao.Helpers.Utils.GetEnumDescription(TipoDocumento.FaturaRecibo);
                string Recibo = Faturacao.Helpers.Utils.GetEnumDescription(TipoDocumento.Recibo);
                string RecibosClientes2 = Faturacao.Helpers.Utils.GetEnumDescription(TipoDocumento.RecebimentoClientes2);
                string NotaCredito = Faturacao.Helpers.Utils.GetEnumDescription(TipoDocumento.NotaDeCredito);
                // Routing by document type: invoice-receipt to GravaLogEmissaoFaturaRecibo,
                // receipts of either kind to GravaLogEmissaoRecibo, invoices and credit notes to
                // GravaLogEmissaoDocumento, and every other type to the pending writer below.
                if (DadosDoc.TipoDocumento == FaturaRecibo)
                {
                    GravaLogEmissaoFaturaRecibo(DadosDoc, IDUtilizador, FromMenu, Utilizador);
                }
                else if (DadosDoc.TipoDocumento == Recibo || DadosDoc.TipoDocumento == RecibosClientes2)
                {
                    GravaLogEmissaoRecibo(DadosDoc, IDUtilizador, FromMenu, Utilizador);
                }
                else if (DadosDoc.TipoDocumento == Fatura || DadosDoc.TipoDocumento == NotaCredito)
                {
                    GravaLogEmissaoDocumento(DadosDoc, IDUtilizador, FromMenu, Utilizador);
                }
                else
                {
                    // Fallback branch: any type not matched above, including an unknown or null
                    // TipoDocumento, is logged as a document pending receipt issue.
                    GravaLogEmissaoDocumentoPend(DadosDoc, IDUtilizador, FromMenu, Utilizador);
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Grava o EmissaoFaturaRecibo em logs
        /// </summary>
        /// <param name="DadosDoc">
        /// The Dados Doc.
        /// </param>
        /// <param name="IDUtilizador">
        /// The Id Utilizador.
        /// </param>
        /// <param name="FromMenu">
        /// The From Menu.
        /// </param>
        public void GravaLogEmissaoFaturaRecibo(Documento DadosDoc, string IDUtilizador, string FromMenu, string Utilizador)
        {
            // Has no try/catch of its own; exceptions reach the caller unless it is called through
            // GravaLogDocumento.
            GenericLog<EmissaoFaturaRecibo> Log = new GenericLog<EmissaoFaturaRecibo>();
            // Only the day is kept: a document issued at 14:35 is logged with midnight of that
            // day, so logs from the same day cannot be ordered by this field.
            Log.Data = DateTime.Now.Date;
            Log.IDUtilizador = IDUtilizador;
            Log.FromMenu = FromMenu;
            Log.Model = new EmissaoFaturaRecibo();
            Log.Model.IDDoc = DadosDoc.IDdoc;
            // The document number is stored as text in the model.
            Log.Model.NumDoc = DadosDoc.Numero.ToString();
            Log.Model.TipoDoc = DadosDoc.TipoDocumento;
            Log.Model.Serie = DadosDoc.Serie;
            // ClassName of this row must read back as the EmissaoFaturaRecibo type name for the
            // issue readers above to pick it up.
            Save(Log, Utilizador);
        }

        /// <summary>
        /// Grava o Registo de Emissão de Recibos em Logs
        /// </summary>
        /// <param name="DadosDoc">
        /// The Dados Doc.
        /// </param>
        /// <param name="IDUtilizador">
        /// The Id Utilizador.
        /// </param>
        /// <param name="FromMenu">
        /// The From Menu.
        /// </param>
        public void GravaLogEmissaoRecibo(Documento DadosDoc, string IDUtilizador, string FromMenu, string Utilizador)
        {
            // Same fields as the invoice-receipt writer, but the model is EmissaoRecibo; the issue
            // readers above parse it as EmissaoFaturaRecibo.
            GenericLog<EmissaoRecibo> Log = new GenericLog<EmissaoRecibo>();
            Log.Data = DateTime.Now.Date;
            Log.IDUtilizador = IDUtilizador;
            Log.FromMenu = FromMenu;
            Log.Model = new EmissaoRecibo();
            Log.Model.IDDoc = DadosDoc.IDdoc;
            Log.Model.NumDoc = DadosDoc.Numero.ToString();
            Log.Model.TipoDoc = DadosDoc.TipoDocumento;
            Log.Model.Serie = DadosDoc.Serie;
            Save(Log, Utilizador);
        }

        /// <summary>
        /// Grava o Registo de Emissão de documentos em Logs
        /// </summary>
        /// <param name="DadosDoc">
        /// The Dados Doc.
        /// </param>
        /// <param name="IDUtilizador">
        /// The Id Utilizador.
        /// </param>
        /// <param name="FromMenu">
        /// The From Menu.
        /// </param>
        public void GravaLogEmissaoDocumento(Documento DadosDoc, string IDUtilizador, string FromMenu,string Utilizador)
        {
            // Used for invoices and credit notes; the general ReadAll reads these rows back as
            // EmissaoDocumento.
            GenericLog<EmissaoDocumento> Log = new GenericLog<EmissaoDocumento>();
            Log.Data = DateTime.Now.Date;
            Log.IDUtilizador = IDUtilizador;
            Log.FromMenu = FromMenu;
            Log.Model = new EmissaoDocumento();
            Log.Model.IDDoc = DadosDoc.IDdoc;
            Log.Model.NumDoc = DadosDoc.Numero.ToString();
            Log.Model.TipoDoc = DadosDoc.TipoDocumento;
            Log.Model.Serie = DadosDoc.Serie;
            Save(Log, Utilizador);
        }

        /// <summary>
        /// Grava o Registo de documentos integrados pendentes de emissão de recibo
        /// </summary>
        /// <param name="DadosDoc">
        /// The Dados Doc.
        /// </param>
        /// <param name="IDUtilizador">
        /// The Id Utilizador.
        /// </param>
        /// <param name="FromMenu">
        /// The From Menu.
        /// </param>
        public void GravaLogEmissaoDocumentoPend(Documento DadosDoc, string IDUtilizador, string FromMenu, string Utilizador)
        {
            // Rows written here are the ones returned by both GetEmissaoPendentes overloads.
            GenericLog<EmissaoPendente> Log = new GenericLog<EmissaoPendente>();
            Log.Data = DateTime.Now.Date;
            Log.IDUtilizador = IDUtilizador;
            Log.FromMenu = FromMenu;
            Log.Model = new EmissaoPendente();
            Log.Model.IDDoc = DadosDoc.IDdoc;
            Log.Model.NumDoc = DadosDoc.Numero.ToString();
            Log.Model.TipoDoc = DadosDoc.TipoDocumento;
            Log.Model.Serie = DadosDoc.Serie;
            Save(Log, Utilizador);
        }


        /// <summary>
        /// Stores the result text of a document cancellation together with the document identity;
        /// any exception is caught and discarded.
        /// </summary>
        public void GravaLogAnularDocumento(Documento DadosDoc, string IDUtilizador, string FromMenu, string ResuldadoOperacao,string Utilizador)
        {
            try
            {
                GenericLog<AnularDocumento> Log = new GenericLog<AnularDocumento>();
                Log.Data = DateTime.Now.Date;
                Log.IDUtilizador = IDUtilizador;
                Log.FromMenu = FromMenu;
                Log.Model = new AnularDocumento();
                Log.Model.IDDoc = DadosDoc.IDdoc;
                Log.Model.NumDoc = DadosDoc.Numero.ToString();
                Log.Model.TipoDoc = DadosDoc.TipoDocumento;
                Log.Model.Serie = DadosDoc.Serie;
                Log.Model.Resultado = ResuldadoOperacao;
                // Save runs inside the try, so a database failure leaves no cancellation log and
                // raises no error.
                Save(Log, Utilizador);
            }
            catch
            {
            }
        }


        /// <summary>
        /// log aplicar plano
        /// </summary>
        /// <param name="IdPlano"></param>
        /// <param name="IDUtilizador"></param>
        /// <param name="FromMenu"></param>
        /// <param name="IdsAlunos"></param>
        public void GravaLogAplicarPlano(int IdPlano, string IDUtilizador, string FromMenu,List<int> IdsAlunos,string Utilizador)
        {
            // Logs a plan being applied to a list of student ids; the list is kept whole in the
            // serialized model.
            try
            {
                GenericLog<AplicarPlano> Log = new GenericLog<AplicarPlano>();
                Log.Data = DateTime.Now.Date;
                Log.IDUtilizador = IDUtilizador;
                Log.FromMenu = FromMenu;
                Log.Model = new AplicarPlano();
                Log.Model.IDPlano = IdPlano;
                // The caller's list is assigned to the model, not copied; it is serialized when
                // Save runs just below.
                Log.Model.IdsAlunos = IdsAlunos;
                Save(Log, Utilizador);
            }
            catch
            {
            }
        }
        

        /// <summary>
        /// log retirar plano agenda
        /// </summary>
        /// <param name="IdPlano"></param>
        /// <param name="IdAgenda"></param>
        /// <param name="NomePlano"></param>
        /// <param name="IDUtilizador"></param>
        /// <param name="FromMenu"></param>
        public void GravaLogRetirarPlanoAgenda(int IdPlano, int IdAgenda, string NomePlano, string IDUtilizador, string FromMenu, string Utilizador)
        {
            // Logs a plan removed from an agenda entry, keeping the plan name as it was given.
            try
            {
                GenericLog<PlanoRetiradoAgenda> Log = new GenericLog<PlanoRetiradoAgenda>();
                Log.Data = DateTime.Now.Date;
                Log.IDUtilizador = IDUtilizador;
                Log.FromMenu = FromMenu;
                Log.Model = new PlanoRetiradoAgenda();
                Log.Model.IDPlano = IdPlano;
                Log.Model.IdAgenda = IdAgenda;
                Log.Model.NomePlano = NomePlano;
                Save(Log, Utilizador);
            }
            catch
            {
            }
        }


        /// <summary>
        /// log do administrador a inserir documento pelo utilizador da agenda
        /// </summary>
        public void GravaLogAuxInserirDocumentoAgenda(Documento DadosDoc, int IdAgenda, string IDUtilizador,
            string FromMenu, string Mensagem, string Utilizador)
        {
            // Records an administrator inserting a document for an agenda user, with the agenda id
            // and a free message; errors are discarded.
            try
            {
                GenericLog<AuxInseriuDocAgenda> Log = new GenericLog<AuxInseriuDocAgenda>();
                Log.Data = DateTime.Now.Date;
                Log.IDUtilizador = IDUtilizador;
                Log.FromMenu = FromMenu;
                Log.Model = new AuxInseriuDocAgenda();
                Log.Model.IDDoc = DadosDoc.IDdoc;
                Log.Model.NumDoc = DadosDoc.Numero.ToString();
                Log.Model.TipoDoc = DadosDoc.TipoDocumento;
                Log.Model.Serie = DadosDoc.Serie;
                Log.Model.IdAgenda = IdAgenda;
                Log.Model.Mensagem = Mensagem;
                Save(Log, Utilizador);
            }
            catch
            { }
        }




        /// <summary>
        /// Grava o Registo de Envio de Documentos por Email
        /// </summary>
        /// <param name="IDUtilizador">
        /// The Id Utilizador.
        /// </param>
        /// <param name="FromMenu">
        /// The From Menu.
        /// </param>
        public GenericLog<EnvioDeEmail> GravaLogEnvioDocumentoEmail(List<EnvioDeEmail.DocsEmail> Ldocs,
            string EmailPara, string Estado, string Nif, string NomeCli, string Erro, string IDUtilizador, string FromMenu, string Utilizador)
        {
            // Unlike the other writers, this one has no try/catch and returns the log it built, so
            // callers see save failures and can use the record.
            GenericLog<EnvioDeEmail> Log = new GenericLog<EnvioDeEmail>();
            // Full date and time is kept here instead of only the day.
            Log.Data = DateTime.Now;
            Log.IDUtilizador = IDUtilizador;
            Log.FromMenu = FromMenu;
            Log.Model = new EnvioDeEmail();
            // The model carries the same time, but ReadAllEnvioDeEmail later overwrites it with
            // the row's CreatedOn.
            Log.Model.Data = Log.Data;
            Log.Model.EmailPara = EmailPara;
            Log.Model.Estado = Estado;
            Log.Model.NIF = Nif;
            Log.Model.Erro = Erro;
            Log.Model.NomeCliente = NomeCli;
            Log.Model.Documentos = Ldocs;
            Save(Log, Utilizador);
            // The returned log is not added to the static Envios cache; it appears there only when
            // the next ReadAllEnvioDeEmail fetches it from the database.
            return Log;
        }




        /// <summary>
        /// Grava o Registo do Utilizador ter criado um documento sem aviso
        /// dos produtos repetidos
        /// </summary>
        /// <param name="IDUtilizador">
        /// The Id Utilizador.
        /// </param>
        /// <param name="FromMenu">
        /// The From Menu.
        /// </param>
        /// <param name="Detalhes">
        /// The Detalhes.
        /// </param>
        public void GravaLogCriouDocProdutosRepetidos(string IDUtilizador, string FromMenu, List<string> Detalhes,string Utilizador)
        {
            // Records that the user chose to create a document although products were repeated,
            // with one detail string per item.
            try
            {
                GenericLog<AfirmouCriarDocProdutosRepetidos> Log = new GenericLog<AfirmouCriarDocProdutosRepetidos>();
                Log.Data = DateTime.Now.Date;
                Log.IDUtilizador = IDUtilizador;
                Log.FromMenu = FromMenu;
                Log.Model = new AfirmouCriarDocProdutosRepetidos();
                Log.Model.Detalhes = Detalhes;
                Save(Log, Utilizador);
            }
            catch
            {

            }
        }


        /// <summary>
        /// Records that the user chose to save a product dated outside the school year of the
        /// agenda, identified by table id and type.
        /// </summary>
        public void GravaLogGravarProdutoComDataForaAnoLetivoAgenda(string IDUtilizador, string FromMenu, int IdTabela, string Tipo,string Descricao, string Utilizador)
        {
            try
            {
                GenericLog<AfirmouGravarProdutoAnoLetivoDiferente> Log = new GenericLog<AfirmouGravarProdutoAnoLetivoDiferente>();
                Log.Data = DateTime.Now.Date;
                Log.IDUtilizador = IDUtilizador;
                Log.FromMenu = FromMenu;
                Log.Model = new AfirmouGravarProdutoAnoLetivoDiferente();
                Log.Model.Descricao = Descricao;
                Log.Model.IdTabela = IdTabela;
                Log.Model.Tipo = Tipo;
                Save(Log, Utilizador);
            }
            catch
            {

            }
        }



        /// <summary>
        /// Grava um Registo genérico com título e descrição
        /// </summary>
        /// <param name="IDUtilizador">
        /// The Id Utilizador.
        /// </param>
        /// <param name="FromMenu">
        /// The From Menu.
        /// </param>
        /// <param name="Titulo">
        /// The Titulo.
        /// </param>
        /// <param name="Descricao">
        /// The Descricao.
        /// </param>
        public void GravaLogGeneralizado(string IDUtilizador, string FromMenu, string Titulo, string Descricao,string Utilizador)
        {
            // Generic log for actions without a dedicated model: the title goes to the
            // Generalizado constructor and the description to its property.
            try
            {
                GenericLog<Generalizado> Log = new GenericLog<Generalizado>();
                Log.Data = DateTime.Now.Date;
                Log.IDUtilizador = IDUtilizador;
                Log.FromMenu = FromMenu;
                Log.Model = new Generalizado(Titulo);
                Log.Model.Descricao = Descricao;
                Save(Log, Utilizador);
            }
            catch
            {
 
            }
        }

        #endregion
        /// <summary>
        /// retorna os logs. todas as funcoes sao guardadas como texto
        /// </summary>
        /// <param name="DataInicio">
        /// The Data Inicio.
        /// </param>
        /// <param name="DataFim">
        /// The Data Fim.
        /// </param>
        /// <param name="CnnUtilizadores">
        /// The Cnn Utilizadores.
        /// </param>
        /// <returns>
        /// The <see cref="List{LogGeral}"/>.
        /// </returns>
        public List<LogGeral> ReadAll(DateTime DataInicio,DateTime DataFim, string CnnUtilizadores)
        {
            // Builds a display list of every log created between the two dates. Each row gets a
            // creator login and a description produced by its model, falling back to the raw JSON
            // for class names not listed here.
            List<LogGeral> rst = new List<LogGeral>();
            // Rows saved as either EmissaoFaturaRecibo or EmissaoRecibo are both parsed as
            // EmissaoFaturaRecibo in the first branch below.
            string[] Nomes = { new EmissaoFaturaRecibo().GetType().Name, new EmissaoRecibo().GetType().Name };
            // Unlike the other readers, this query filters only by date, so rows of every class
            // name are returned.
            IEnumerable<LogFat> data = new LogDBService().ReadAll(DataInicio, DataFim);
            string Documento = new Models.Documento().GetType().Name;
            string EmissaoDoc = new EmissaoDocumento().GetType().Name;
            string EmissaoDocPendente = new EmissaoPendente().GetType().Name;
            string EnvioEmail = new EnvioDeEmail().GetType().Name;
            string AnularDoc = new AnularDocumento().GetType().Name;
            string AplicarPlano = new Models.AplicarPlano().GetType().Name;
            string AfirmouCriarDocProdutosRepetidos = new Models.AfirmouCriarDocProdutosRepetidos().GetType().Name;
            string AuxInseriuDocAgenda = new Models.AuxInseriuDocAgenda().GetType().Name;
            string AfirmouGravarProdutoAnoLetivoDiferente = new Models.AfirmouGravarProdutoAnoLetivoDiferente().GetType().Name;
            string PlanoRetiradoAgenda = new Models.PlanoRetiradoAgenda().GetType().Name;
            // Each user id is looked up once: if ten rows come from two users, one call to
            // PermissoesService resolves two ids.
            List<string> ids = data.Select(x => x.IDUtilizador).Distinct().ToList();

            // Maps user id to login name; ids not found there leave CreatedBy empty.
            Dictionary<string, string> Logins = PermissoesService.GetLogin(ids, CnnUtilizadores);
            foreach (var item in data)
            {
                // FromMenu and CreatedBy are set to non-null on the row itself before it is
                // wrapped in LogGeral.
                if (string.IsNullOrEmpty(item.FromMenu))
                {
                    item.FromMenu = "";
                }
              
                //coloca na lista o login Username
                if (string.IsNullOrEmpty(item.CreatedBy))
                {
                    item.CreatedBy = "";
                    // CreatedBy already stored on the row is kept; the login lookup fills it only
                    // when it is empty.
                    if (Logins.ContainsKey(item.IDUtilizador))
                    {
                        item.CreatedBy = Logins[item.IDUtilizador];
                    }
               }

                // Each branch pairs a ClassName with the model type used to parse it. A new log
                // model needs its own branch here, or its rows show only raw JSON.
                if (Nomes.Contains(item.ClassName))
                {
                    // IDUser is set before GetDescricaoParaLog, as in every branch, so the
                    // description can use the row's user id.
                    var model = item.DataMember.FromJson<EmissaoFaturaRecibo>();
                    model.IDUser = item.IDUtilizador;
                    rst.Add(new LogGeral(item, model.GetDescricaoParaLog()));
                }
                else if (item.ClassName == Documento)
                {
                    var model2 = item.DataMember.FromJson<Models.Documento>();
                    model2.IDUser= item.IDUtilizador;
                    rst.Add(new LogGeral(item, model2.GetDescricaoParaLog()));
                }
                else if (item.ClassName == EmissaoDoc)
                {
                    var model2 = item.DataMember.FromJson<EmissaoDocumento>();
                    model2.IDUser = item.IDUtilizador;
                    rst.Add(new LogGeral(item, model2.GetDescricaoParaLog()));
                }
                else if (item.ClassName == EmissaoDocPendente)
                {
                    var model2 = item.DataMember.FromJson<EmissaoPendente>();
                    model2.IDUser = item.IDUtilizador;
                    rst.Add(new LogGeral(item, model2.GetDescricaoParaLog()));
                }
                else if (item.ClassName == EnvioEmail)
                {
                    var model2 = item.DataMember.FromJson<EnvioDeEmail>();
                    model2.IDUser = item.IDUtilizador;
                    rst.Add(new LogGeral(item, model2.GetDescricaoParaLog()));
                }
                else if (item.ClassName == AnularDoc)
                {
                    var model2 = item.DataMember.FromJson<AnularDocumento>();
                    model2.IDUser = item.IDUtilizador;
                    rst.Add(new LogGeral(item, model2.GetDescricaoParaLog()));
                }
                else if (item.ClassName == AplicarPlano)
                {
                    var model2 = item.DataMember.FromJson<Models.AplicarPlano>();
                    model2.IDUser = item.IDUtilizador;
                    rst.Add(new LogGeral(item, model2.GetDescricaoParaLog()));
                }
                else if (item.ClassName == AfirmouCriarDocProdutosRepetidos)
                {
                    var model2 = item.DataMember.FromJson<Models.AfirmouCriarDocProdutosRepetidos>();
                    model2.IDUser = item.IDUtilizador;
                    rst.Add(new LogGeral(item, model2.GetDescricaoParaLog()));
                }
                else if (item.ClassName == AuxInseriuDocAgenda)
                {
                    var model2 = item.DataMember.FromJson<Models.AuxInseriuDocAgenda>();
                    model2.IDUser = item.IDUtilizador;
                    rst.Add(new LogGeral(item, model2.GetDescricaoParaLog()));
                }
                else if (item.ClassName == AfirmouGravarProdutoAnoLetivoDiferente)
                {
                    var M = item.DataMember.FromJson<Models.AfirmouGravarProdutoAnoLetivoDiferente>();
                    M.IDUser = item.IDUtilizador;
                    rst.Add(new LogGeral(item, M.GetDescricaoParaLog()));
                }
                else if (item.ClassName == PlanoRetiradoAgenda)
                {
                    var M = item.DataMember.FromJson<Models.PlanoRetiradoAgenda>();
                    M.IDUser = item.IDUtilizador;
                    rst.Add(new LogGeral(item, M.GetDescricaoParaLog()));
                }
            
                else
                {
                    // Unknown class names, including the generic Generalizado log, fall through to
                    // here and show the stored JSON text as their description.
                    rst.Add(new LogGeral(item, item.DataMember));
                }
            }
            // Rows keep the order LogDBService returned them in; no sorting is done here.
            return rst;
        }

    }
}
