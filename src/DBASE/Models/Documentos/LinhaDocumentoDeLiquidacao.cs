/*
 * Maps one receipt line to the OrmLite table FATURACAO_LinhaDocumentoDeLiquidacao in schema dbo.
 * It ties the line to its header through the integer IdDocumentoLiquidacao and to the settled
 * document through TipoDocOrig, SerieOrig and NumDocOrig. ReciboLinhas groups these lines with
 * their header.
 */
using System;
using ServiceStack.DataAnnotations;
using ServiceStack.OrmLite;

namespace Faturacao.DBASE.Models.Documentos
{
    /// <summary>
    /// Linha de um recibo: o documento de origem que liquida e os valores recebido e pendente.
    /// IdDocumentoLiquidacao é o ID do cabeçalho (DocumentoDeLiquidacao) na base de dados.
    /// </summary>
    [Schema("dbo")]
    [Alias("FATURACAO_LinhaDocumentoDeLiquidacao")]
    public class LinhaDocumentoDeLiquidacao : BaseModel
    {
        [AutoIncrement]
        [PrimaryKey]
        public int ID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string IdLinha { get; set; }
        public string IdRecibo { get; set; }
        /// <summary>
        /// Holds the header's database ID, which is assigned when the header is inserted, so the
        /// header must be saved first for this value to be non-zero.
        /// </summary>
        public int IdDocumentoLiquidacao { get; set; }
        /// <summary>
        /// ValorRecebido and ValorPendente are stored as given; nothing here checks that they are
        /// non-negative or consistent with each other.
        /// </summary>
        public double ValorRecebido { get; set; }
        public double ValorPendente { get; set; }
        public string TipoDocOrig { get; set; }
        public string SerieOrig { get; set; }
        public int NumDocOrig { get; set; }
        public string IdDoc { get; set; }

        public LinhaDocumentoDeLiquidacao()
        {
        }

        public LinhaDocumentoDeLiquidacao(int ID, string IdLinha, string IdRecibo, int IdDocumentoLiquidacao, double ValorRecebido, double ValorPendente,
                                          string TipoDocOrig, string SerieOrig, int NumDocOrig, string IdDoc)
        {
            this.ID = ID;
            this.IdLinha = IdLinha;
            this.IdRecibo = IdRecibo;
            this.IdDocumentoLiquidacao = IdDocumentoLiquidacao;
            this.ValorRecebido = ValorRecebido;
            this.ValorPendente = ValorPendente;
            this.TipoDocOrig = TipoDocOrig;
            this.SerieOrig = SerieOrig;
            this.NumDocOrig = NumDocOrig;
            this.IdDoc = IdDoc;
        }
    }
}
