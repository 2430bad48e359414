using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Faturacao.Helpers
{
    /// <summary>
    /// Shared helpers: enum codes, access check, SQL IN lists, lists in chunks, zip, PDF merge and IBAN/BIC checks.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The [Description] text of the value, or its name when it has none.
        /// </summary>
        public static string GetEnumDescription(Enum Valor)
        {
            var Campo = Valor.GetType().GetField(Valor.ToString());
            var Descricao = (DescriptionAttribute)Attribute.GetCustomAttribute(Campo, typeof(DescriptionAttribute));
            return Descricao == null ? Valor.ToString() : Descricao.Description;
        }

        /// <summary>
        /// The value of T whose [Description] is the given text; ArgumentException when none is.
        /// </summary>
        public static T GetEnumValueFromDescription<T>(string Descricao) where T : Enum
        {
            foreach (T Valor in Enum.GetValues(typeof(T)))
            {
                if (GetEnumDescription(Valor) == Descricao)
                {
                    return Valor;
                }
            }
            throw new ArgumentException("Descrição desconhecida em " + typeof(T).Name + ": " + Descricao);
        }

        /// <summary>
        /// True when there are an address and credentials for the back office.
        /// </summary>
        public static bool TemDadosAcesso(AcessoServico DadosAcesso)
        {
            return DadosAcesso != null
                && !string.IsNullOrWhiteSpace(DadosAcesso.WsUrl)
                && !string.IsNullOrWhiteSpace(DadosAcesso.Nif)
                && !string.IsNullOrWhiteSpace(DadosAcesso.Secret);
        }

        /// <summary>
        /// SQL IN list of quoted texts, single quotes doubled, e.g. ('a', 'o''b'); ('') when empty.
        /// </summary>
        public static string BuildIn(IEnumerable<string> Valores)
        {
            if (Valores == null || !Valores.Any())
            {
                return "('')";
            }
            return "(" + string.Join(", ", Valores.Select(x => "'" + (x ?? "").Replace("'", "''") + "'")) + ")";
        }

        /// <summary>
        /// SQL IN list of numbers, each between Aspas ("" for none), e.g. (1, 2); ('') when empty.
        /// </summary>
        public static string BuildIN(List<int> Valores, string Aspas)
        {
            if (Valores == null || Valores.Count == 0)
            {
                return "('')";
            }
            return "(" + string.Join(", ", Valores.Select(x => Aspas + x + Aspas)) + ")";
        }

        /// <summary>
        /// Splits the list in consecutive parts of at most Tamanho items.
        /// </summary>
        public static List<List<T>> GetSplittedList<T>(List<T> Lista, int Tamanho)
        {
            var Partes = new List<List<T>>();
            for (int i = 0; i < Lista.Count; i += Tamanho)
            {
                Partes.Add(Lista.GetRange(i, Math.Min(Tamanho, Lista.Count - i)));
            }
            return Partes;
        }

        /// <summary>
        /// Decompresses gzip bytes into UTF-8 text.
        /// </summary>
        public static string Unzip(byte[] Bytes)
        {
            using (var Entrada = new GZipStream(new MemoryStream(Bytes), CompressionMode.Decompress))
            using (var Leitor = new StreamReader(Entrada, Encoding.UTF8))
            {
                return Leitor.ReadToEnd();
            }
        }

        /// <summary>
        /// Joins the pages of every PDF, in list order, into one PDF.
        /// </summary>
        public static byte[] JuntarVariosPDFsNumSo(List<Stream> PDFs)
        {
            using (var Final = new PdfDocument())
            using (var Saida = new MemoryStream())
            {
                foreach (var PDF in PDFs)
                {
                    using (var Documento = PdfReader.Open(PDF, PdfDocumentOpenMode.Import))
                    {
                        foreach (PdfPage Pagina in Documento.Pages)
                        {
                            Final.AddPage(Pagina);
                        }
                    }
                }
                Final.Save(Saida, false);
                return Saida.ToArray();
            }
        }

        /// <summary>
        /// ISO 13616 check: country, check digits and account, mod 97 = 1; spaces are ignored.
        /// </summary>
        public static bool IsValidateIBAN(string IBAN)
        {
            var Iban = (IBAN ?? "").Replace(" ", "").ToUpper();
            if (!Regex.IsMatch(Iban, "^[A-Z]{2}[0-9]{2}[A-Z0-9]{11,30}$"))
            {
                return false;
            }
            return Mod97(Iban.Substring(4) + Iban.Substring(0, 4)) == 1;
        }

        /// <summary>
        /// ISO 9362 BIC: bank (4 letters), country (2 letters), location (2), optional branch (3).
        /// </summary>
        public static bool IsValidSwift(string BIC)
        {
            return Regex.IsMatch(BIC ?? "", "^[A-Z]{6}[A-Z0-9]{2}([A-Z0-9]{3})?$");
        }

        /// <summary>
        /// Portuguese IBAN of a student: the end of the base's 11-digit account becomes the process
        /// number, and the NIB and IBAN check digits are recomputed. "" when it cannot be built.
        /// </summary>
        public static string CalculaIBAN_Dedicado(string ibanBase, string numeroProcesso)
        {
            var Base = (ibanBase ?? "").Replace(" ", "").ToUpper();
            if (Base.Length != 25 || numeroProcesso.Length > 11)
            {
                return "";
            }
            var Nib = Base.Substring(4, 8) + Base.Substring(12, 11 - numeroProcesso.Length) + numeroProcesso;
            Nib += (98 - Mod97(Nib + "00")).ToString("00");
            var Pais = Base.Substring(0, 2);
            return Pais + (98 - Mod97(Nib + Pais + "00")).ToString("00") + Nib;
        }

        /// <summary>
        /// A valid Portuguese IBAN whose NIB check digits also hold.
        /// </summary>
        public static bool IBAN_Dedicado_Valido(string IBAN)
        {
            var Iban = (IBAN ?? "").Replace(" ", "").ToUpper();
            return IsValidateIBAN(Iban) && Iban.Length == 25 && Iban.StartsWith("PT") && Mod97(Iban.Substring(4)) == 1;
        }

        /// <summary>
        /// Remainder by 97 of the number written by the text, letters counting A=10 ... Z=35.
        /// </summary>
        private static int Mod97(string Texto)
        {
            int Resto = 0;
            foreach (char c in Texto)
            {
                int Valor = char.IsDigit(c) ? c - '0' : c - 'A' + 10;
                Resto = (Resto * (Valor < 10 ? 10 : 100) + Valor) % 97;
            }
            return Resto;
        }
    }
}
