/*
 * Holds the connection data for the external billing service plus the document type mappings.
 * Every string defaults to "" and both lists to empty ones, so a newly built instance has no null
 * strings or lists.
 */
using System.Collections.Generic;
using Faturacao.ExternalServices.Domain;

namespace Faturacao
{
    /// <summary>
    /// Dados de acesso ao serviço externo de faturação e configuração dos tipos de documento.
    /// </summary>
    public class AcessoServico
    {
        public int Id { get; set; }
        public string WsUrl { get; set; }
        public string Nif { get; set; }
        public string Secret { get; set; }
        public bool Ativo { get; set; }
        public bool UtilizaIBANdedicado { get; set; }
        public string IBANdedicado { get; set; }
        public string AssuntoDocsVenda { get; set; }
        public string AssuntoContaCorrente { get; set; }
        public List<ConfigTipoDoc> TipoDocs { get; set; }
        public List<TipoDocNatureza> TipoDocsCC { get; set; }

        public AcessoServico()
        {
            this.WsUrl = "";
            this.Nif = "";
            this.Secret = "";
            this.IBANdedicado = "";
            this.AssuntoDocsVenda = "";
            this.AssuntoContaCorrente = "";
            this.TipoDocs = new List<ConfigTipoDoc>();
            this.TipoDocsCC = new List<TipoDocNatureza>();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so IBANdedicado, both Assunto fields and
        /// both lists keep their empty defaults.
        /// </summary>
        public AcessoServico(int Id, string WsUrl, string Nif, string Secret, bool Ativo, bool UtilizaIBANdedicado) : this()
        {
            this.Id = Id;
            this.WsUrl = WsUrl;
            this.Nif = Nif;
            this.Secret = Secret;
            this.Ativo = Ativo;
            this.UtilizaIBANdedicado = UtilizaIBANdedicado;
        }

        /// <summary>
        /// Obter o tipo de documento externo pelo código do tipo de documento; "" quando não está configurado
        /// </summary>
        public string GetTipoDocumentoPeloCodigo(string codTipoDoc)
        {
            // Find returns the first ConfigTipoDoc whose CodTipoDoc equals the code exactly, case
            // included. With TipoDocs mapping code "FA" to Tipo "FT", a call with "FA" gives "FT",
            // while "fa" or "NC" gives "".
            ConfigTipoDoc Tipo = TipoDocs.Find(x => x.CodTipoDoc == codTipoDoc);
            if (Tipo == null)
            {
                return "";
            }

            return Tipo.Tipo;
        }
    }
}
