/*
 * Exercises the catalogue service (Artigos) and the external article service on the shared SQLite
 * file: saving, updating, reading by id or reference or as dictionaries, duplicate-reference
 * checks and deletion. An article used by a payment plan line cannot be deleted and survives
 * ClearTable, while ClearAll removes it as well.
 */
using System.Linq;
using Faturacao.API.V1;
using Xunit;

namespace Faturacao.Tests
{
    public class ArtigosTests
    {
        static void PlanoComProduto(int IdProduto)
        {
            using (var db = DAL.DB.GetSession())
            {
                // Clearing first leaves only the given product in use by a plan, whatever earlier
                // tests stored.
                db.Clear<PlanoPagamento>();
                var plano = new PlanoPagamento();
                plano.Linhas.Add(new LinhasPlano { IdProduto = IdProduto });
                db.Insert(plano);
            }
        }

        [Fact]
        public void CatalogoGuardaLeEApagaSoOsArtigosForaDosPlanos()
        {
            var api = new ArtigosServicos(Ambiente.Cnn);
            api.ClearAll();
            var propina = new Artigos(0, "Propina", "PROP", 100, 23, "", "UN", true, "", "", false, "NOR", 23);
            var almoco = new Artigos(0, "Almoço", "ALM", 3.5, 13, "", "UN", true, "", "", false, "INT", 13);
            var antigo = new Artigos(0, "Antigo", "ANT", 1, 0, "M07", "UN", true, "", "", true, "ISE", 0);
            foreach (var a in new[] { propina, almoco, antigo })
                Assert.True(api.Save(a) > 0);
            // Save filled in propina.Id, so this second Save updates the same row, and the later
            // Get(propina.Id) sees 110.
            propina.Preco = 110;
            api.Save(propina);
            PlanoComProduto(propina.Id);

            // Get(true) leaves out Antigo, the only article whose eleventh constructor argument is
            // set, and returns Almoço before Propina rather than in insertion order;
            // GetDcArtigos(false) keeps all three.
            Assert.Equal(new[] { "Almoço", "Propina" }, api.Get(true).Select(x => x.Descricao));
            Assert.Equal(3, api.GetDcArtigos(false).Count);
            Assert.Equal(110, api.Get(propina.Id).Preco);
            Assert.Equal(almoco.Id, api.Get("ALM").Id);
            Assert.Null(api.Get("NADA"));
            Assert.Equal(propina.Id, api.GetDcArtigosReferencia(true)["PROP"].Id);
            // The duplicate check skips the article's own id: PROP is free for propina but taken
            // for almoco.
            Assert.False(api.ExisteArtigoReferencia(propina.Id, "PROP"));
            Assert.True(api.ExisteArtigoReferencia(almoco.Id, "PROP"));
            Assert.False(api.PodeApagar(propina.Id));
            Assert.True(api.PodeApagar(almoco.Id));

            api.Delete(antigo);
            Assert.Equal(2, api.Get(false).Count);
            // ClearTable removes every article except the one a plan uses.
            api.ClearTable();
            Assert.Equal(new[] { propina.Id }, api.Get(false).Select(x => x.Id));
            api.ClearAll();
            Assert.Empty(api.Get(false));
        }

        [Fact]
        public void ArtigosExternosGuardamLeemEApagam()
        {
            var api = new ArtigosExternosServicos(Ambiente.Cnn);
            api.ClearTable();
            var a = new ArtigoExterno(0, "Uniforme", "UNI", 25, 23, "", "UN", true, false, "", "", false, "NOR", 23);
            var b = new ArtigoExterno(0, "Livro", "LIV", 12, 6, "", "UN", true, false, "", "", false, "RED", 6);
            api.Save(a);
            api.Save(b);
            b.Preco = 15;
            api.Save(b);
            PlanoComProduto(a.Id);

            Assert.Equal(2, api.Get().Count);
            Assert.Equal(15, api.GetDcArtigos()[b.Id].Preco);
            Assert.Equal("Uniforme", api.Get(a.Id).Descricao);
            Assert.True(api.ExisteArtigoReferencia(b.Id, "UNI"));
            Assert.False(api.ExisteArtigoReferencia(a.Id, "UNI"));
            Assert.False(api.PodeApagar(a.Id));
            Assert.True(api.PodeApagar(b.Id));
            api.Delete(b.Id);
            Assert.Null(api.Get(b.Id));
            api.ClearTable();
            Assert.Empty(api.Get());
        }
    }
}
