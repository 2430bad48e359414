using System;

namespace Faturacao
{
    /// <summary>
    /// Ficheiro SEPA (pain.008) gerado para uma remessa bancária.
    /// </summary>
    public class FicheiroSEPA
    {
        public int Id { get; set; }
        public string NomeFicheiro { get; set; }
        public string PathFile { get; set; }
        public DateTime DataCriacao { get; set; }
        public string MsgId { get; set; }

        public FicheiroSEPA()
        {
            this.NomeFicheiro = "";
            this.PathFile = "";
            this.MsgId = "";
        }

        public FicheiroSEPA(int Id, string NomeFicheiro, DateTime DataCriacao, string PathFile)
        {
            this.Id = Id;
            this.NomeFicheiro = NomeFicheiro;
            this.DataCriacao = DataCriacao;
            this.PathFile = PathFile;
            this.MsgId = "";
        }

        /// <summary>
        /// Identificador SEPA da mensagem: data de criação até aos milissegundos e o Id, p.ex. "20240101093000123-15" (máx. 28 caracteres)
        /// </summary>
        public void SetMsgId()
        {
            this.MsgId = DataCriacao.ToString("yyyyMMddHHmmssfff") + "-" + Id.ToString();
        }
    }
}
