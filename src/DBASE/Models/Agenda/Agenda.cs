/*
 * Maps one agenda row of the FATURACAO_Agenda table in schema dbo, with audit fields, a Deleted
 * flag, AnoLetivo, NIF and IdAluno. Both constructors give each instance a fresh GUID string as
 * ConcurrencyToken. VerificaAlterouNifAlunoComDocumentos compares a given NIF with the stored one,
 * but only once documents exist.
 */
using System;
using SisoDb;
using ServiceStack.DataAnnotations;
using ServiceStack.OrmLite;

namespace Faturacao.DBASE.Models.Agenda
{
    [Schema("dbo")]
    [Alias("FATURACAO_Agenda")]
    public class Agenda : BaseModel
    {
        [AutoIncrement]
        [PrimaryKey]
        public int ID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string DeletedBy { get; set; }
        public DateTime? DeletedOn { get; set; }
        public bool Deleted { get; set; }
        public int AnoLetivo { get; set; }
        public string NIF { get; set; }
        public int IdAluno { get; set; }
        public string ConcurrencyToken { get; set; }

        public Agenda()
            : base()
        {
            // A new GUID per instance means no two freshly built agendas share a token.
            this.ConcurrencyToken = Guid.NewGuid().ToString();
        }

        public Agenda(int ID, int AnoLetivo, int IdAluno, string NIF)
            : base()
        {
            this.ID = ID;
            this.AnoLetivo = AnoLetivo;
            this.NIF = NIF;
            this.IdAluno = IdAluno;
            this.ConcurrencyToken = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Returns true only when TemDocumentos is set and Nif differs from the stored NIF;
        /// CnnIdent is not read. For example, stored "123", given "456": true with documents, false
        /// without.
        /// </summary>
        public bool VerificaAlterouNifAlunoComDocumentos(string Nif, string CnnIdent, bool TemDocumentos)
        {
            if (!TemDocumentos)
                return false;
            if (this.NIF != Nif)
                return true;
            else
                return false;
        }
    }
}
