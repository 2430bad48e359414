/*
 * Tests how SEPA records are stored: the creditor, customer mandates with their active and
 * collection-state queries, and the register of SEPA files. MandatosLimpos deletes every mandate
 * first, so the ordered id lists asserted below see only the mandates each test saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Faturacao.API.V2;
using Xunit;

namespace Faturacao.Tests
{
    public class SepaRegistosTests
    {
        static MandatosCliente MandatosLimpos()
        {
            var api = new MandatosCliente(Ambiente.Cnn);
            foreach (var m in api.Get())
                api.Delete(m.Id);
            return api;
        }

        [Fact]
        public void CredorMandatosEFicheirosGuardamELeem()
        {
            var credor = new DadosDoCredor(Ambiente.Cnn);
            // Creditor Id 1 is the same row the SepaTests helpers save.
            credor.Save(new DadosCredor { Id = 1, NumSEPA = "PT12ZZZ123456", NomeCredor = "Escola", IBAN = "PT50000201231234567890154", BIC = "CGDIPTPL" });
            Assert.Equal("PT12ZZZ123456", credor.Get(1).NumSEPA);

            var api = MandatosLimpos();
            var m1 = api.Save(new Mandatos { NIF = "251111111", NomeCliente = "Ana", TipoCobranca = "RCUR", AutorizacaoAtiva = true });
            var m2 = api.Save(new Mandatos { NIF = "252222222", NomeCliente = "Rui", TipoCobranca = "RCUR", AutorizacaoAtiva = true, EstadoEnvio = "RCUR" });
            // m1 and m2 are active, with m2 already in RCUR; m3 shares m1's NIF but is inactive.
            var m3 = api.Save(new Mandatos { NIF = "251111111", NomeCliente = "Ana", TipoCobranca = "RCUR" });

            Assert.Equal(new[] { m1.Id, m2.Id }, api.GetAtivos().Select(x => x.Id));
            // Only active mandates whose send state is not RCUR count as first collections, so m2
            // is left out.
            Assert.Equal(new[] { m1.Id }, api.GetAtivosPrimeiraCobranca().Select(x => x.Id));
            Assert.Equal(2, api.GetNIF("251111111").Count);
            Assert.Equal(m1.Id, api.GetNIFAtivo("251111111").Id);
            Assert.Equal(m2.Id, api.GetDcNifsAtivos()["252222222"].Id);
            Assert.Equal(3, api.GetDcIdMandato().Count);
            // Keys are the id zero-padded to ten digits; for example, id 42 becomes 0000000042.
            Assert.Equal(m3.Id, api.GetDcIdStrMandato()[m3.Id.ToString("D10")].Id);

            // The active m1 is expected to move to RCUR, while the inactive m3 reads back with an
            // empty state.
            api.MudaEstadoTipoCobranca(new List<int> { m1.Id, m3.Id });
            Assert.Equal("RCUR", api.Get(m1.Id).EstadoEnvio);
            Assert.Equal("", api.Get(m3.Id).EstadoEnvio);

            // Ids are never reused: after the newest mandate is deleted, the next one gets a new number.
            api.Delete(m3.Id);
            var m4 = api.Save(new Mandatos { NIF = "253333333", NomeCliente = "Eva", TipoCobranca = "RCUR" });
            Assert.NotEqual(m3.GetMandatoStr(), m4.GetMandatoStr());

            var ficheiros = new FichSEPA(Ambiente.Cnn);
            var novo = ficheiros.Save(new FicheiroSEPA(0, "remessa.xml", new DateTime(2024, 1, 2, 9, 30, 0, 123), "/tmp"));
            Assert.True(novo.Id > 0);
            // MsgId is the file date as yyyyMMddHHmmssfff, here 20240102093000123, joined by a
            // dash to the record id.
            Assert.Equal("20240102093000123-" + novo.Id, ficheiros.Get(novo.Id).MsgId);
            Assert.Equal(novo.Id, ficheiros.GetMaxId());
            ficheiros.Delete(novo.Id);
            Assert.Null(ficheiros.Get(novo.Id));
        }

        [Fact]
        public void SetAtivoDeixaUmSoMandatoAtivoPorNifERecomecaEmFRST()
        {
            var api = MandatosLimpos();
            var antigo = api.Save(new Mandatos { NIF = "261111111", TipoCobranca = "RCUR", EstadoEnvio = "RCUR", AutorizacaoAtiva = true });
            var novo = api.Save(new Mandatos { NIF = "261111111", TipoCobranca = "RCUR", EstadoEnvio = "RCUR" });
            var outroNif = api.Save(new Mandatos { NIF = "262222222", TipoCobranca = "RCUR", EstadoEnvio = "RCUR", AutorizacaoAtiva = true });

            // Activating one mandate deactivates the others of its NIF and sets all of that NIF's
            // mandates back to FRST; mandates of other NIFs keep their state.
            api.SetAtivo(novo.Id);

            Assert.Equal(new[] { novo.Id, outroNif.Id }, api.GetAtivos().Select(x => x.Id));
            Assert.Equal("FRST", api.Get(novo.Id).EstadoEnvio);
            Assert.Equal("FRST", api.Get(antigo.Id).EstadoEnvio);
            Assert.Equal("RCUR", api.Get(outroNif.Id).EstadoEnvio);
        }
    }
}
