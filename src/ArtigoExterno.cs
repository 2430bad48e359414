/*
 * Holds one article's data as a flat object: description, reference, price, VAT code, rate and
 * text, unit, family, and status flags. It can be built empty, from every value in order, or by
 * copying an Artigos instance. Both Clone methods build the new object through the positional
 * constructor.
 */
using System;
using ServiceStack.Text;

namespace Faturacao
{
    public class ArtigoExterno
    {
        public int Id { get; set; }
        public String Descricao { get; set; }
        public String MotivoIsencao { get; set; }
        public String IvaTexto { get; set; }

        public int Iva { get; set; }
        public String Referencia { get; set; }
        public double Preco { get; set; }
        public String Unidade { get; set; }
        public bool IvaIncluido { get; set; }
        public bool EmUso { get; set; }

        public string Familia { get; set; }
        public string SubFamilia { get; set; }
        public bool Anulado { get; set; }
        public string CodIva { get; set; }
        public double TaxaIva { get; set; }
        /// <summary>
        /// Strings start blank rather than null, and IvaIncluido starts true. Familia and
        /// SubFamilia are not set here, so they stay null.
        /// </summary>
        public ArtigoExterno()
        {
            Descricao = "";
            MotivoIsencao = "";
            IvaTexto = "";
            Referencia = "";
            Unidade = "";
            IvaIncluido = true;
            CodIva = "";
        }
        /// <summary>
        /// IvaTexto is not a parameter; it is rebuilt from Iva, so Iva 23 gives "23". Any other
        /// text held in IvaTexto is lost when an object passes through here.
        /// </summary>
        public ArtigoExterno(int IdProduto, String Descricao, String Referencia, double Preco, int Iva,  String MotivoIse, String Unidade, bool IvaIncluido,bool EmUso,string familia,string subFamilia, bool Anulado, string CodIva, double TaxaIva)
        {
            this.Id = IdProduto;
            this.Descricao = Descricao;
        
            this.Referencia = Referencia;
            this.Preco = Preco;        
            this.Iva = Iva;
            this.IvaTexto = Iva.ToString();
            this.MotivoIsencao = MotivoIse;
            this.Unidade = Unidade;
            this.IvaIncluido = IvaIncluido;
            this.EmUso = EmUso;
            this.Familia = familia;
            this.SubFamilia = subFamilia;
            this.Anulado = Anulado;
            this.CodIva = CodIva;
            this.TaxaIva = TaxaIva;
        }

        /// <summary>
        /// Copies IvaTexto from the source as it stands, but sets EmUso to false whatever the
        /// source holds.
        /// </summary>
        public ArtigoExterno(Artigos _artigo)
        {
            Id = _artigo.Id;
           
            
               Descricao = _artigo.Descricao;
               Referencia = _artigo.Referencia;
               Preco = _artigo.Preco;
               Iva = _artigo.Iva;
               IvaTexto = _artigo.IvaTexto;
               MotivoIsencao = _artigo.MotivoIsencao;
               Unidade = _artigo.Unidade;
               IvaIncluido = _artigo.IvaIncluido;
               EmUso = false;
               SubFamilia = _artigo.SubFamilia;
               Familia = _artigo.Familia;
               Anulado = _artigo.Anulado;
                CodIva = _artigo.CodIva;
                TaxaIva = _artigo.TaxaIva;
           
        }

        

        /// <summary>
        /// Because the copy goes through the positional constructor, its IvaTexto is regenerated
        /// from Iva rather than copied.
        /// </summary>
        public ArtigoExterno Clone()
        {
            return new ArtigoExterno(this.Id,this.Descricao, this.Referencia, this.Preco, this.Iva, this.MotivoIsencao, this.Unidade, this.IvaIncluido,this.EmUso, this.Familia, this.SubFamilia, this.Anulado,this.CodIva, this.TaxaIva);
        }
        /// <summary>
        /// Makes the same copy as the instance Clone, taking the article as an argument.
        /// </summary>
        public static ArtigoExterno Clone(ArtigoExterno Artigo)
        {
            return new ArtigoExterno(Artigo.Id, Artigo.Descricao, Artigo.Referencia, Artigo.Preco, Artigo.Iva, Artigo.MotivoIsencao, Artigo.Unidade, Artigo.IvaIncluido,Artigo.EmUso, Artigo.Familia, Artigo.SubFamilia, Artigo.Anulado,Artigo.CodIva, Artigo.TaxaIva);
        }
    }
}
