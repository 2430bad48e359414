/*
 * Holds one row of a revenue statistic split by teaching level: seven amount columns, a total, a
 * pending value and a flag. AtualizaTotalGeral derives the total from the seven columns.
 * SomaColunasEstatisticasReceitas builds a totals row by summing each column over a list and then
 * recomputing the total; the reference, description, flag and pending value of that row are left
 * as they were.
 */
using System.Collections.Generic;
using System.Linq;

namespace Faturacao.ExternalServices.Domain
{
    public class EstatReceitasTipoEnsino
    {

        public string Referencia { get; set; }
        public string Descricao { get; set; }
        public decimal TotalGeral { get; set; }

        public decimal Infantis { get; set; }
        public decimal Ciclo1 { get; set; }
        public decimal Ciclo2 { get; set; }
        public decimal Ciclo3 { get; set; }
        public decimal Secundario { get; set; }
        public decimal Recorrente { get; set; }




        public decimal Outros { get;  set; }
        public bool LinhaPagPorConta { get; set; }

        public decimal ValorPendente { get; set; }



        public EstatReceitasTipoEnsino()
        {
            Referencia = "";
            Descricao = "";
        }

        public EstatReceitasTipoEnsino(string Referencia, string Descr, decimal TotalGeral, decimal Infantis, decimal Ciclo1, decimal Ciclo2, decimal Ciclo3, decimal Secund, decimal Recorrente, decimal Outros,
            bool LinhaPagPorConta, decimal ValorPendente)
        {
            this.Referencia = Referencia;
            this.Descricao = Descr;
            this.TotalGeral = TotalGeral;
            this.Infantis = Infantis;
            this.Ciclo1 = Ciclo1;
            this.Ciclo2 = Ciclo2;
            this.Ciclo3 = Ciclo3;
            this.Secundario = Secund;
            this.Recorrente = Recorrente;
            this.Outros = Outros;
            this.LinhaPagPorConta = LinhaPagPorConta;
            this.ValorPendente = ValorPendente; 
        }

        /// <summary>
        /// ValorPendente is not part of the total. For example, Infantis 10, Ciclo1 5 and the rest
        /// 0 give 15.
        /// </summary>
        public void AtualizaTotalGeral()
        {
            TotalGeral = Infantis + Ciclo1 + Ciclo2 + Ciclo3 + Secundario + Recorrente + Outros;
        }

        /// <summary>
        /// Overwrites Reg's columns in place, so an empty list sets them all to 0 and the total to
        /// 0. If Reg is itself in Lista, its old values count in the sums.
        /// </summary>
        static public void SomaColunasEstatisticasReceitas(ref EstatReceitasTipoEnsino Reg, List<EstatReceitasTipoEnsino> Lista)
        {
            Reg.Infantis = Lista.Sum(x => x.Infantis);
            Reg.Ciclo1 = Lista.Sum(x => x.Ciclo1);
            Reg.Ciclo2 = Lista.Sum(x => x.Ciclo2);
            Reg.Ciclo3 = Lista.Sum(x => x.Ciclo3);
            Reg.Secundario = Lista.Sum(x => x.Secundario);
            Reg.Recorrente = Lista.Sum(x => x.Recorrente);
            Reg.Outros = Lista.Sum(x => x.Outros);
            Reg.AtualizaTotalGeral();

        }



    }
}
