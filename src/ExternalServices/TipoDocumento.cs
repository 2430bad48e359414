/*
 * Each document type maps to a short text code through its Description attribute.
 * Utils.GetEnumDescription reads that code, and Utils.GetEnumValueFromDescription matches it back
 * by exact, case-sensitive comparison.
 */
using System.ComponentModel;

namespace Faturacao.ExternalServices
{
    /// <summary>
    /// Document types of the application; the Description is the code kept in ConfigTipoDoc.CodTipoDoc.
    /// </summary>
    public enum TipoDocumento
    {
        /// <summary>
        /// Codes must stay unique. The reverse lookup returns the first value whose code matches,
        /// so a later value with the same code could never be found.
        /// </summary>
        [Description("FA")]
        Fatura,
        [Description("FR")]
        FaturaRecibo,
        [Description("FP")]
        FaturaProForma,
        [Description("NC")]
        NotaDeCredito,
        [Description("ND")]
        NotaDeDebito,
        [Description("RE")]
        Recibo,
        [Description("AUL")]
        AutoLiquidacao,
        [Description("FAC")]
        MovDebitoContaCorrenteFac,
        [Description("RGC")]
        MovCreditoContaCorrenteRGC,
        [Description("NPC")]
        PagamentoAClientes,
        [Description("REC")]
        RecebimentoClientes2,
        [Description("RAD")]
        RegularizacaoDeAdiantamentos,
        [Description("DV")]
        DevolucaoDinheiro
    }
}
