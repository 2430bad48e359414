using System.Collections.Generic;
using Faturacao.DAL;

namespace Faturacao.API.V1
{
    /// <summary>
    /// Leitura dos planos de pagamento guardados.
    /// </summary>
    public class PlanosDePagamento : API
    {
        public PlanosDePagamento(string identCnn) : base(identCnn)
        {
        }

        /// <summary>
        /// Planos cujo Id está na lista
        /// </summary>
        public IEnumerable<PlanoPagamento> GetPorIds(List<int> ids)
        {
            using (var Db = DB.GetSession())
            {
                return Db.Query<PlanoPagamento>().ToList().FindAll(x => ids.Contains(x.Id));
            }
        }

        /// <summary>
        /// Verifica se algum plano tem linhas com o produto
        /// </summary>
        public bool ExitePlanosComProduto(int idProduto)
        {
            using (var Db = DB.GetSession())
            {
                return Db.Query<PlanoPagamento>().ToList().Exists(x => x.Linhas.Exists(l => l.IdProduto == idProduto));
            }
        }
    }
}
