/*
 * Resolves the document type for an external document ID, and maps external type codes to local
 * ones. All state is static and shared by the whole process. One part is a dictionary from
 * document ID to type, filled once from WsFaturacaoDocumentosV2 and extended one ID at a time on a
 * miss. The other is the entity NIF, read once from the first AcessoAoServico record. This state
 * is shared across all CnnIdent values, so whichever connection fills it first decides its
 * contents.
 */
using Faturacao.API.V1;
using Faturacao.ExternalServices.WebServiceFaturacao;
using System;
using System.Collections.Generic;
using System.Linq;
using Faturacao.ExternalServices.Domain;

namespace Faturacao.Helpers
{
    public static class TipoDocumentosHelper
    {
        /// <summary>
        /// Guards DcIdsDocTipoDoc. C# locks are re-entrant on the same thread, so GetTipoDoc can
        /// call GetDcIdDocTipoDocumento while already holding this lock.
        /// </summary>
        private static Object Semaforo = new Object();
        private static Dictionary<string, string> DcIdsDocTipoDoc = null;

        private static String NIFEscola = null;
        private static String NIFMocambique = "600063500";
        private static String NIFTestes = "123456789";

        public static String GetTipoDoc(String IdDoc, String TipoPorDefeito, String CnnIdent)
        {
            CheckNIFEscola(CnnIdent);
            // With the test NIF, no service call is made and the caller's default is returned.
            if (NIFEscola == NIFTestes)
                return TipoPorDefeito;

            if (String.IsNullOrEmpty(IdDoc))
                return TipoPorDefeito;

            // The cache is read and filled under the same lock that GetDcIdDocTipoDocumento takes.
            lock (Semaforo)
            {
                if (DcIdsDocTipoDoc == null)
                    DcIdsDocTipoDoc = GetDcIdDocTipoDocumento(CnnIdent);

                if (!DcIdsDocTipoDoc.ContainsKey(IdDoc))
                {//Inseri na Lista só os Ids dos Documentos que foram Pesquisados

                    //Da um GET Diretamente no IdDoc
                    var r = GetTipoDocumento(IdDoc, TipoPorDefeito, CnnIdent);
                    // An empty answer is replaced by the default, and that default is cached too.
                    // Later calls for the same ID therefore get the first caller's default without
                    // a new query.
                    if (r == "")
                        r = TipoPorDefeito;
                    DcIdsDocTipoDoc.Add(IdDoc, r);
                }
                return DcIdsDocTipoDoc[IdDoc];
            }
        }
        public static Dictionary<string, string> GetDcIdDocTipoDocumento(String CnnIdent)
        {
            lock (Semaforo)
            {
                if (DcIdsDocTipoDoc == null)
                {
                    var DecAcessos = new AcessoAoServico(CnnIdent);
                    var Acesso = DecAcessos.Get(1);
                    // Without an access record, an empty dictionary is returned but not stored, so
                    // a later call here retries. GetTipoDoc, however, stores that empty dictionary
                    // itself.
                    if (Acesso == null)
                        return new Dictionary<string, string> { };

                    var Wfat = new WsFaturacaoDocumentosV2(Acesso);
                    string Msg = "";
                    // The service message is discarded.
                    DcIdsDocTipoDoc = Wfat.GetDcIdDocTipoDOC(out Msg);
                }

                return DcIdsDocTipoDoc;
            }
        }
        static String GetTipoDocumento(String IdDoc, String TipoPorDefeito, String CnnIdent)
        {
            if (String.IsNullOrEmpty(IdDoc))
                return TipoPorDefeito;
            var DecAcessos = new AcessoAoServico(CnnIdent);
            var Acesso = DecAcessos.Get(1);
            if (Acesso == null)
                return TipoPorDefeito;
            var Wfat = new WsFaturacaoDocumentosV2(Acesso);
            string Msg = "";
            // Queries a single ID and discards the message. GetTipoDoc turns an empty result into
            // the default.
            return Wfat.GetDcIdDocTipoDOC(IdDoc, out Msg);
        }
        static void CheckNIFEscola(String CnnIdent)
        {
            // The NIF is read only while it is null. A missing access record gives the NIF of an
            // empty AcessoServico. A null Nif leaves the field null, so the lookup runs again on
            // the next call.
            if (NIFEscola == null)
            {
                var DecAcessos = new AcessoAoServico(CnnIdent);
                var Acr = DecAcessos.Get(1);  // Primeira Entidade
                if (Acr == null)
                    Acr = new AcessoServico(0, "", "", "", false, false); // Vazio

                NIFEscola = Acr.Nif;
            }
            
        }

        //Este código altera o TipoDoc consoante o NIFEscola do servidor
        public static String GetNossoTipoDoc(String TipoDocExterno, String CnnIdent)
        {
            CheckNIFEscola(CnnIdent);

            /* Lista de  TipoDoc */
            if (NIFEscola == NIFMocambique)
            {
                // Example: when NIFEscola equals NIFMocambique, "FAR" becomes "FA", "NCR" becomes
                // "NC" and "REC" becomes "RE". Any other code, or any code under another NIF, is
                // returned unchanged.
                List<String> LstFac = new List<String> { "FAC", "FAR", "FAP" };
                List<String> LstNC = new List<String> { "NCR" };
                List<String> LstRec = new List<String> { "REC" };
                if (LstFac.Contains(TipoDocExterno)) /* Faturação */
                    return "FA";

                if (LstNC.Contains(TipoDocExterno))  /* Nota de Crédito */
                    return "NC";

                if (LstRec.Contains(TipoDocExterno)) /* Recibos*/
                    return "RE";
            }
            return TipoDocExterno;
        }
    }
}
