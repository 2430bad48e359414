/*
 * Checks that mapping an outside document type to the program's own type depends on the school's
 * NIF. With one NIF, FAC, FAR and FAP become FA, NCR becomes NC and REC becomes RE. With the other
 * NIF every type comes back unchanged. The helper clears a private static cache by reflection
 * around each run, so every NIF is really read.
 */
using System.Linq;
using System.Reflection;
using Faturacao.Helpers;
using Xunit;

namespace Faturacao.Tests
{
    public class TipoDocumentosHelperTests
    {
        /// <summary>
        /// The school's NIF is read once per process: each case saves its own and clears the cached one.
        /// </summary>
        static string[] TiposDaEscola(string Nif, params string[] Externos)
        {
            var cache = typeof(TipoDocumentosHelper).GetField("NIFEscola", BindingFlags.NonPublic | BindingFlags.Static);
            Ambiente.Acesso("", a => a.Nif = Nif);
            cache.SetValue(null, null);
            try
            {
                // ToArray makes the lazy Select run now, inside the try, before finally clears the
                // cache again.
                return Externos.Select(x => TipoDocumentosHelper.GetNossoTipoDoc(x, Ambiente.Cnn)).ToArray();
            }
            finally
            {
                cache.SetValue(null, null);
            }
        }

        [Fact]
        public void SoAEscolaDeMocambiqueTrocaOsTiposExternos()
        {
            var externos = new[] { "FAC", "FAR", "FAP", "NCR", "REC", "FA", "ND" };

            // Traced case by case: FAC, FAR and FAP give FA, NCR gives NC, REC gives RE, and FA
            // and ND stay as they are.
            Assert.Equal(new[] { "FA", "FA", "FA", "NC", "RE", "FA", "ND" }, TiposDaEscola("600063500", externos));
            Assert.Equal(externos, TiposDaEscola("500000000", externos));
        }
    }
}
