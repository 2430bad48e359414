/*
 * Manages articles (Artigos) in the SisoDb store: saving by upsert, listing with or without
 * annulled entries, lookups by Id or Referencia, dictionary views built from those lists, and
 * deletions. Each method opens its own session. ClearTable deletes an article only if PodeApagar
 * allows it, and PodeApagar asks PlanosDePagamento, built from the identifier kept in CnnStr;
 * Delete and ClearAll do not make that check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Faturacao;
using Faturacao.DAL;
using SisoDb;

namespace Faturacao.API.V1
{
    public class ArtigosServicos : API
    {

        /// <summary>
        /// Kept so that PodeApagar can build a PlanosDePagamento on the same connection identifier.
        /// </summary>
        private string CnnStr;

        public ArtigosServicos(string identCnn) : base(identCnn) 
        { 
            CnnStr = identCnn;
        }

        /// <summary>
        /// Updates when an article with this Id already exists, otherwise inserts, and returns the
        /// article's Id after the write.
        /// </summary>
        public int Save(Artigos A)
        {
            using (SisoDb.ISession dbSession = DB.GetSession())
            {
                if (dbSession.Exists<Artigos>(A.Id))
                {
                    dbSession.Update<Artigos>(A);
                }
                else
                {
                    dbSession.Insert<Artigos>(A);
                }

                return A.Id;
            }
        }

        public List<Artigos> Get(bool ApenasAtivos)
        {
            using (SisoDb.ISession dbSession = DB.GetSession())
            {
                // Both branches load every article into memory before filtering and sorting by
                // Descricao; with ApenasAtivos only entries whose Anulado is false are kept.
                if (ApenasAtivos)
                {
                    return dbSession.Query<Artigos>()
                        .ToList()
                        .FindAll(x => x.Anulado == false)
                        .OrderBy(x => x.Descricao)
                        .ToList();
                }
                else
                {
                    return dbSession.Query<Artigos>()
                            .ToList()
                            .OrderBy(x => x.Descricao)
                            .ToList();
                }
            }

        }

        public Artigos Get(int IdProduto)
        {
            using (SisoDb.ISession dbSession = DB.GetSession())
            {
                return dbSession.GetById<Artigos>(IdProduto);
            }


        }

        public Artigos Get(string referencia)
        {
            using (SisoDb.ISession dbSession = DB.GetSession())
            {
                return dbSession.Query<Artigos>().Where(x => x.Referencia == referencia).FirstOrDefault();
            }

        }

        public Dictionary<int, Artigos> GetDcArtigos(bool ApenasAtivos)
        {
            List<Artigos> glob = Get(ApenasAtivos);
            return glob.ToDictionary(key => key.Id, v => v);
        }

        public Dictionary<string, Artigos> GetDcArtigosReferencia(bool ApenasAtivos)
        {
            List<Artigos> glob = Get(ApenasAtivos);
            // ToDictionary throws on a repeated or null Referencia, so this map needs every listed
            // article to have its own non-null reference.
            return glob.ToDictionary(key => key.Referencia, v => v);
        }


        /// <summary>
        /// Apaga o produto  da base de dados 
        /// </summary>
        public void Delete(int IdProduto)
        {
             using (SisoDb.ISession dbSession = DB.GetSession())
            {
                dbSession.DeleteById<Artigos>(IdProduto);
            }
        }

        public void Delete(Artigos A)
        {
             using (SisoDb.ISession dbSession = DB.GetSession())
            {
                 dbSession.DeleteById<Artigos>(A.Id);
            }
        }


         public bool ExisteArtigoReferencia(int IdProduto, string Referencia)
         {
            using (SisoDb.ISession dbSession = DB.GetSession())
            {
             // Leaves out the article's own Id so that it does not clash with itself: for article
             // 5 with reference "A1", the result is true only when another article also has "A1".
             return dbSession.Query<Artigos>().Where(x => x.Referencia == Referencia && x.Id != IdProduto).Count() > 0;
            }
        }

         public bool PodeApagar(int IdProduto)
         {
             PlanosDePagamento PPag = new PlanosDePagamento(CnnStr);
             return !PPag.ExitePlanosComProduto(IdProduto);
         }


         /// <summary>
         /// Fetches all articles, annulled ones included, and checks each one separately; only
         /// those that PodeApagar allows are deleted, and the rest stay.
         /// </summary>
         public void ClearTable()
         {
             List<Artigos> list = this.Get(false);
             using (SisoDb.ISession dbSession = DB.GetSession())
             {
                 foreach (Artigos A in list)
                 {
                     if (PodeApagar(A.Id))
                     {
                         dbSession.DeleteById<Artigos>(A.Id);
                     }
                 }
             }
         }

         public void ClearAll()
         {
             using (SisoDb.ISession dbSession = DB.GetSession())
             {
                 dbSession.Clear<Artigos>();
             }
         }
    }
}
