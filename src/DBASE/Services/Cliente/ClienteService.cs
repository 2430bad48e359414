using System.Collections.Generic;
using System.Linq;
using Faturacao.DBASE.Models.Cliente;
using ServiceStack.OrmLite;

namespace Faturacao.DBASE.Services.Cliente
{
    /// <summary>
    /// Ligação aluno -> código de cliente no serviço externo (tabela FATURACAO_AlunoCliente).
    /// Origem é gravada como utilizador da alteração.
    /// </summary>
    public class ClienteService : BaseService
    {
        /// <summary>
        /// null quando o aluno não tem cliente.
        /// </summary>
        public AlunoCliente GetClienteIdAluno(int IdAluno)
        {
            using (var db = DBFactory.Open())
            {
                return db.Select<AlunoCliente>(x => x.IdAluno == IdAluno && !x.Deleted).FirstOrDefault();
            }
        }

        public AlunoCliente SaveClienteAluno(AlunoCliente Cliente, string Origem)
        {
            return Save(Cliente, Origem);
        }

        /// <summary>
        /// Muda o código do cliente do aluno; cria a ligação quando o aluno ainda não a tem.
        /// </summary>
        public AlunoCliente AtualizaCodigoClienteAluno(int IdAluno, string Codigo, string Origem)
        {
            var Cliente = GetClienteIdAluno(IdAluno) ?? new AlunoCliente(0, IdAluno, Codigo);
            Cliente.Codigo = Codigo;
            return Save(Cliente, Origem);
        }

        /// <summary>
        /// IdAluno -> cliente, só dos alunos que têm cliente.
        /// </summary>
        public Dictionary<int, AlunoCliente> GetDicIdAlunoCliente(List<int> IdsAluno)
        {
            var Res = new Dictionary<int, AlunoCliente>();
            using (var db = DBFactory.Open())
            {
                foreach (var C in db.Select<AlunoCliente>(x => IdsAluno.Contains(x.IdAluno) && !x.Deleted))
                {
                    if (!Res.ContainsKey(C.IdAluno))
                        Res.Add(C.IdAluno, C);
                }
            }
            return Res;
        }
    }
}
