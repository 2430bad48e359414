using System.Collections.Generic;
using Faturacao.ExternalServices.Domain;

namespace Faturacao
{
    /// <summary>
    /// Plano de pagamento: as suas linhas e, por tipo de documento, a série a usar em vez da série por defeito.
    /// </summary>
    public class PlanoPagamento
    {
        public int Id { get; set; }
        public List<LinhasPlano> Linhas { get; set; }
        public List<DocSerie> SeriesTipoDoc { get; set; }

        public PlanoPagamento()
        {
            this.Linhas = new List<LinhasPlano>();
            this.SeriesTipoDoc = new List<DocSerie>();
        }

        /// <summary>
        /// Série do plano para o tipo de documento; a série por defeito quando o plano não tem uma
        /// </summary>
        public string EscolheSeriePlano(string tipoDocumento, string seriePorDefeito)
        {
            DocSerie SeriePlano = SeriesTipoDoc.Find(x => x.TipoDoc == tipoDocumento && !string.IsNullOrWhiteSpace(x.Serie));
            if (SeriePlano == null)
            {
                return seriePorDefeito;
            }

            return SeriePlano.Serie;
        }
    }
}
