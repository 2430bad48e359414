/*
 * Log of a payment plan applied to students. It is described by the plan id and the
 * comma-separated student ids.
 */
using System.Collections.Generic;

namespace Faturacao.Logs.Models
{
    public class AplicarPlano : IDesc
    {
        public string IDUser { get; set; }
        public int IDPlano { get; set; }
        public List<int> IdsAlunos { get; set; }

        public AplicarPlano()
        {
            // A new instance starts with an empty list, so "Plano 5 aplicado aos alunos " is a
            // valid text.
            this.IdsAlunos = new List<int>();
        }

        public string GetDescricaoParaLog()
        {
            return "Plano " + IDPlano + " aplicado aos alunos " + string.Join(", ", IdsAlunos);
        }
    }
}
