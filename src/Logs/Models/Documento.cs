namespace Faturacao.Logs.Models
{
    /// <summary>
    /// Registo sobre um documento (formato antigo, só lido); base dos registos de emissão e anulação.
    /// </summary>
    public class Documento : IDesc
    {
        public string IDUser { get; set; }
        public string IDDoc { get; set; }
        public string NumDoc { get; set; }
        public string TipoDoc { get; set; }
        public string Serie { get; set; }

        public Documento()
        {
        }

        protected string IdentificacaoDoc()
        {
            return TipoDoc + " " + Serie + "/" + NumDoc;
        }

        public virtual string GetDescricaoParaLog()
        {
            return "Documento " + IdentificacaoDoc();
        }
    }
}
