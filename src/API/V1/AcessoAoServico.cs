/*
 * Loads, caches, seeds and saves the access record for the external invoicing service, and answers
 * lookups built on it. Get reads a record by id once and keeps it in a static field shared by
 * every instance. On the way it fills default subjects and any missing document type
 * configurations. Save writes the record and clears that cache so the next Get reloads it. The
 * document type lookups and the series methods all work on record 1 through Get, and the series
 * methods hand it to a web service client.
 */
using System;
using System.Collections.Generic;
using Faturacao.DAL;
using Faturacao.ExternalServices.Domain;
using Faturacao.ExternalServices.WebServiceFaturacao;
using Faturacao.ExternalServices;
using Faturacao.Helpers;
using Faturacao.Services;
using System.Data.SqlClient;

namespace Faturacao.API.V1
{
    /// <summary>
    /// Configurações do acesso ao serviço externo de Faturação
    /// </summary>
    public class AcessoAoServico: API
    {
        /// <summary>
        /// Connection identifier from the constructor, kept alongside the copy passed to the base
        /// class.
        /// </summary>
        string CnnStr;

        // Mantém a instância global
        static AcessoServico Acess;

        /// <summary>
        /// Inicializa uma nova instância da classe <see cref="Faturacao.API.V1.AcessoAoServico"/>.
        /// </summary>
        /// <param name="identCnn">String de ligaçâo à DB</param>
        public AcessoAoServico (string identCnn) : base(identCnn)
        {
            CnnStr = identCnn;
        }

        /// <summary>
        /// Obter o acesso ao serviço
        /// </summary>
        public AcessoServico Get(int id)
        {
            // Se o acesso foi já lido, limita-se a devolver a instância global
            if (Acess != null)
            {
                // The cache is static, so once any instance has loaded a record, every later call
                // returns it whatever id is passed, until Save clears it.
                return Acess;
            }

            using (var Db = DB.GetSession())
            {
                AcessoServico AcessoAoServico = Db.GetById <AcessoServico>(id);
                if (AcessoAoServico == null)
                {
                    // A missing record is returned as null and nothing is cached, so the next call
                    // queries the store again.
                    return null;
                }
                // This runs before the cache is set. If seeding adds document types it calls Save,
                // which clears the static field, and the assignment further down puts this loaded
                // record back into the cache.
                VerificaExistenciaConfigTipoDocs(AcessoAoServico);
                // The default subjects are set in memory only; any Save from the seeding step has
                // already run, so these values reach the database only through a later Save.
                if (String.IsNullOrEmpty(AcessoAoServico.AssuntoDocsVenda))
                {
                    AcessoAoServico.AssuntoDocsVenda = "Documentos de venda";
                }
                if (String.IsNullOrEmpty(AcessoAoServico.AssuntoContaCorrente))
                {
                    AcessoAoServico.AssuntoContaCorrente = "Extrato da conta corrente relativo ao";
                }

                Acess = AcessoAoServico;

                return AcessoAoServico;
            }
        }

        /// <summary>
        /// Guarda os dados na BD
        /// </summary>
        /// <param name="Dados">Dados.</param>
        public int Save(AcessoServico Dados)
        {
            using (var Db = DB.GetSession())
            {
                // Exists decides between Update and Insert by Id, so saving the same object twice
                // updates the same row; the cache is cleared either way so Get rereads what was
                // written.
                if (Db.Exists<AcessoServico>(Dados.Id))
                {
                    Db.Update<AcessoServico>(Dados);
                }
                else
                {
                    Db.Insert<AcessoServico>(Dados);
                }

                // Reset à variav global
                Acess = null;
                
                return Dados.Id;
            }
        }

        /// <summary>
        /// Obter a configuração dos tipos de documento
        /// </summary>
        public List<ConfigTipoDoc> GetConfiguracaoTipoDocs(int id)
        {
            List<ConfigTipoDoc> LstRes = new List<ConfigTipoDoc>();
            AcessoServico Acesso = Get(id);

            // When no record exists the caller gets an empty list rather than null, so the lookups
            // below can call Find without a null check.
            if (Acesso == null)
            {
                return LstRes;
            }

            return Acesso.TipoDocs;
        }

        /// <summary>
        /// Verifica existencia ConfigTipoDocs
        /// </summary>
        /// <param name="Ac">Ac.</param>
        public void VerificaExistenciaConfigTipoDocs(AcessoServico Ac)
        {
            if (Ac == null)
            {
                return;
            }

            // An Id of 0 stops the seeding here, so no entries are added and no Save is triggered
            // for such a record.
            if (Ac.Id == 0)
            {
                return;
            }

            bool HaAlteracoes = false;

            // Each code is the description text of a TipoDocumento member, the same text the
            // lookups below match on and that GetTipoDocumentoPeloTipo turns back into the enum.
            string CodTipoFatura = Utils.GetEnumDescription(TipoDocumento.Fatura);
            string CodTipoFaturaRec = Utils.GetEnumDescription(TipoDocumento.FaturaRecibo);
            string CodTipoFaturaProF = Utils.GetEnumDescription(TipoDocumento.FaturaProForma);
            string CodTipoNC = Utils.GetEnumDescription(TipoDocumento.NotaDeCredito);
            string CodTipoND = Utils.GetEnumDescription(TipoDocumento.NotaDeDebito);
            string CodTipoRec = Utils.GetEnumDescription(TipoDocumento.Recibo);
            string CodTipoAul = Utils.GetEnumDescription(TipoDocumento.AutoLiquidacao);
            string CodTipoFac = Utils.GetEnumDescription(TipoDocumento.MovDebitoContaCorrenteFac);
            string CodTipoRGC = Utils.GetEnumDescription(TipoDocumento.MovCreditoContaCorrenteRGC);
            string CodTipoDV = Utils.GetEnumDescription(TipoDocumento.DevolucaoDinheiro);
            string CodTipoNPC = Utils.GetEnumDescription(TipoDocumento.PagamentoAClientes);
            string CodTipoRec2 = Utils.GetEnumDescription(TipoDocumento.RecebimentoClientes2);
            string CodTipoRegulAdiantamentos = Utils.GetEnumDescription(TipoDocumento.RegularizacaoDeAdiantamentos);

            var LstConfigTipoDoc = Ac.TipoDocs;
            // All thirteen codes follow the same pattern. If no entry has that code, one is
            // appended with the code in its first two arguments, a readable default name and an
            // empty last value. Existing entries, including edited ones, are left untouched.
            if (!LstConfigTipoDoc.Exists(x => x.CodTipoDoc == CodTipoFatura))
            {
                HaAlteracoes = true;
                LstConfigTipoDoc.Add(new ConfigTipoDoc(CodTipoFatura, CodTipoFatura, "Fatura", ""));
            }
            if (!LstConfigTipoDoc.Exists(x => x.CodTipoDoc == CodTipoFaturaRec))
            {
                HaAlteracoes = true;
                LstConfigTipoDoc.Add(new ConfigTipoDoc(CodTipoFaturaRec, CodTipoFaturaRec, "Fatura Recibo", ""));
            }
            if (!LstConfigTipoDoc.Exists(x => x.CodTipoDoc == CodTipoFaturaProF))
            {
                HaAlteracoes = true;
                LstConfigTipoDoc.Add(new ConfigTipoDoc(CodTipoFaturaProF, CodTipoFaturaProF, "Fatura-Próforma", ""));
            }
            if (!LstConfigTipoDoc.Exists(x => x.CodTipoDoc == CodTipoNC))
            {
                HaAlteracoes = true;
                LstConfigTipoDoc.Add(new ConfigTipoDoc(CodTipoNC, CodTipoNC, "Nota de crédito", ""));
            }
            if (!LstConfigTipoDoc.Exists(x => x.CodTipoDoc == CodTipoND))
            {
                HaAlteracoes = true;
                LstConfigTipoDoc.Add(new ConfigTipoDoc(CodTipoND, CodTipoND, "Nota de débito", ""));
            }
            if (!LstConfigTipoDoc.Exists(x => x.CodTipoDoc == CodTipoRec))
            {
                HaAlteracoes = true;
                LstConfigTipoDoc.Add(new ConfigTipoDoc(CodTipoRec, CodTipoRec, "Recibo", ""));
            }
            if (!LstConfigTipoDoc.Exists(x => x.CodTipoDoc == CodTipoAul))
            {
                HaAlteracoes = true;
                LstConfigTipoDoc.Add(new ConfigTipoDoc(CodTipoAul, CodTipoAul, "Auto-Liquidação", ""));
            }
            if (!LstConfigTipoDoc.Exists(x => x.CodTipoDoc == CodTipoFac))
            {
                HaAlteracoes = true;
                LstConfigTipoDoc.Add(new ConfigTipoDoc(CodTipoFac, CodTipoFac, "Mov. a débito - Acertos CC", ""));
            }
            if (!LstConfigTipoDoc.Exists(x => x.CodTipoDoc == CodTipoRGC))
            {
                HaAlteracoes = true;
                LstConfigTipoDoc.Add(new ConfigTipoDoc(CodTipoRGC, CodTipoRGC, "Mov. a crédito - Acertos CC", ""));
            }
            if (!LstConfigTipoDoc.Exists(x => x.CodTipoDoc == CodTipoDV))
            {
                HaAlteracoes = true;
                LstConfigTipoDoc.Add(new ConfigTipoDoc(CodTipoDV, CodTipoDV, "Devolução a dinheiro", ""));
            }
            if (!LstConfigTipoDoc.Exists(x => x.CodTipoDoc == CodTipoNPC))
            {
                HaAlteracoes = true;
                LstConfigTipoDoc.Add(new ConfigTipoDoc(CodTipoNPC, CodTipoNPC, "Pagamento a cliente", ""));
            }
            if (!LstConfigTipoDoc.Exists(x => x.CodTipoDoc == CodTipoRec2))
            {
                HaAlteracoes = true;
                LstConfigTipoDoc.Add(new ConfigTipoDoc(CodTipoRec2, CodTipoRec2, "REC - Recebimento", ""));
            }
            if (!LstConfigTipoDoc.Exists(x => x.CodTipoDoc == CodTipoRegulAdiantamentos))
            {
                HaAlteracoes = true;
                LstConfigTipoDoc.Add(new ConfigTipoDoc(CodTipoRegulAdiantamentos, CodTipoRegulAdiantamentos, "Regularização de adiantamentos", ""));
            }

            // The record is written only when at least one entry was appended, so a fully
            // configured record causes no database write during Get.
            if (HaAlteracoes)
            {
                Save(Ac);
            }
        }

        /// <summary>
        /// Obter o tipo de documento pelo código do tipo de documento
        /// </summary>
        /// <returns>The tipo documento pelo tipo codigo.</returns>
        /// <param name="CodigoTipo">Codigo tipo.</param>
        public string GetTipoDocumentoPeloTipoCodigo(TipoDocumento CodigoTipo)
        {
            // This always reads record 1. The result is the configured value for the entry whose
            // code equals the enum member's description, or an empty string when no entry matches.
            List<ConfigTipoDoc> ListaTiposDocs = GetConfiguracaoTipoDocs(1);

            ConfigTipoDoc Tipo = ListaTiposDocs.Find(x => x.CodTipoDoc == Utils.GetEnumDescription(CodigoTipo));
            if (Tipo == null)
            {
                return "";
            }

            return Tipo.Tipo;
        }

        /// <summary>
        /// Obter o tipo de documento pelo código do tipo do documento
        /// </summary>
        /// <returns>The tipo documento pelo tipo.</returns>
        /// <param name="CodigoTipo">Codigo tipo.</param>
        public string GetTipoDocumentoPeloCodigo(string CodigoTipo)
        {
            List<ConfigTipoDoc> ListaTiposDocs = GetConfiguracaoTipoDocs(1);

            // This matches on the code text supplied by the caller instead of an enum member; an
            // unknown code yields an empty string.
            ConfigTipoDoc Tipo = ListaTiposDocs.Find(x => x.CodTipoDoc == CodigoTipo);
            if (Tipo == null)
            {
                return "";
            }

            return Tipo.Tipo;
        }

        /// <summary>
        /// Obter o tipo de documento pelo código externo do tipo do documento
        /// </summary>
        /// <returns>The tipo documento pelo tipo codigo.</returns>
        /// <param name="CodigoTipoExterno">Codigo tipo externo.</param>
        public TipoDocumento GetTipoDocumentoPeloTipo(string CodigoTipoExterno)
        {
            List<ConfigTipoDoc> ListaTiposDocs = GetConfiguracaoTipoDocs(1);

            // Reverse lookup: it matches on the configured Tipo value and maps the entry's code
            // back to the enum. If several entries share a Tipo, Find returns the first in list
            // order.
            ConfigTipoDoc Tipo = ListaTiposDocs.Find(x => x.Tipo == CodigoTipoExterno);
            if (Tipo == null)
            {
                // Unlike the two methods above, an unmatched value throws instead of returning an
                // empty string.
                throw new ArgumentException();
            }

            return Utils.GetEnumValueFromDescription<TipoDocumento>(Tipo.CodTipoDoc);
        }

        /// <summary>
        /// Obter listas de series para ser chamada pelo janela.
        /// </summary>
        /// <returns>The lista series.</returns>
        public List<SeriesDocs> GetListaSeries()
        {
            AcessoServico WSAcess = Get(1);
            // A new web service client is built from record 1 on every call; the error text
            // returned through MsgErro is not passed on to the caller.
            WsFaturacaoDocumentosV2 WsDoc = new WsFaturacaoDocumentosV2(WSAcess);
            string MsgErro = "";
            return WsDoc.GetSeriesTipoDOC(out MsgErro);
        }

        /// <summary>
        /// Obter listas de series para ser chamada pelo janela.
        /// </summary>
        /// <returns>The lista series.</returns>
        public List<SeriesDocs> GetListaSeries(int AnoInicial, int AnoFinal)
        {
            AcessoServico WSAcess = Get(1);
            WsFaturacaoDocumentosV2 WsDoc = new WsFaturacaoDocumentosV2(WSAcess);
            string MsgErro = "";
            var LstSerie = WsDoc.GetSeriesTipoDOC(out MsgErro);

            // This keeps only series that start no earlier than AnoInicial and end no later than
            // AnoFinal, comparing years alone. A series starting the year before AnoInicial is
            // dropped even if it ends inside the range.
            LstSerie = LstSerie.FindAll(x => x.DataInicial.Year >= AnoInicial && x.DataFinal.Year <= AnoFinal);

            return LstSerie;
        }

        /// <summary>
        /// Obter listas de series de recibos para ser chamada pelo janela.
        /// </summary>
        /// <returns>The lista series.</returns>
        public List<SeriesDocs> GetListaSeriesRecibos()
        {
            AcessoServico WSAcess = Get(1);
            WsFaturacaoDocumentosV2 WsDoc = new WsFaturacaoDocumentosV2(WSAcess);
            string MsgErro = "";
            // Works like GetListaSeries but asks the service for receipt series through
            // GetSeriesTipoDOCRE.
            return WsDoc.GetSeriesTipoDOCRE(out MsgErro);
        }

        /// <summary>
        /// Reindexar esta instância.
        /// </summary>
        public void Reindexar()
        {
            using (var Db = DB.GetSession())
            {
                // Regenerates the store's query indexes for AcessoServico; the record held in the
                // static cache is not touched.
                Db.Db.Maintenance.RegenerateQueryIndexesFor<AcessoServico>();
            }
        }
    }
}
