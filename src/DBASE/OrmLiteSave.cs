using System;
using System.Data;
using System.Linq;
using System.Reflection;
using Faturacao.DBASE.Models;
using ServiceStack.DataAnnotations;
using ServiceStack.OrmLite;

namespace Faturacao.DBASE
{
    /// <summary>
    /// Gravação de modelos OrmLite com os campos de auditoria.
    /// </summary>
    public static class OrmLiteSave
    {
        /// <summary>
        /// Com a chave primária a 0 insere (preenche a chave e CreatedBy/CreatedOn); senão atualiza
        /// (ModifiedBy/ModifiedOn). Devolve a própria entidade.
        /// </summary>
        public static T Save<T>(this IDbConnection dbConn, T entity, string utilizador) where T : BaseModel, new()
        {
            PropertyInfo chave = typeof(T).GetProperties().First(p => p.IsDefined(typeof(PrimaryKeyAttribute)));

            if (Convert.ToInt64(chave.GetValue(entity)) == 0)
            {
                Marca(entity, "CreatedBy", utilizador);
                Marca(entity, "CreatedOn", DateTime.Now);
                long id = dbConn.Insert(entity, true);
                chave.SetValue(entity, Convert.ChangeType(id, chave.PropertyType));
            }
            else
            {
                Marca(entity, "ModifiedBy", utilizador);
                Marca(entity, "ModifiedOn", DateTime.Now);
                dbConn.Update(entity);
            }

            return entity;
        }

        private static void Marca(object entity, string propriedade, object valor)
        {
            PropertyInfo p = entity.GetType().GetProperty(propriedade);
            if (p != null)
                p.SetValue(entity, valor);
        }
    }
}
