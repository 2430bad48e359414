/*
 * Maps one agenda billing line to the OrmLite table FATURACAO_LinhaAgenda in schema dbo and turns
 * it into a document line. Neither constructor fills the audit fields: OrmLiteSave.Save stamps
 * CreatedBy/CreatedOn on insert and ModifiedBy/ModifiedOn on update, and nothing here sets
 * DeletedBy, DeletedOn or Deleted. ConvertLinhaDocumento copies the billing fields and keeps a
 * reference back to this line.
 */
using System;
using Faturacao.ExternalServices.Domain;
using ServiceStack.DataAnnotations;
using ServiceStack.OrmLite;

namespace Faturacao.DBASE.Models.Agenda
{
    /// <summary>
    /// Linha da agenda de faturação de um aluno, vinda de uma linha de plano (LinhasPlano).
    /// Valor é o valor com desconto, PrSD o preço sem desconto. IDdoc e DescricaoDocumento
    /// identificam o documento emitido; IdDocNC e DescrNC a nota de crédito, quando NC.
    /// DescricaoDocumento e LinhaGuid ficam "" enquanto a linha não tem documento.
    /// </summary>
    [Schema("dbo")]
    [Alias("FATURACAO_LinhaAgenda")]
    public class LinhaAgenda : BaseModel
    {
        /// <summary>
        /// OrmLiteSave.Save finds this key by its PrimaryKey attribute. ID 0 inserts the row and
        /// receives the generated key; any other value updates the row with that ID.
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
        public int AgendaID { get; set; }
        public int IdPlano { get; set; }
        public int IdProduto { get; set; }
        public string NomeProd { get; set; }
        public string Descricao { get; set; }
        public string Referencia { get; set; }
        public int Iva { get; set; }
        public DateTime DataFaturacaoEsperada { get; set; }
        /// <summary>
        /// Valor and PrSD are stored independently; nothing in this class derives one from the
        /// other or from Desconto.
        /// </summary>
        public double Valor { get; set; }
        public int IdResponsavel { get; set; }
        public DateTime AplicavelAte { get; set; }
        public double Desconto { get; set; }
        public string IDdoc { get; set; }
        public double PrSD { get; set; }
        public double Quantidade { get; set; }
        public bool NC { get; set; }
        public double ValorNC { get; set; }
        public string IdDocNC { get; set; }
        public DateTime DataPrevNC { get; set; }
        public bool EmitirNC { get; set; }
        public string IdLinhaPlano { get; set; }
        public string DescrNC { get; set; }
        public double TxDescontoNC { get; set; }
        public bool Anulada { get; set; }
        public string Obs { get; set; }
        public string AnoEscolar { get; set; }
        public string Turma { get; set; }
        /// <summary>
        /// The column default and the parameterless constructor both give "", so rows inserted
        /// without a value and new objects agree. The full constructor assigns whatever is passed,
        /// null included.
        /// </summary>
        [Default(typeof(string), "")]
        public string LinhaGuid { get; set; }
        [Default(typeof(string), "")]
        public string DescricaoDocumento { get; set; }
        public string CodigoIva { get; set; }
        public double PrecoUnitario { get; set; }
        public bool QuantVariavel { get; set; }

        public LinhaAgenda()
        {
            LinhaGuid = "";
            DescricaoDocumento = "";
        }

        /// <summary>
        /// Sets every business field from its argument without calling the parameterless
        /// constructor. LinhaGuid and DescricaoDocumento are "" only if "" is passed, and the audit
        /// fields keep their defaults (CreatedOn is DateTime.MinValue) until saved.
        /// </summary>
        public LinhaAgenda(int ID, int AgendaID, int IdPlano, int IdProduto, string NomeProd, string Descricao, string Referencia, int Iva,
                           DateTime DataFaturacaoEsperada, double Valor, int IdResponsavel, DateTime AplicavelAte, double Desconto, string IDdoc,
                           double PrSD, double Quantidade, bool NC, double ValorNC, string IdDocNC, DateTime DataPrevNC, bool EmitirNC,
                           string IdLinhaPlano, string DescrNC, double TxDescontoNC, bool Anulada, string Obs, string AnoEscolar, string Turma,
                           string LinhaGuid, string DescricaoDocumento, string CodigoIva, double PrecoUnitario, bool QuantVariavel)
        {
            this.ID = ID;
            this.AgendaID = AgendaID;
            this.IdPlano = IdPlano;
            this.IdProduto = IdProduto;
            this.NomeProd = NomeProd;
            this.Descricao = Descricao;
            this.Referencia = Referencia;
            this.Iva = Iva;
            this.DataFaturacaoEsperada = DataFaturacaoEsperada;
            this.Valor = Valor;
            this.IdResponsavel = IdResponsavel;
            this.AplicavelAte = AplicavelAte;
            this.Desconto = Desconto;
            this.IDdoc = IDdoc;
            this.PrSD = PrSD;
            this.Quantidade = Quantidade;
            this.NC = NC;
            this.ValorNC = ValorNC;
            this.IdDocNC = IdDocNC;
            this.DataPrevNC = DataPrevNC;
            this.EmitirNC = EmitirNC;
            this.IdLinhaPlano = IdLinhaPlano;
            this.DescrNC = DescrNC;
            this.TxDescontoNC = TxDescontoNC;
            this.Anulada = Anulada;
            this.Obs = Obs;
            this.AnoEscolar = AnoEscolar;
            this.Turma = Turma;
            this.LinhaGuid = LinhaGuid;
            this.DescricaoDocumento = DescricaoDocumento;
            this.CodigoIva = CodigoIva;
            this.PrecoUnitario = PrecoUnitario;
            this.QuantVariavel = QuantVariavel;
        }

        /// <summary>
        /// Linha de documento com o valor (com desconto) desta linha e a referência do artigo dada.
        /// A descrição é a da linha, ou o nome do produto quando a linha não tem descrição.
        /// </summary>
        public LinhasDocumento ConvertLinhaDocumento(string referencia)
        {
            // Descricao falls back to NomeProd when empty or whitespace: Descricao "  " with
            // NomeProd "Propina" gives "Propina". The reference comes from the argument, not from
            // this line's Referencia field. Valor is copied, while PrSD and Desconto are not
            // passed on. RefLinhaAgenda holds this same object, so later changes to the line are
            // seen through the document line.
            return new LinhasDocumento()
            {
                Descricao = string.IsNullOrWhiteSpace(Descricao) ? NomeProd : Descricao,
                Referencia = referencia,
                CodigoIva = CodigoIva,
                Iva = Iva,
                Valor = Valor,
                Quantidade = Quantidade,
                PrecoUnitario = PrecoUnitario,
                QuantVariavel = QuantVariavel,
                RefLinhaAgenda = this
            };
        }
    }
}
