using System.Collections.Generic;
using Faturacao.DBASE.Models.Agenda;

namespace Faturacao.Services
{
    /// <summary>
    /// Grupo de linhas de agenda do mesmo plano, produto e data prevista de faturação.
    /// </summary>
    public class LinhaAgendaAgrupada
    {
        public LinhaAgenda LinhaPrincipal { get; set; }
        public List<LinhaAgenda> Linhas { get; set; }
        public bool SaoNotasDeCredito { get; set; }

        public LinhaAgendaAgrupada()
        {
        }
    }
}
