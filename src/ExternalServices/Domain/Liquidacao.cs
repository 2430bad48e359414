/*
 * Header of a receipt as the back office lists it, with entity, amount, payment mode, notes and
 * the dates of entry and update.
 */
using System;

namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Header of a receipt as the back office lists it.
    /// </summary>
    public class Liquidacao
    {
        public string IdRecibo { get; set; }
        public string TipoDoc { get; set; }
        public string Serie { get; set; }
        public int NumDoc { get; set; }
        public DateTime DataDoc { get; set; }
        public string Entidade { get; set; }
        public string NomeCli { get; set; }
        public string NIF { get; set; }
        public double Valor { get; set; }
        public string ModoPag { get; set; }
        public string Obs { get; set; }
        /// <summary>
        /// Both dates are non-nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime DataIntro { get; set; }
        public DateTime DataAtualizacao { get; set; }

        public Liquidacao()
        {
        }
    }
}
