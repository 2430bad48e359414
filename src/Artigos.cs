/*
 * Holds a sales item with its price, VAT data, family and subfamily. It can be copied from another
 * item or from an external item, and both copies go through the one full constructor.
 */
using Faturacao.ExternalServices;
using SisoDb;


namespace Faturacao
{
    public class Artigos
    {
        public int Id { get; set; }
        public string Descricao { get; set; }
        public string MotivoIsencao { get; set; }
        public string IvaTexto { get; set; }
        public int Iva { get; set; }
        public string Referencia { get; set; }
        public double Preco { get; set; }
        public string Unidade { get; set; }
        public bool IvaIncluido { get; set; }
        public string Familia { get; set; }
        public string SubFamilia { get; set; }
        public bool Anulado { get; set; }
        public string CodIva { get; set; }
        public double TaxaIva { get; set; }

        public Artigos()
        {
            // Strings start empty rather than null and IvaIncluido starts true, so a new item
            // treats its price as VAT-inclusive; numeric fields stay 0.
            this.Descricao = "";
            this.MotivoIsencao = "";
            this.IvaTexto = "";
            this.Referencia = "";
            this.Unidade = "";
            this.IvaIncluido = true;
            this.Familia = "";
            this.SubFamilia = "";
            this.CodIva = "";

        }

        public Artigos(int IdProduto, string Descricao, string Referencia, double Preco, int Iva,
            string MotivoIse, string Unidade, bool IvaIncluido, string familia, string subfamilia, bool Anulado, string CodIva, double TaxaIva)
        {
            this.Id = IdProduto;
            this.Descricao = Descricao;
            this.Referencia = Referencia;
            this.Preco = Preco;
            this.Iva = Iva;
            // IvaTexto is derived from Iva only at construction, for example Iva 23 gives "23";
            // setting Iva later does not update it.
            this.IvaTexto = Iva.ToString();
            this.MotivoIsencao = MotivoIse;
            this.Unidade = Unidade;
            this.IvaIncluido = IvaIncluido;
            this.Familia = familia;
            this.SubFamilia = subfamilia;
            this.Anulado = Anulado;
            this.CodIva = CodIva;
            this.TaxaIva = TaxaIva;
        }
        public Artigos Clone()
        {
            // Builds a separate object with the same values, so changing the copy does not alter
            // the original.
            return new Artigos(this.Id, this.Descricao, this.Referencia, this.Preco, this.Iva, this.MotivoIsencao, this.Unidade, this.IvaIncluido, this.Familia, this.SubFamilia, this.Anulado, this.CodIva, this.TaxaIva);
        }
        /// <summary>
        /// Copies an external item into a local one.
        /// </summary>
        public static Artigos Clone(ArtigoExterno Artigo)
        {
            // IvaTexto comes from the external Iva through the constructor, and a null argument
            // raises NullReferenceException.
            return new Artigos(Artigo.Id, Artigo.Descricao, Artigo.Referencia, Artigo.Preco, Artigo.Iva, Artigo.MotivoIsencao, Artigo.Unidade, Artigo.IvaIncluido, Artigo.Familia, Artigo.SubFamilia, Artigo.Anulado, Artigo.CodIva, Artigo.TaxaIva);
        }
    }
}
