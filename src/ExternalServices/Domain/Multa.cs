namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Late-payment fine for delays from DiaDe to DiaAte days (DiaAte 0: no upper limit), either a
    /// percentage (Taxa, e.g. 5) or a fixed amount (Montante) when ByMontante.
    /// </summary>
    public class Multa
    {
        public int Id { get; set; }
        public int DiaDe { get; set; }
        public int DiaAte { get; set; }
        public decimal Taxa { get; set; }
        public decimal Montante { get; set; }
        public bool ByMontante { get; set; }

        public Multa()
        {
        }
    }
}
