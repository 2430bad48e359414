/*
 * Maps a sale document to the OrmLite table FATURACAO_DocumentoDeVenda in schema dbo. It keeps the
 * local and external document types, the external id and timestamps, and through IdAgenda the
 * agenda it belongs to. The constructor fills only the business fields. CreatedBy/CreatedOn and
 * ModifiedBy/ModifiedOn are set by OrmLiteSave.Save, which inserts when ID is 0 and updates
 * otherwise.
 */
using System;
using ServiceStack.DataAnnotations;
using ServiceStack.OrmLite;

namespace Faturacao.DBASE.Models.Documentos
{
    /// <summary>
    /// Documento de venda emitido no serviço externo e guardado na agenda do aluno.
    /// TipoDoc é o nosso tipo (FA, FR, NC...), TipoDocExternal o do serviço externo.
    /// </summary>
    [Schema("dbo")]
    [Alias("FATURACAO_DocumentoDeVenda")]
    public class DocumentoDeVenda : BaseModel
    {
        [AutoIncrement]
        [PrimaryKey]
        public int ID { get; set; }
        public string CreatedBy { get; set; }
        /// <summary>
        /// CreatedOn is the local save time set by OrmLiteSave.Save, whereas CreatedOnExternal and
        /// ModifiedOnExternal are nullable and hold the external timestamps as assigned.
        /// </summary>
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string ExternalIDdoc { get; set; }
        public string CodEntidade { get; set; }
        public string NomeEntidade { get; set; }
        public string NIFEntidade { get; set; }
        public string TipoDoc { get; set; }
        public string TipoDocExternal { get; set; }
        public string Serie { get; set; }
        public int Numero { get; set; }
        /// <summary>
        /// DataDocumento and DataVenc are nullable, so either can be stored as null.
        /// </summary>
        public DateTime? DataDocumento { get; set; }
        public DateTime? DataVenc { get; set; }
        public double ValorTotal { get; set; }
        /// <summary>
        /// Anulado is a plain flag; nothing in this class removes or hides a document marked with
        /// it.
        /// </summary>
        public bool Anulado { get; set; }
        public string CAE { get; set; }
        public string Obs { get; set; }
        public string ModoPag { get; set; }
        public string CondPag { get; set; }
        public DateTime? CreatedOnExternal { get; set; }
        public DateTime? ModifiedOnExternal { get; set; }
        public int IdAgenda { get; set; }
        public string AnoEscolar { get; set; }
        public string Turma { get; set; }

        public DocumentoDeVenda()
        {
        }

        /// <summary>
        /// ID 0 para um documento novo: a chave é atribuída ao gravar.
        /// </summary>
        public DocumentoDeVenda(int ID, string ExternalIDdoc, string CodEntidade, string NomeEntidade, string NIFEntidade, string TipoDoc,
                                string TipoDocExternal, string Serie, int Numero, DateTime? DataDocumento, DateTime? DataVenc, double ValorTotal,
                                bool Anulado, string CAE, string Obs, string ModoPag, string CondPag, DateTime? CreatedOnExternal,
                                DateTime? ModifiedOnExternal, int IdAgenda, string AnoEscolar, string Turma)
        {
            this.ID = ID;
            this.ExternalIDdoc = ExternalIDdoc;
            this.CodEntidade = CodEntidade;
            this.NomeEntidade = NomeEntidade;
            this.NIFEntidade = NIFEntidade;
            this.TipoDoc = TipoDoc;
            this.TipoDocExternal = TipoDocExternal;
            this.Serie = Serie;
            this.Numero = Numero;
            this.DataDocumento = DataDocumento;
            this.DataVenc = DataVenc;
            this.ValorTotal = ValorTotal;
            this.Anulado = Anulado;
            this.CAE = CAE;
            this.Obs = Obs;
            this.ModoPag = ModoPag;
            this.CondPag = CondPag;
            this.CreatedOnExternal = CreatedOnExternal;
            this.ModifiedOnExternal = ModifiedOnExternal;
            this.IdAgenda = IdAgenda;
            this.AnoEscolar = AnoEscolar;
            this.Turma = Turma;
        }

        /// <summary>
        /// Nome do documento com o tipo externo, p.ex. "FA A/12".
        /// </summary>
        public string GetDescricaoDoc()
        {
            // Uses TipoDocExternal, not TipoDoc, so the text follows the external type codes.
            // string.Format renders a null type or series as empty: TipoDocExternal null, Serie
            // "A" and Numero 3 give " A/3".
            return string.Format("{0} {1}/{2}", this.TipoDocExternal, this.Serie, this.Numero);
        }
    }
}
