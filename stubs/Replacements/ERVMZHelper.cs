// Stand-in for the maker's ERVMZHelper (Mozambique payment references, InovarMais.Core.Helper): entities from
// settings (environment variables ERVMZ_ENTIDADE_1 / ERVMZ_ENTIDADE_2), references with weighted mod-97 check
// digits. Not the real library.
using System;

namespace InovarMais.Core.Helper
{
    public static class ERVMZHelper
    {
        /// <summary>
        /// Entidade de pagamento (ERVMZ_ENTIDADE_1); "" quando não está definida.
        /// </summary>
        public static string EntidadeDaData1()
        {
            return Environment.GetEnvironmentVariable("ERVMZ_ENTIDADE_1") ?? "";
        }

        /// <summary>
        /// Identificador da rede (ERVMZ_ENTIDADE_2); "" quando não está definido.
        /// </summary>
        public static string EntidadeDaData2()
        {
            return Environment.GetEnvironmentVariable("ERVMZ_ENTIDADE_2") ?? "";
        }

        /// <summary>
        /// Referência de 9 dígitos = documento(5) + mês(2) + 2 dígitos de controlo. O chamador junta a entidade
        /// ao fim do número; o documento são os últimos 5 dígitos do número sem essa entidade. Os dígitos de
        /// controlo são os do Multibanco (98 - soma ponderada mod 97) sobre entidade + documento + mês + valor.
        /// </summary>
        public static string ReferenciaMB(string entidade, string numero, string mes, string valorDigitos)
        {
            if (entidade.Length > 0 && numero.EndsWith(entidade))
                numero = numero.Substring(0, numero.Length - entidade.Length);
            string documento = numero.PadLeft(5, '0');
            documento = documento.Substring(documento.Length - 5);
            string mesDoc = mes.PadLeft(2, '0');

            return documento + mesDoc + IFTHENPAY.Generator.DigitosControlo(entidade + documento + mesDoc + valorDigitos);
        }
    }
}
