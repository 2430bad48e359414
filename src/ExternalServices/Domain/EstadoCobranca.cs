/*
 * Holds the status of one collection under a mandate: the collection date, its state, and a
 * reversal code and description. The only constructor takes all five values, so every instance is
 * built fully filled.
 */
using System;

namespace Faturacao.ExternalServices.Domain
{
    public class EstadoCobranca
    {
        public string Mandato { get; set; }
        public DateTime DataCobranca { get; set; }
        public string EstadoTipoCobranca { get; set; }
        public string CodigoReversao { get; set; }
        public string DescricaoReversao { get; set; }


        public EstadoCobranca(string NumMandato, DateTime DataCobranca, string EstadoTipoCobranca, string CodRever, string DescriRever )
        {
            this.Mandato = NumMandato;
            this.DataCobranca = DataCobranca;
            this.EstadoTipoCobranca = EstadoTipoCobranca;
            this.CodigoReversao= CodRever;
            this.DescricaoReversao = DescriRever;
        }

        


    }
}
