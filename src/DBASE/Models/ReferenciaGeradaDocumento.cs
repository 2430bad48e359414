/*
 * Two OrmLite models with auto-increment keys and the same soft-delete audit columns.
 * ReferenciaGeradaDocumento pairs a document ID with one generated reference.
 * ReferenciaGeradaDocFat identifies a document by ID, series, number and date, and holds a main
 * reference plus two auxiliary ones, each with an optional total, and an optional exchange rate.
 * Neither class has an Alias, so OrmLite uses the class name as the table name.
 */
using System;
using ServiceStack.DataAnnotations;

namespace Faturacao.DBASE.Models
{
    public class ReferenciaGeradaDocumento : BaseModel
    {
        [AutoIncrement]
        [PrimaryKey]
        public int ID { get; set; }
        public string IDDocumento { get; set; }
        public string Referencia { get; set; }
        public DateTime CreatedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string DeletedBy { get; set; }
        public DateTime? DeletedOn { get; set; }
        public bool Deleted { get; set; }
    }
    public class ReferenciaGeradaDocFat : BaseModel
    {
        [AutoIncrement]
        [PrimaryKey]
        public int ID { get; set; }
        public string IDDoc { get; set; }
        public string Serie { get; set; }
        /// <summary>
        /// Numero is text here, unlike the int document numbers on the other models.
        /// </summary>
        public string Numero { get; set; }
        public DateTime Data { get; set; }
        public string ReferenciaGerada { get; set; }
        public string ReferenciaGeradaAuxUm { get; set; }
        public string ReferenciaGeradaAuxDois { get; set; }
        /// <summary>
        /// Each total is nullable, so a reference slot with no amount stores NULL rather than zero.
        /// </summary>
        public Decimal? ValorTotalReferenciaGerada { get; set; }
        public Decimal? ValorTotalReferenciaGeradaAuxUm { get; set; }
        public Decimal? ValorTotalReferenciaGeradaAuxDois { get; set; }
        public Decimal? TaxaDeCambio { get; set; }
        public DateTime CreatedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string DeletedBy { get; set; }
        public DateTime? DeletedOn { get; set; }
        public bool Deleted { get; set; }
    }
}
