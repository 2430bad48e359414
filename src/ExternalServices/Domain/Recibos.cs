/*
 * A receipt header with its lines and a total that GetTotal recalculates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Faturacao.ExternalServices.Domain
{
    public class Recibos
    {
        public string Id { get; set; }
        public string DescricaoDoc { get; set; }
        public DateTime DataDoc { get; set; }
        public double Total { get; set; }
        public string NifEntidade { get; set; }
        public List<LinhaRecibo> Linhas { get; set; }

        public string Serie { get; set; }
        public int Numero { get; set; }
        public string TipoDoc { get; set; }
        /// <summary>
        /// Sums Valor over Linhas, stores the result in Total and returns it. With Linhas null it
        /// returns 0 and leaves Total unchanged; an empty list sets Total to 0.
        /// </summary>
        public double GetTotal()
        {

            if (this.Linhas == null)
            {
                return 0;
            }
                
            this.Total = this.Linhas.Sum(x => x.Valor);
            return this.Total;
        }
        public Recibos() { }


    }
}
