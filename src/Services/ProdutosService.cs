/*
 * Sends local product records to the external invoicing web service and collects the error
 * messages. The constructor reads access record 1 once. When it is missing, a blank record is
 * substituted, so later calls always have a configuration object with a non-null URL.
 * CriaProdutosNoPrimavera either takes a given list or loads one through GetProdutos, then saves
 * each product through a single client.
 */
using System;
using System.Collections.Generic;
using Faturacao.ExternalServices.WebServiceFaturacao;
using Faturacao.API.V1;

namespace Faturacao.Services
{
    public class ProdutosService
    {
        API.V1.ArtigosServicos ApiProdutos;
        API.V1.AcessoAoServico ApiAcesso;
        AcessoServico DadosAcesso;
        
        public ProdutosService(string CnnIdent)
        {
            ApiProdutos = new API.V1.ArtigosServicos(CnnIdent);
            ApiAcesso = new API.V1.AcessoAoServico(CnnIdent);

            DadosAcesso = ApiAcesso.Get(1);
            if (DadosAcesso == null)
            {
                DadosAcesso = new AcessoServico(0, "", "", "", false, false);
            }
            // This also covers a stored record with no URL, so the web service client always
            // receives a string.
            if (DadosAcesso.WsUrl == null)
            {
                DadosAcesso.WsUrl = "";
            }
        }

        /// <summary>
        /// Get os produtos a criar no primavera
        /// </summary>
        /// <returns>The produtos.</returns>
        public List<Artigos> GetProdutos()
        {
            return ApiProdutos.Get(false);
        }

        /// <summary>
        /// Cria os produtos no primavera
        /// </summary>
        /// <returns>The produtos no primavera.</returns>
        public List<string> CriaProdutosNoPrimavera()
        {
            var LstPrimProd = GetProdutos();
            return CriaProdutosNoPrimavera(LstPrimProd);
        }

        /// <summary>
        /// Cria os produtos no primavera
        /// </summary>
        /// <returns>The produtos no primavera.</returns>
        /// <param name="LstProdutos">Lista com produtos para exportar</param>
        public List<string> CriaProdutosNoPrimavera(List<Artigos> LstProdutos)
        {
            List<string> lstErros = new List<string>();
            string ErroProduto = "";

            try
            {
                WsFaturacaoProdutos ws = new WsFaturacaoProdutos(DadosAcesso);
                foreach (var prod in LstProdutos)
                {
                    // A product the service rejects adds its message and the loop carries on with
                    // the next one.
                    if (!ws.GuardarProduto(prod, out ErroProduto))
                    {
                        lstErros.Add(ErroProduto);
                    }
                }
            }
            catch (Exception)
            {
                // An exception stops the remaining products; messages gathered before it are kept
                // and this generic one is appended.
                lstErros.Add("Não foi possivel guardar o produto. Verifique se as definições estão correctas em Diversos->Faturação->Serviços Externos");
            }
            // An empty list means every product was accepted.
            return lstErros;
        }
    }
}
