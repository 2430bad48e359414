using System;

namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Date of the latest document of a series, as the back office gives it.
    /// </summary>
    public class DataUltimoDocumento
    {
        public string TipoDoc { get; set; }
        public string Serie { get; set; }
        public DateTime DataDoc { get; set; }

        public DataUltimoDocumento()
        {
        }
    }
}
