/*
 * Carries one tax code record: the code, description, numeric rate, rate type, and an exemption
 * reason with its own code.
 */
using System;

namespace Faturacao.ExternalServices.Domain
{
    public class CodigosIVA
    {

        public String CodIva { get; set; }
        public String Descricao { get; set; }
        public Double Taxa { get; set; }
        public String MotivoIsencao { get; set; }
        public String TipoTaxa { get; set; }
        public String CodigoMotivoIsencao { get; set; }

        /// <summary>
        /// Every string starts empty and the rate starts at zero, so a default instance has no null
        /// fields.
        /// </summary>
        public CodigosIVA()
        {
            this.CodIva=""; this.Descricao=""; this.Taxa=0; this.MotivoIsencao=""; this.TipoTaxa="";this.CodigoMotivoIsencao="";
        }

        /// <summary>
        /// Values are copied as given, with no checks, so null strings or any rate value pass
        /// straight through.
        /// </summary>
        public CodigosIVA(String CodIVA,String Descricao,Double Taxa,String MotivoIsencao,String TipoTaxa,String CodigoMotivoIsencao)
        {
            this.CodIva = CodIVA;
            this.Descricao = Descricao;
            this.Taxa = Taxa;
            this.MotivoIsencao = MotivoIsencao;
            this.TipoTaxa = TipoTaxa;
            this.CodigoMotivoIsencao = CodigoMotivoIsencao;
        }
    }
}
