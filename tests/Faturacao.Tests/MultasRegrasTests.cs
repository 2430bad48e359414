/*
 * Saves, updates, reads and deletes fine rules through MultasServices and checks them again
 * through APIMultas, starting from an empty rule table.
 */
using Faturacao.API.V2;
using Faturacao.ExternalServices.Domain;
using Faturacao.Services;
using Xunit;

namespace Faturacao.Tests
{
    public class MultasRegrasTests
    {
        [Fact]
        public void RegrasDeMultaGuardamLeemEApagam()
        {
            var servico = new MultasServices(Ambiente.Cnn);
            foreach (var m in servico.GetMultas())
                servico.DeleteMulta(m);
            var ate30 = servico.SaveMulta(new Multa { DiaDe = 1, DiaAte = 30, Taxa = 5 });
            var depois = servico.SaveMulta(new Multa { DiaDe = 31, DiaAte = 0, Montante = 20.5m, ByMontante = true });
            depois.Montante = 25m;
            // Saving the returned object again updates it in place, so the count stays at 2.
            servico.SaveMulta(depois);

            Assert.Equal(2, servico.GetMultas().Count);
            Assert.Equal(5, servico.GetMulta(ate30.Id).Taxa);
            Assert.Equal(25m, new APIMultas(Ambiente.Cnn).Get(depois.Id).Montante);
            servico.DeleteMulta(ate30);
            Assert.Null(new APIMultas(Ambiente.Cnn).Get(ate30.Id));
            // After deletion the API returns null, while the service returns an empty rule with Id
            // 0.
            Assert.Equal(0, servico.GetMulta(ate30.Id).Id);
            Assert.Single(servico.GetMultas());
        }
    }
}
