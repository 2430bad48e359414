using System;
using Faturacao.ExternalServices.Domain;

namespace Faturacao.Services
{
    /// <summary>
    /// Geração dos ficheiros SEPA de débito direto (pain.008).
    /// </summary>
    public class CEPAservice
    {
        public string GeraFicheiroSEPA_XML(DadosFicheiroBanco dados)
        {
            throw new NotImplementedException();
        }

        public void GeraFicheiroSEPA(DadosFicheiroBanco dados, string path)
        {
            throw new NotImplementedException();
        }
    }
}
