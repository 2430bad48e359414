namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Billing functions a staff member may be allowed to use.
    /// </summary>
    public enum TipoFuncionalidade
    {
        EmitirDocumentos,
        EmitirRecibos,
        AnularDocumentos,
        ConfigurarFaturacao
    }
}
