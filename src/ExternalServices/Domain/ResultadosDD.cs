/*
 * Holds one result line made of strings: group, header, batch and per-document codes with their
 * messages, the debtor's name, IBAN and BIC. It also holds the time of the report. Every value
 * except DataHoraReport is kept as text, including totals and DataCobranca, so callers must parse
 * them.
 */
using System;

namespace Faturacao.ExternalServices.Domain
{
    public class ResultadosDD
    {
        #region Propriedades

        public String CreDtTm { get; set; }
        public String GrpMsgId { get; set; }

        public String GrpNumeroTansacoes { get; set; }
        public String GrpTotal { get; set; }

        public String CodigoCabecalho { get; set; }
        public String DescricaoCodigoCabecalho { get; set; }
        public String CodigoLotePagamento { get; set; }
        public String DescricaoCodigoLotePagamento { get; set; }
        public String ReferenciaDoc { get; set; }
        public String CodigoMensagemServico { get; set; }
        public String MensagemCodigoMensagemServico { get; set; }
        public String CodigoMotivoReversao { get; set; }
        public String MensagemCodigoMotivoReversao { get; set; }
        public String TotalLotePagto { get; set; }
        public String DataCobranca { get; set; }
        public String TipoCobranca { get; set; }
        public String Mandato { get; set; }
        public String NomeDevedor { get; set; }
        public String IBANDev { get; set; }
        public String BICDev { get; set; }

        public DateTime DataHoraReport { get; set; }

        #endregion
        #region Construtores
        /// <summary>
        /// Leaves every string null and DataHoraReport at DateTime.MinValue until set.
        /// </summary>
        public ResultadosDD()
        {
        }
        #endregion

    }
}
