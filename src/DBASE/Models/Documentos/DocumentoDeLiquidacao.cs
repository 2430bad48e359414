/*
 * Maps one settlement receipt header to its table through OrmLite attributes. It holds the audit
 * columns, the customer and document identity copied from the external billing service, the
 * settled amount and the reversal flag. The service builds an instance from a Documento with the
 * full constructor and saves it to get an auto-increment ID. That ID is then stored on each
 * settlement line as the parent key. GetDescricaoDoc builds a display label from the external
 * type, series and number.
 */
using System;
using ServiceStack.DataAnnotations;
using ServiceStack.OrmLite;

namespace Faturacao.DBASE.Models.Documentos
{
    /// <summary>
    /// Document Que Liquida Documentos na conta corrente do cliente.
    /// Aqui Nao estão incluidas as cobranças Bancárias, apenas os recibos
    /// que "liquidam" ou dão baixa a documentos de venda.
    /// </summary>
    [ServiceStack.OrmLite.Schema("dbo")]
    [Alias("FATURACAO_DocumentoDeLiquidacao")]
    public class DocumentoDeLiquidacao : BaseModel
    {
        #region(Properties)
        /// <summary>
        /// The database assigns ID on insert. The full constructor is called with 0, and the ID of
        /// the saved object is what the lines use as their parent key.
        /// </summary>
        [AutoIncrement]
        [PrimaryKey]
        public int ID { get; set; }

        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string DeletedBy { get; set; }
        public DateTime? DeletedOn { get; set; }
        public bool Deleted { get; set; }
        /// <summary>
        /// Receives the external document's IDdoc. The service passes the same value to the web
        /// service to request this receipt's lines.
        /// </summary>
        public String ExternalIDRecibo { get; set; }
        public String NomeCliente { get; set; }
        public String CodEntidade { get; set; }
        public String NIF { get; set; }
        public DateTime? DataDoc { get; set; } 
        public String TipoDoc { get; set; }
        public String Serie { get; set; }
        public int NumDoc { get; set; }
        /// <summary>
        /// Filled from the external document's TotalDocumento when built by the service.
        /// </summary>
        public double Valor { get; set; }
        public String ModoPag { get; set; }
        public String Obs { get; set; }
        /// <summary>
        /// Copied from Documento.DataGravacao and Documento.DataAtualizacao, not set locally.
        /// </summary>
        public DateTime? CreatedOnExternal { get; set; }
        public DateTime? ModifiedOnExternal { get; set; }

        public String TipoDocExternal { get; set; }

        public int IdAgenda { get; set; }
        //Quando é um Estorno : Recibo Nota Credito
        [Default(typeof(string), "")]
        public String IdEstornoGerado { get; set; }

        /// <summary>
        /// The database stores false by default. The full constructor does not set this flag, so
        /// callers assign it after construction, as GravaReciboLinhas does.
        /// </summary>
        [Default(typeof(Boolean), "0")]
        public Boolean Estorno { get; set; }

        #endregion
        #region Construtores
        public DocumentoDeLiquidacao()
        {
            // Both constructors start IdEstornoGerado as an empty string, so an unsaved instance
            // matches the column default instead of being null.
            IdEstornoGerado = "";
        }
        public DocumentoDeLiquidacao(int ID, String ExternalIDRecibo, String NomeCliente, String CodEntidade, String NIF, DateTime? DataDoc,
                                     String TipoDoc, String TipoDocExternal, String Serie, int NumDoc, double Valor, String ModoPag, String Obs, 
                                     DateTime? CreatedOnExternal, DateTime? ModifiedOnExternal, int IdAgenda)
        {
            this.ID = ID;
            this.ExternalIDRecibo = ExternalIDRecibo;
            this.NomeCliente = NomeCliente;
            this.CodEntidade = CodEntidade;
            this.NIF = NIF;
            this.DataDoc = DataDoc;
            this.TipoDoc = TipoDoc;
            this.TipoDocExternal = TipoDocExternal;
            this.Serie = Serie;
            this.NumDoc = NumDoc;
            this.Valor = Valor;
            this.ModoPag = ModoPag;
            this.Obs = Obs;
            this.CreatedOnExternal = CreatedOnExternal;
            this.ModifiedOnExternal = ModifiedOnExternal;
            this.IdAgenda = IdAgenda;
            this.IdEstornoGerado = "";
        }
        #endregion
        #region Métodos
        /// <summary>
        /// Uses TipoDocExternal, not TipoDoc. For example, TipoDocExternal "FR", Serie "A" and
        /// NumDoc 12 give "FR A/12". A null type or series formats as empty text.
        /// </summary>
        public String GetDescricaoDoc()
        {
            return string.Format("{0} {1}/{2}", this.TipoDocExternal, this.Serie, this.NumDoc);
        }
        #endregion

    }
}
