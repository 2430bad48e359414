/*
 * Holds one printed-document result from the print endpoints: ids, a message, the file as a byte
 * list, and success and error flags. The parameterless constructor gives empty strings, a null
 * Fich and both flags false.
 */
using System.Collections.Generic;

namespace Faturacao.ExternalServices.Domain
{
	public class DadosDocumentoImpresso
	{
		public string Id { get; set; }
		public string Doc { get; set; }
		public string Msg { get; set; }
		public List<byte> Fich { get; set; }
		public bool Success { get; set; }
		public bool ErrorException { get; set; }

		public DadosDocumentoImpresso() {
			this.Id = "";
			this.Doc = "";
			this.Msg = "";
			this.Fich = null;
			this.Success = false;
			this.ErrorException = false;
		}

		public DadosDocumentoImpresso(string Id, string Doc, string Msg, bool Success, List<byte> Fich, bool ErrorException)
		{
			this.Id = Id;
			this.Doc = Doc;
			this.Msg = Msg;
			this.Fich = Fich;
			this.Success = Success;
			this.ErrorException = ErrorException;
		}
	}
}
