/*
 * Groups settings used when printing: identifying texts, two decimal percentage values, a double
 * rate, a Via count, paper-size and logo flags, and an IBAN.
 */
namespace Faturacao.ExternalServices.Domain
{
    public class ParametroImpressao
    {
        public string Id { get; set; }
        public string Entidade { get; set; }
        public string Referencia { get; set; }
        /// <summary>
        /// Both percentages are decimal while TaxaEuroMetical is a double, so mixing them in
        /// arithmetic needs an explicit cast.
        /// </summary>
        public decimal PercentOnzeVinte { get; set; }
        public decimal PercentVinteUmMais { get; set; }
        public double TaxaEuroMetical { get; set; }
        public int Via { get; set; }
        public bool A5 { get; set; }
        public bool ComLogotipo { get; set; }
        public string IBAN { get; set; }

        /// <summary>
        /// Strings start empty rather than null, numbers start at zero and flags start false,
        /// except Via, which starts at 1.
        /// </summary>
        public ParametroImpressao()
        {
            Id = "";
            Entidade = "";
            Referencia = "";
            PercentOnzeVinte = 0;
            PercentVinteUmMais = 0;
            TaxaEuroMetical = 0;
            Via = 1;
            A5 = false;
            ComLogotipo = false;
            IBAN = "";
            
        }
        /// <summary>
        /// Sets every field straight from its argument with no checks, so nulls and a Via of zero
        /// are kept as given.
        /// </summary>
        public ParametroImpressao(
            string Id,
            string Entidade,
            string Referencia,
            decimal PercentOnzeVinte,
            decimal PercentVinteUmMais,
            double TaxaEuroMetical,
            int Via,
            bool A5,
            bool ComLogotipo,
            string IBAN
            )
        {
            this.Id = Id;
            this.Entidade = Entidade;
            this.Referencia = Referencia;
            this.PercentOnzeVinte = PercentOnzeVinte;
            this.PercentVinteUmMais = PercentVinteUmMais;
            this.TaxaEuroMetical = TaxaEuroMetical;
            this.Via = Via;
            this.A5 = A5;
            this.ComLogotipo = ComLogotipo;
            this.IBAN = IBAN;
        }


    }
}
