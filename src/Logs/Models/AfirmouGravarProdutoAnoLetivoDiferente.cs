namespace Faturacao.Logs.Models
{
    /// <summary>
    /// O utilizador confirmou gravar um produto com data fora do ano letivo da agenda.
    /// </summary>
    public class AfirmouGravarProdutoAnoLetivoDiferente : IDesc
    {
        public string IDUser { get; set; }
        public string Descricao { get; set; }
        public int IdTabela { get; set; }
        public string Tipo { get; set; }

        public string GetDescricaoParaLog()
        {
            return "Gravou produto fora do ano letivo (" + Tipo + " " + IdTabela + "): " + Descricao;
        }
    }
}
