/*
 * Holds one revenue line for a reference: description, entity code, taxpayer number, and the
 * original, received and pending amounts.
 */
using System;

namespace Faturacao.ExternalServices.Domain
{
    public class EstatReceitas
    {

        public String Referencia { get; set; }
        public String Descricao { get; set; }
        public Double ValorOrig { get; set; }
        public Double ValorRecebido { get; set; }
        public Double ValorPendente { get; set; }
        public String NumContribuinte { get; set; }
        public String Entidade { get; set; }
        

        /// <summary>
        /// Strings start empty and amounts start at zero, so a default instance has no null fields.
        /// </summary>
        public EstatReceitas()
        {
            this.Referencia = "";
            this.Descricao = "";
            this.ValorOrig = 0;
            this.ValorRecebido = 0;
            this.ValorPendente = 0;
            this.NumContribuinte = "";
            this.Entidade = "";
        }

        /// <summary>
        /// Parameter order differs from property order. The entity code comes third and the NIF
        /// fourth, both ahead of the amounts. The pending amount is stored as passed and is not
        /// computed from the other two amounts.
        /// </summary>
        public EstatReceitas(String Referencia, String Descricao, String CodEntidade, String NIF, double ValorOrig, double ValorRecebido, double ValorPendente)
        {
            this.Referencia = Referencia;
            this.Descricao = Descricao;
            this.ValorOrig = ValorOrig;
            this.ValorRecebido = ValorRecebido;
            this.ValorPendente = ValorPendente;
            this.NumContribuinte = NIF;
            this.Entidade = CodEntidade;
        }
    }
}
