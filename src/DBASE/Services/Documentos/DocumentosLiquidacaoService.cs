/*
 * Stores settlement receipts and their lines locally through the BaseService generic helpers, and
 * removes them in bulk. The main path is GravaReciboLinhas. It copies a web-service Documento into
 * a DocumentoDeLiquidacao header and saves it to get its ID. It then fetches that receipt's lines
 * from WsFaturacaoDocumentosV3 and saves one LinhaDocumentoDeLiquidacao per line, each pointing at
 * the header. The returned ReciboLinhas pairs the saved header with the built lines.
 */
using System;
using System.Collections.Generic;
using Faturacao.DBASE.Models.Documentos;
using Faturacao.DBASE.Models;
using ServiceStack.OrmLite;
using Faturacao.ExternalServices.Domain;
using Faturacao.ExternalServices.WebServiceFaturacao;

namespace Faturacao.DBASE.Services.Documentos
{
    public partial class DocumentosLiquidacaoService : BaseService
    {
        //Documentos de Liquidação
        public List<DocumentoDeLiquidacao> GetDocumentos()
        {
            // Returns every header row, with no filter applied in this method.
            return Get<DocumentoDeLiquidacao>();
        }

        public List<LinhaDocumentoDeLiquidacao> GetLinhasDocumentos()
        {
            return Get<LinhaDocumentoDeLiquidacao>();
        }

        public DocumentoDeLiquidacao SaveDocumento(DocumentoDeLiquidacao p, String Utilizador)
        {
            return Save(p, Utilizador);
        }
        public void RemoveAllDocumentosLiquidacao()
        {
            // Lines are deleted before headers, so no line is left referring to a removed header
            // ID.
            RemoveAllLinhasDocLiquidacao();
            DeleteAll<DocumentoDeLiquidacao>();
        }

        public LinhaDocumentoDeLiquidacao SaveLinhaDocumento(LinhaDocumentoDeLiquidacao p, String Utilizador)
        {
            return Save(p, Utilizador);
        }
        public void RemoveAllLinhasDocLiquidacao()
        {
            DeleteAll<LinhaDocumentoDeLiquidacao>();
        }

        /// <summary>
        /// Any exception from DeleteRecibo is swallowed and reported as false, so the cause is not
        /// passed to the caller.
        /// </summary>
        public bool AnulaDocumento(String IdDoc)
        {
            try
            {
                DeleteRecibo(IdDoc);
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// The header is saved first so its generated ID can be stored on each line. If the web
        /// service call fails afterwards, the header is removed again and null is returned.
        /// </summary>
        public ReciboLinhas GravaReciboLinhas(Documento Rec, int IdAgenda ,bool Estorno, AcessoServico DadosAcesso, String Utilizador)
        {
            var WsFaturacao = new WsFaturacaoDocumentosV3(DadosAcesso);
            // Rec.Cliente must be set. Valor takes TotalDocumento, and the external save and
            // update times become CreatedOnExternal and ModifiedOnExternal.
            DocumentoDeLiquidacao DecLiq = new DocumentoDeLiquidacao(0, Rec.IDdoc, Rec.Cliente.Nome, Rec.Cliente.CodEntidade, Rec.Cliente.Nif,
                                                                     Rec.DataDoc, Rec.TipoDocumento, Rec.TipoDocExterno, Rec.Serie, Rec.Numero, 
                                                                     Rec.TotalDocumento, Rec.ModoPag, Rec.Obs, Rec.DataGravacao, Rec.DataAtualizacao, IdAgenda);
            DecLiq.Estorno = Estorno;
            // The returned instance is kept because its ID is needed both by the rollback delete
            // and as the lines' parent key.
            DecLiq = SaveDocumento(DecLiq, Utilizador);
            String Msg = "";
            // No list, or no lines with a service message, is a failed request.
            List<LinhasLiquidacao> Lst = WsFaturacao.GetLinhasLiquidacoes(ref Msg, new System.Collections.Generic.List<string>() { Rec.IDdoc });
            // An empty list with an empty message does not count as a failure. In that case the
            // header stays and a ReciboLinhas with no lines is returned.
            if (Lst == null || (Lst.Count == 0 && !String.IsNullOrEmpty(Msg)))
            {
                Delete<DocumentoDeLiquidacao>(DecLiq.ID);
                return null;
            }

            List<LinhaDocumentoDeLiquidacao> LstLinhasLiq = new List<LinhaDocumentoDeLiquidacao>();
            LinhaDocumentoDeLiquidacao LinhaLiq;
            foreach (LinhasLiquidacao Linha in Lst)
            {
                // DecLiq.ID links the line to its header. The other values come from the
                // web-service line: the amount received, the amount pending, and the original
                // document's type, series and number.
                LinhaLiq = new LinhaDocumentoDeLiquidacao(0, Linha.IdLinha, Linha.IdRecibo, DecLiq.ID ,Linha.ValorRecebido, 
                                                          Linha.ValorPendente, Linha.TipoDocOrig, Linha.SerieOrig, Linha.NumDocOrig, Linha.IdDoc);
                SaveLinhaDocumento(LinhaLiq, Utilizador);
                // The list holds the objects as passed to SaveLinhaDocumento; the value that call
                // returns is not used.
                LstLinhasLiq.Add(LinhaLiq);
            }

            return new ReciboLinhas(DecLiq,LstLinhasLiq);
        }
    }
}
