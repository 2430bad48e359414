/*
 * Writes one record through each LogsService logging method and reads them back through the query
 * methods. It checks the fixed description each record type produces, which records each query
 * returns, and that CreatedBy holds the login of the user id. Utilizadores.Cria must run first so
 * that user ids resolve to logins and names. The inicio and fim timestamps bound this run's
 * records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Faturacao.ExternalServices.Domain;
using Faturacao.Logs;
using Faturacao.Logs.Models;
using Documento = Faturacao.ExternalServices.Domain.Documento;
using Xunit;

namespace Faturacao.Tests
{
    public class LogsTests
    {
        /// <summary>
        /// Each test document gets a fresh Guid IDdoc, series A, and the given type and number.
        /// </summary>
        static Documento Doc(string Tipo, int Numero)
        {
            return new Documento(new DadosCliente(), null) { TipoDocumento = Tipo, Serie = "A", Numero = Numero, IDdoc = Guid.NewGuid().ToString() };
        }

        [Fact]
        public void CadaRegistoGuardaSeELeSeComDescricaoELogin()
        {
            Ambiente.Acesso("");
            Utilizadores.Cria();
            var logs = new LogsService();
            var inicio = DateTime.Now;
            logs.GravaLogDocumento(Doc("FR", 1), "9101", "Agenda", "");
            logs.GravaLogDocumento(Doc("REC", 2), "9101", "Agenda", "");
            logs.GravaLogDocumento(Doc("FA", 3), "9101", "Agenda", "");
            logs.GravaLogDocumento(Doc("FP", 4), "9101", "Agenda", "");
            logs.GravaLogAnularDocumento(Doc("NC", 5), "9101", "Docs", "Anulado", "");
            logs.GravaLogAplicarPlano(7, "9101", "Planos", new List<int> { 1, 2 }, "");
            logs.GravaLogRetirarPlanoAgenda(7, 40, "Mensalidades", "9101", "Planos", "");
            logs.GravaLogAuxInserirDocumentoAgenda(Doc("FA", 6), 40, "9101", "Agenda", "pedido", "");
            var email = logs.GravaLogEnvioDocumentoEmail(new List<EnvioDeEmail.DocsEmail>(), "pai@exemplo.pt", LogsService.EMAIL_ENVIADO, "211111111", "Pai", null, "9102", "Email", "");
            logs.GravaLogCriouDocProdutosRepetidos("9101", "Agenda", new List<string> { "Propina" }, "");
            logs.GravaLogGravarProdutoComDataForaAnoLetivoAgenda("9101", "Agenda", 3, "Plano", "Seguro", "");
            logs.GravaLogGeneralizado("9101", null, "Exportação", "SAF-T", "");
            var fim = DateTime.Now;

            // FA and FP are logged after REC, yet the last two entries here are FR and REC, so
            // those later types are not counted as invoice-receipt emissions.
            Assert.Equal(new[] { "FR A/1", "REC A/2" }, logs.GetEmissaoFaturaRecibo("9101").TakeLast(2).Select(x => x.TipoDoc + " A/" + x.NumDoc));
            // FP is read back as a pending emission.
            Assert.Equal("FP", logs.GetEmissaoPendentes("9101").Last().TipoDoc);
            Assert.Equal("9101", logs.GetEmissaoPendentes().Last().IDUser);
            Assert.Equal("FR", logs.ReadAll().TakeLast(2).First().TipoDoc);
            var envios = logs.ReadAllEnvioDeEmail();
            var enviado = envios.Last();
            Assert.Equal("pai@exemplo.pt", enviado.EmailPara);
            // The null error argument is stored as an empty string.
            Assert.Equal("", enviado.Erro);
            // A later read does not change the list an earlier caller holds.
            int lidosAntes = envios.Count();
            logs.GravaLogEnvioDocumentoEmail(new List<EnvioDeEmail.DocsEmail>(), "mae@exemplo.pt", LogsService.EMAIL_ENVIADO, "211111112", "Mãe", null, "9102", "Email", "");
            Assert.Equal("mae@exemplo.pt", logs.ReadAllEnvioDeEmail().Last().EmailPara);
            Assert.Equal(lidosAntes, envios.Count());

            // The time window returns this run's records in write order.
            var lidos = logs.ReadAll(inicio, fim, Ambiente.Cnn);
            Assert.Equal(new[]
            {
                "Emissão do documento FR A/1", "Emissão do documento REC A/2", "Emissão do documento FA A/3", "Emissão do documento pendente FP A/4",
                "Anulação do documento NC A/5: Anulado", "Plano 7 aplicado aos alunos 1, 2", "Plano 7 - Mensalidades retirado da agenda 40",
                "Documento FA A/6 inserido na agenda 40: pedido", "Email para pai@exemplo.pt (Pai, NIF 211111111): Enviado",
                "Criou documento com produtos repetidos: Propina", "Gravou produto fora do ano letivo (Plano 3): Seguro"
            }, lidos.Take(11).Select(x => x.Descricao));
            // The generalized record's description includes its text, and its null menu reads back
            // as empty.
            Assert.Contains("SAF-T", lidos[11].Descricao);
            Assert.Equal("", lidos[11].FromMenu);
            // Index 8 is the email record, written by user 9102.
            Assert.Equal("bruno.m", lidos[8].CreatedBy);
            Assert.All(lidos.Where(x => x.IDUtilizador == "9101"), x => Assert.Equal("ana.s", x.CreatedBy));

            // Filtered to the EnvioDeEmail type, only the email sender's id maps to a full name.
            Assert.Equal(new Dictionary<string, string> { { "9102", "Bruno Matos" } },
                logs.GetDicNomeUtilizador(Ambiente.Cnn, new[] { nameof(EnvioDeEmail) }, inicio, fim));
        }
    }
}
