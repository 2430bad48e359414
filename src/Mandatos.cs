using System;

namespace Faturacao
{
    /// <summary>
    /// Mandato de débito direto (SEPA) de um cliente.
    /// </summary>
    public class Mandatos
    {
        public int Id { get; set; }
        public string NIF { get; set; }
        public string NomeCliente { get; set; }
        public string IBAN { get; set; }
        public string BIC { get; set; }
        public string EstadoEnvio { get; set; }
        public string TipoCobranca { get; set; }
        public bool AutorizacaoAtiva { get; set; }
        public DateTime DataAutorizacao { get; set; }

        public Mandatos()
        {
            this.NIF = "";
            this.NomeCliente = "";
            this.IBAN = "";
            this.BIC = "";
            this.EstadoEnvio = "";
            this.TipoCobranca = "";
        }

        /// <summary>
        /// Nº do mandato (referência da autorização): o Id com 10 dígitos; "" enquanto o mandato não foi gravado
        /// </summary>
        public string GetMandatoStr()
        {
            if (Id <= 0)
            {
                return "";
            }

            return Id.ToString("D10");
        }
    }
}
