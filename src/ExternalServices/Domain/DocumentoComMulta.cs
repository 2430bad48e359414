/*
 * Carries one student's document that has outstanding debt, with its late-payment data: identity
 * fields, debt amounts, days overdue, fine value, rate and type, pending lines and a selection
 * flag. Nothing in the class derives one field from another.
 */
using System;
using System.Collections.Generic;

namespace Faturacao.ExternalServices.Domain
{
    public class DocumentoComMulta 
    {
        public string Nif { get; set; }
        public int NumProcesso{ get; set; }
        public int IdAluno { get; set; }
        public string Nome { get; set; }
        public string IdDoc { get; set; } 
        public string Doc { get; set; }
        public double ValorTotalDivida { get; set; }
        public double ValorEmDivida { get; set; }
        public DateTime DataDoc { get; set; }
        public int DiasAtraso { get; set; }
        public double ValorMulta { get; set; }
        public string DescricaoParaRecibo { get; set; }
        public bool TemMultaPendente { get; set; }  
        public string AnoCurricular { get; set; }
        public string Turma { get; set; }
        /// <summary>
        /// This is a decimal, while the money amounts above are double, so arithmetic mixing them
        /// needs an explicit conversion.
        /// </summary>
        public decimal PerMulta { get; set; }
        public string TipoMulta { get; set; }
        public List<LinhaPendentes> LinhasPendentes { get; set; }
        public bool selec { get; set; }

    }
}
