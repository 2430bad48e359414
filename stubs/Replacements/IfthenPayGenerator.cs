// Stand-in for the IFTHENPAY Multibanco reference generator (the maker's library): computes the reference with
// the public Multibanco check-digit rule. Not the real library.
using System;
using System.Globalization;
using System.Linq;

namespace IFTHENPAY
{
    /// <summary>
    /// Referência Multibanco a partir de entidade, subentidade, número do documento e valor.
    /// </summary>
    public class Generator
    {
        public class GeneratorResult
        {
            public bool Success { get; set; }
            /// <summary>
            /// A referência (9 dígitos, sem espaços) ou a mensagem de erro.
            /// </summary>
            public string Result { get; set; }
        }

        /// <summary>
        /// Referência = subentidade(3) + últimos 4 dígitos do documento + 2 dígitos de controlo calculados sobre
        /// entidade(5) + subentidade(3) + documento(4) + valor em cêntimos(8).
        /// </summary>
        public GeneratorResult Generate(string entidade, string subentidade, string numeroDoc, decimal total)
        {
            if (!SoDigitos(entidade) || entidade.Length != 5)
                return Erro("Entidade inválida: tem de ter 5 dígitos.");
            if (!SoDigitos(subentidade) || subentidade.Length > 3)
                return Erro("Subentidade inválida: tem de ter até 3 dígitos.");
            if (!SoDigitos(numeroDoc))
                return Erro("Número de documento inválido.");
            if (total < 1 || total > 999999.99m)
                return Erro("Valor inválido: tem de estar entre 1 e 999999.99.");

            string sub = subentidade.PadLeft(3, '0');
            string id = numeroDoc.PadLeft(4, '0');
            id = id.Substring(id.Length - 4);
            string valor = ((long)Math.Round(total * 100, MidpointRounding.AwayFromZero)).ToString(CultureInfo.InvariantCulture).PadLeft(8, '0');

            return new GeneratorResult { Success = true, Result = sub + id + DigitosControlo(entidade + sub + id + valor) };
        }

        /// <summary>
        /// Dígitos de controlo Multibanco: 98 - (soma ponderada mod 97), o dígito i a contar da direita com o peso
        /// 10^(i+2) mod 97 (3, 30, 9, 90, 27, 76, 81, 34, 49, 5, 50, 15, 53, 45, 62, 38, 89, 17, 73, 51 para 20 dígitos).
        /// </summary>
        internal static string DigitosControlo(string digitos)
        {
            int soma = 0;
            int peso = 3;
            for (int i = 0; i < digitos.Length; i++)
            {
                soma += (digitos[digitos.Length - 1 - i] - '0') * peso;
                peso = peso * 10 % 97;
            }
            return (98 - soma % 97).ToString("00", CultureInfo.InvariantCulture);
        }

        private static bool SoDigitos(string texto)
        {
            return !string.IsNullOrEmpty(texto) && texto.All(char.IsAsciiDigit);
        }

        private static GeneratorResult Erro(string mensagem)
        {
            return new GeneratorResult { Success = false, Result = mensagem };
        }
    }
}
