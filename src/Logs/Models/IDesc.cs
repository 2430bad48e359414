namespace Faturacao.Logs.Models
{
    /// <summary>
    /// Modelo de registo (log) com descrição legível.
    /// </summary>
    public interface IDesc
    {
        string GetDescricaoParaLog();
    }
}
