/*
 * Maps a current-account movement to the OrmLite table FATURACAO_DocumentoPendenteCC in schema
 * dbo. It has the same identifying fields as DocumentoDeVenda but no due date, payment data or
 * class-year fields. Having only the default constructor, its rows are built by setting
 * properties.
 */
using System;
using ServiceStack.DataAnnotations;
using ServiceStack.OrmLite;

namespace Faturacao.DBASE.Models.Documentos
{
    /// <summary>
    /// Movimento da conta corrente (pendente) vindo do serviço externo, ligado a uma agenda.
    /// </summary>
    [Schema("dbo")]
    [Alias("FATURACAO_DocumentoPendenteCC")]
    public class DocumentoPendenteCC : BaseModel
    {
        /// <summary>
        /// ID 0 makes OrmLiteSave.Save insert the row and stamp CreatedBy/CreatedOn; any other
        /// value updates it.
        /// </summary>
        [AutoIncrement]
        [PrimaryKey]
        public int ID { get; set; }
        public string CreatedBy { get; set; }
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
        public DateTime? DataDocumento { get; set; }
        public double ValorTotal { get; set; }
        public bool Anulado { get; set; }
        public DateTime? CreatedOnExternal { get; set; }
        public DateTime? ModifiedOnExternal { get; set; }
        public int IdAgenda { get; set; }
    }
}
