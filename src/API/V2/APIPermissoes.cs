/*
 * Reads, saves and clears staff permissions stored as PermissaoFuncionario documents, each method
 * in its own short session from DAL.DB. SaveAll keys each permission by the pair FK_Func and
 * Funcionalidade: a pair already stored is updated under the stored Id, and a new pair is
 * inserted.
 */
using System.Collections.Generic;
using Faturacao.ExternalServices.Domain;

namespace Faturacao.API.V2
{
    /// <summary>
    /// Guarda as permissões dos funcionários, uma por funcionário e funcionalidade.
    /// </summary>
    public class APIPermissoes : API
    {
        public APIPermissoes(string identCnn) : base(identCnn)
        {
        }

        public List<PermissaoFuncionario> Get()
        {
            using (var session = DAL.DB.GetSession())
            {
                return session.Query<PermissaoFuncionario>().ToList();
            }
        }

        public List<PermissaoFuncionario> Get(int fkFuncionario)
        {
            using (var session = DAL.DB.GetSession())
            {
                return session.Query<PermissaoFuncionario>().Where(x => x.FK_Func == fkFuncionario).ToList();
            }
        }

        /// <summary>
        /// Grava cada permissão sobre a já guardada para o mesmo funcionário e funcionalidade, ou insere-a. Devolve a lista recebida.
        /// </summary>
        public List<PermissaoFuncionario> SaveAll(List<PermissaoFuncionario> permissoes)
        {
            using (var session = DAL.DB.GetSession())
            {
                // All stored permissions are loaded once, so each lookup in the loop runs in
                // memory rather than as a query per item.
                var Guardadas = session.Query<PermissaoFuncionario>().ToList();
                foreach (var permissao in permissoes)
                {
                    var Guardada = Guardadas.Find(x => x.FK_Func == permissao.FK_Func && x.Funcionalidade == permissao.Funcionalidade);
                    if (Guardada != null)
                    {
                        // Copying the stored Id makes Update overwrite that document instead of
                        // adding a second one for the same pair.
                        permissao.Id = Guardada.Id;
                        session.Update(permissao);
                    }
                    else
                    {
                        session.Insert(permissao);
                        // Adding the inserted item means a later entry with the same pair in the
                        // same input list takes the update branch instead of being inserted again.
                        Guardadas.Add(permissao);
                    }
                }

                return permissoes;
            }
        }

        public void DeleteAll()
        {
            using (var session = DAL.DB.GetSession())
            {
                session.Clear<PermissaoFuncionario>();
            }
        }

        public bool HaConfiguracoesGuardadas()
        {
            using (var session = DAL.DB.GetSession())
            {
                return session.Query<PermissaoFuncionario>().Count() > 0;
            }
        }
    }
}
