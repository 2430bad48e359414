using System;
using ServiceStack.DataAnnotations;

namespace Faturacao.DBASE.Models
{
    /// <summary>
    /// Registo de uma ação: o modelo do log serializado em DataMember e o nome da sua classe em ClassName.
    /// </summary>
    public class LogFat : BaseModel
    {
        [AutoIncrement]
        [PrimaryKey]
        public int ID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string DataMember { get; set; }
        public string ClassName { get; set; }
        public string IDUtilizador { get; set; }
        public DateTime Data { get; set; }
        public string ActionDetailsDescription { get; set; }
        public string FromMenu { get; set; }
    }
}
