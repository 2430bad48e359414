/*
 * Row of the general log listing. It copies a stored LogFat's date, creation date, creation user,
 * user id, class name and menu, and takes its description as already built text.
 */
using System;
using Faturacao.DBASE.Models;

namespace Faturacao.Logs.Models
{
    /// <summary>
    /// Linha da listagem geral de registos: dados do registo e a sua descrição.
    /// </summary>
    public class LogGeral
    {
        public DateTime Data { get; set; }
        public DateTime CreatedOn { get; set; }
        public string IDUtilizador { get; set; }
        public string CreatedBy { get; set; }
        public string ClassName { get; set; }
        public string FromMenu { get; set; }
        public string Descricao { get; set; }

        /// <summary>
        /// Leaves every field at its default value.
        /// </summary>
        public LogGeral()
        {
        }

        /// <summary>
        /// The description comes from the caller; nothing in this constructor reads one from the
        /// LogFat.
        /// </summary>
        public LogGeral(LogFat log, string descricao)
        {
            this.Data = log.Data;
            this.CreatedOn = log.CreatedOn;
            this.IDUtilizador = log.IDUtilizador;
            this.CreatedBy = log.CreatedBy;
            this.ClassName = log.ClassName;
            this.FromMenu = log.FromMenu;
            this.Descricao = descricao;
        }
    }
}
