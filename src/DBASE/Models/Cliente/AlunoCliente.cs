/*
 * Maps a row of the FATURACAO_AlunoCliente table in the dbo schema through ServiceStack OrmLite
 * attributes. Each row ties a student id to a code and keeps creation, change and deletion audit
 * fields.
 */
using ServiceStack.DataAnnotations;
using ServiceStack.OrmLite;
using System;

namespace Faturacao.DBASE.Models.Cliente
{
    [Schema("dbo")]
    [Alias("FATURACAO_AlunoCliente")]
    public class AlunoCliente:BaseModel
    {
        /// <summary>
        /// The database assigns ID on insert, so a new row can leave it at zero.
        /// </summary>
        [AutoIncrement]
        [PrimaryKey]
        public int ID { get; set; }
        public string CreatedBy
        {
            get;
            set;
        }

        public DateTime CreatedOn
        {
            get;
            set;
        }

        public string ModifiedBy
        {
            get;
            set;
        }

        public DateTime? ModifiedOn
        {
            get;
            set;
        }

        public string DeletedBy
        {
            get;
            set;
        }

        public DateTime? DeletedOn
        {
            get;
            set;
        }

        public bool Deleted
        {
            get;
            set;
        }

        public string Codigo
        {
            get;
            set;
        }

        public int IdAluno
        {
            get;
            set;
        }

        public AlunoCliente() { }
        /// <summary>
        /// Fills only the key, student id and code. CreatedOn stays DateTime.MinValue and Deleted
        /// stays false until the caller sets them.
        /// </summary>
        public AlunoCliente(
            int ID,
            int IdAluno,
            string Codigo
            
            )
        {
            this.ID = ID;
            this.Codigo = Codigo;
            this.IdAluno = IdAluno;
        }


    }
}
