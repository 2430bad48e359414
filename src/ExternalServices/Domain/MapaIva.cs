using System;

namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// One row of the back office's VAT report.
    /// </summary>
    public class MapaIva
    {
        public String CodIva { get; set; }
        public Double Taxa { get; set; }
        public Double Incidencia { get; set; }
        public Double ValorIva { get; set; }

        public MapaIva()
        {
        }
    }
}
