/*
 * A log entry. Its constructor stamps Data with the local time of construction and sets the ID and
 * user key to zero.
 */
using System;

namespace Faturacao.ExternalServices.Domain
{
    public class FacLog
    {
        public int Id { get; set; }
        public String log { get; set; }
        public DateTime Data { get; set; }
        public int FKUtilizador { get; set; }

        public FacLog()
        {
            Id = 0;
            log = "";
            Data = DateTime.Now;
            FKUtilizador = 0;
        }
    }
}
