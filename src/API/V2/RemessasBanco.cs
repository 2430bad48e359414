using System;
using System.Collections.Generic;
using Faturacao.ExternalServices.Domain;

namespace Faturacao.API.V2
{
    /// <summary>
    /// Remessas bancárias de débito direto.
    /// </summary>
    public class RemessasBanco : API
    {
        public RemessasBanco(string identCnn) : base(identCnn)
        {
        }

        public RemessaBancaria ProcessaRemBancariaAgendaDocs(int ano, List<Documento> docsDD, DateTime dataCobranca)
        {
            throw new NotImplementedException();
        }

        public Dictionary<string, EstadoCobranca> GetInformacaoMandatosUltimaCobranca()
        {
            throw new NotImplementedException();
        }

        public RemessaBancaria UpdateIdFicheiro(RemessaBancaria remessa, int idFicheiro)
        {
            throw new NotImplementedException();
        }
    }
}
