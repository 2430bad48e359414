using System;
using System.Collections.Generic;
using System.Linq;
using Faturacao.DAL;
using Faturacao.ExternalServices.Domain;

namespace Faturacao.API.V2
{
    /// <summary>
    /// Remessas bancárias de débito direto.
    /// </summary>
    public class RemessasBanco : API
    {
        string CnnStr;

        public RemessasBanco(string identCnn) : base(identCnn)
        {
            CnnStr = identCnn;
        }

        /// <summary>
        /// Cria e grava a remessa: uma linha por fatura cujo NIF tem mandato ativo, FRST enquanto o mandato
        /// está na primeira cobrança e RCUR depois. Faturas sem mandato ativo ficam de fora.
        /// </summary>
        public RemessaBancaria ProcessaRemBancariaAgendaDocs(int ano, List<Documento> docsDD, DateTime dataCobranca)
        {
            var DcMandatos = new MandatosCliente(CnnStr).GetDcNifsAtivos();

            var Remessa = new RemessaBancaria();
            Remessa.DataCobranca = dataCobranca;

            foreach (var Doc in docsDD)
            {
                if (!DcMandatos.ContainsKey(Doc.Cliente.Nif))
                {
                    continue;
                }
                var Mand = DcMandatos[Doc.Cliente.Nif];

                var Linha = new LinhaRemessa();
                Linha.Mandato = Mand.GetMandatoStr();
                Linha.EstadoCobranca = (Mand.EstadoEnvio == "" || Mand.EstadoEnvio == "FRST") ? "FRST" : "RCUR";
                Linha.TipoCobranca = Mand.TipoCobranca;
                Linha.NIF = Mand.NIF;
                Linha.NomeCliente = Mand.NomeCliente;
                Linha.IBAN = Mand.IBAN;
                Linha.SwiftBIC = Mand.BIC;
                Linha.DataAutorizacao = Mand.DataAutorizacao;
                Linha.Referencia = Doc.TipoDocumento + " " + Doc.Serie + "/" + Doc.Numero;
                Linha.TotalDocumento = Doc.TotalDocumento;
                Remessa.LinhasRem.Add(Linha);
            }

            return Save(Remessa);
        }

        /// <summary>
        /// Última cobrança de cada mandato (chave: nº do mandato) nas remessas já ligadas a um ficheiro SEPA
        /// </summary>
        public Dictionary<string, EstadoCobranca> GetInformacaoMandatosUltimaCobranca()
        {
            List<RemessaBancaria> LstRem;
            using (var Db = DB.GetSession())
            {
                LstRem = Db.Query<RemessaBancaria>()
                    .Where(x => x.IdFicheiro > 0)
                    .ToList();
            }

            var dicRes = new Dictionary<string, EstadoCobranca>();
            foreach (var Rem in LstRem.OrderBy(x => x.DataCobranca).ThenBy(x => x.Id))
            {
                foreach (var Linha in Rem.LinhasRem)
                {
                    dicRes[Linha.Mandato] = new EstadoCobranca(Linha.Mandato, Rem.DataCobranca, Linha.EstadoCobranca, "", "");
                }
            }

            return dicRes;
        }

        /// <summary>
        /// Liga a remessa ao ficheiro SEPA e grava-a
        /// </summary>
        public RemessaBancaria UpdateIdFicheiro(RemessaBancaria remessa, int idFicheiro)
        {
            remessa.IdFicheiro = idFicheiro;
            return Save(remessa);
        }

        private RemessaBancaria Save(RemessaBancaria Dados)
        {
            using (var Db = DB.GetSession())
            {
                if (Db.Exists<RemessaBancaria>(Dados.Id))
                {
                    Db.Update<RemessaBancaria>(Dados);
                }
                else
                {
                    Db.Insert<RemessaBancaria>(Dados);
                }
                return Dados;
            }
        }
    }
}
