/*
 * Carries a document's state as returned by the state lookup: its name, header id, state text and
 * a cancelled flag. Anulado stays false in the parameterless constructor.
 */
using System;

namespace Faturacao.ExternalServices.Domain
{
	public class EstadoDocumento
	{
		public string Documento { get; set; }
		public string IdCabecDoc { get; set; }
		public string Estado { get; set; }
		public Boolean Anulado { get; set; }

		public EstadoDocumento() 
		{
			Documento = "";
			IdCabecDoc = "";
			Estado = "";
		}
		public EstadoDocumento(string Doc, string Id, string Estado, bool Anulado)
		{
			Documento = Doc;
			IdCabecDoc = Id;
			this.Estado = Estado;
			this.Anulado = Anulado;
		}
	}

}
