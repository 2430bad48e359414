using System;

namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// A document series of the back office with the period it covers.
    /// </summary>
    public class SeriesDocs
    {
        public string TipoDoc { get; set; }
        public string Serie { get; set; }
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }

        public SeriesDocs()
        {
        }
    }
}
