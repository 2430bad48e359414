/*
 * Generates a payment reference for a document and stores it as a ReferenciaGeradaDocFat through
 * ReferenciasDocService, in two variants. GeraReferencia reads the IFTHENPAY configuration for the
 * connection and passes its entity data to Generator. GeraReferenciaMZ gets its entity from
 * ERVMZHelper and also computes a total with a penalty, taken from the fines configuration. Both
 * split a nine-character reference into three space-separated groups of three before saving it.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using InovarMais.Core.Helper;
using InovarMais.Core;
using IFTHENPAY;
using Faturacao.DBASE;
using Faturacao.DBASE.Models;
using Faturacao.Services;
using Faturacao.API.V2;
using Faturacao.ExternalServices.Domain;

namespace Faturacao
{
    public class IFTHENHELPER
    {
        public static void GeraReferencia(string conIdent, string idDoc, string numeroDoc, decimal totalDoc, DateTime dataDoc, string serieDoc, string Utilizador)
        {

            //get config
            IFTHENPAYConfigAPI config_api = new IFTHENPAYConfigAPI(conIdent);
            IFTHENPAYConfig config = config_api.Get();
            // An inactive configuration ends the call silently, with nothing generated or saved.
            if (!config.Ativo)
            {
                return;
            }
                

            Generator g = new Generator();

            Generator.GeneratorResult resultado = g.Generate(config.Enidade, config.Subentidade, numeroDoc, totalDoc);
            ReferenciasDocService serv = new ReferenciasDocService();
            // A failed generation is not reported; the method returns without saving anything.
            if (resultado.Success)
            {

                string referencia = resultado.Result;
                // Nine characters are split into three groups of three, so 123456789 becomes "123
                // 456 789"; references of any other length are saved unchanged.
                if (referencia.Length == 9)
                {
                    string F1 = String.Concat(referencia.Take(3));
                    string F2 = String.Concat(referencia.Skip(3).Take(3));
                    string F3 = String.Concat(referencia.Skip(6).Take(3));
                    referencia = String.Format("{0} {1} {2}", F1, F2, F3);
                }

                serv.Save(new ReferenciaGeradaDocFat()
                    {
                        Data = dataDoc,
                        IDDoc = idDoc,
                        ReferenciaGerada = referencia,
                        CreatedOn = DateTime.Now,
                        Serie = serieDoc,
                        Numero = numeroDoc
                    },Utilizador);
            }
        }

        public static void GeraReferenciaMZ(string conIdent, string idDoc, string numeroDoc, decimal totalDoc, DateTime dataDoc, string serieDoc, decimal taxaCambioEuroMetical, string Utilizador)
        {
            MultasServices multasService = new MultasServices(conIdent);
            List<Multa> multas = multasService.GetMultas();
            // Only the first fine whose DiaDe equals 11 is used; if there is none, taxa stays 0
            // and the penalty total equals the document total.
            Multa multa = multas.FirstOrDefault(x => x.DiaDe == 11);
            decimal taxa = 0;
            if (multa != null)
            {
                taxa = multa.Taxa;
            }

            

            int mesVenc = dataDoc.Month;
            string entSP = ERVMZHelper.EntidadeDaData1();
            string networkID = ERVMZHelper.EntidadeDaData2();
            decimal valorPagarTotal = totalDoc;
            // taxa is a percentage, so a total of 1000 with taxa 10 gives 1.10 * 1000 = 1100; the
            // next line rounds to two decimals with midpoints away from zero, so 33.33 at 2.5
            // gives 34.16325, stored as 34.16.
            decimal valorPagarTotalComMulta = taxa == 0 ? valorPagarTotal : (1 + (taxa / 100)) * valorPagarTotal;
            valorPagarTotalComMulta = Math.Round(valorPagarTotalComMulta, 2, MidpointRounding.AwayFromZero);
            string valor = valorPagarTotal.ToString();
            string valorRoundValor = valorPagarTotalComMulta.ToString();
            // Removes both separators from the culture-formatted total, so the digits keep the
            // decimal's scale: 1234.50m becomes 123450, but 1234.5m becomes 12345.
            string valorClean = valorPagarTotal.ToString().Replace(",", "").Replace(".", ""); ;
            string valorRoundValorClean = valorPagarTotalComMulta.ToString().Replace(",", "").Replace(".", "");
            // The reference is built from the total without the penalty, the document number with
            // entSP appended, and the month of dataDoc as text.
            string refMB = ERVMZHelper.ReferenciaMB(entSP, numeroDoc + entSP, mesVenc + "", valorClean);

            if (refMB.Length == 9)
            {
                string F1 = String.Concat(refMB.Take(3));
                string F2 = String.Concat(refMB.Skip(3).Take(3));
                string F3 = String.Concat(refMB.Skip(6).Take(3));
                refMB = String.Format("{0} {1} {2}", F1, F2, F3);
            }

            ReferenciasDocService serv = new ReferenciasDocService();
            // Stores both totals and the exchange rate alongside the reference, and leaves the
            // auxiliary reference empty.
            serv.Save(new ReferenciaGeradaDocFat() {
                Data = dataDoc,
                IDDoc = idDoc,
                ReferenciaGerada = refMB,
                ReferenciaGeradaAuxUm = "",
                TaxaDeCambio = taxaCambioEuroMetical,
                ValorTotalReferenciaGerada = valorPagarTotal,
                ValorTotalReferenciaGeradaAuxUm = valorPagarTotalComMulta,
                CreatedOn = DateTime.Now,
                Serie = serieDoc,
                Numero = numeroDoc
            },Utilizador);
            
        }
    }
}
