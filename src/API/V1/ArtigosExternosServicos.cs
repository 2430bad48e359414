/*
 * Stores and reads ArtigoExterno records through sessions from DB.GetSession(). Each method that
 * touches storage opens its own session in a using block, so no session is shared between calls.
 * Save chooses update or insert by checking whether the Id is already stored. The Get overloads,
 * GetDcArtigos and ExisteArtigoReferencia read; the Delete overloads and ClearTable remove.
 * PodeApagar asks PlanosDePagamento, built from the connection identifier kept at construction,
 * whether the product can be deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SisoDb;
using Faturacao.DAL;

namespace Faturacao.API.V1
{
    public class ArtigosExternosServicos : API
    {
        /// <summary>
        /// Kept so PodeApagar can build PlanosDePagamento with the same connection identifier that
        /// was given to the base class.
        /// </summary>
        private string CnnStr;
        public ArtigosExternosServicos(string identCnn)
            : base(identCnn)
        {
            CnnStr = identCnn;
        }
        public int Save(ArtigoExterno A)
        {
            using (var db = DB.GetSession())
            {
                // The existence check by Id decides the path: a stored Id is updated in place, and
                // any other Id is inserted as a new record.
                if (db.Exists<ArtigoExterno>(A.Id))
                    db.Update(A);
                else
                    db.Insert(A);
                return A.Id;
            }
        }

        public List<ArtigoExterno> Get()
        {
            using (var db = DB.GetSession())
            {
                return db.Query<ArtigoExterno>().ToList().ToList();
            }
        }

        public ArtigoExterno Get(int IdProduto)
        {
            using (var db = DB.GetSession())
            {
                return db.GetById<ArtigoExterno>(IdProduto);
            }
        }

        public Dictionary<int, ArtigoExterno> GetDcArtigos()
        {
            // Keys are each record's Id; ToDictionary throws if two records returned by Get share
            // an Id.
            return Get().ToDictionary(key => key.Id, v => v);
        }

        public void Delete(int IdProduto)
        {
            using (var db = DB.GetSession())
            {
                db.DeleteById<ArtigoExterno>(IdProduto);
            }
        }

        public void Delete(ArtigoExterno A)
        {
            using (var db = DB.GetSession())
            {
                db.DeleteById<ArtigoExterno>(A.Id);
            }
        }

        public bool ExisteArtigoReferencia(int IdProduto, string Referencia)
        {
            bool Ret = false;
            using (var db = DB.GetSession())
            {
                // Excludes the product itself, so a product that keeps its own reference is not
                // reported. For example, product 5 with reference "X" gives false unless some
                // other Id also has "X".
                Ret = db.Query<ArtigoExterno>().Where(t => t.Referencia == Referencia && t.Id != IdProduto).Count() > 0;
            }
            return Ret;
        }

        public bool PodeApagar(int IdProduto)
        {
            //Verificar se tem planos relacionados com o artigo.
            var pp = new PlanosDePagamento(CnnStr);
            // True only when no payment plan is found for the product.
            return !pp.ExitePlanosComProduto(IdProduto);
        }

        public void ClearTable()
        {
            using (var db = DB.GetSession())
            {
                db.Clear<ArtigoExterno>();
            }
        }

    }
}
