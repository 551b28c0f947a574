/*
 * Calls a REST web service through a redirecting relay: each method puts its real target address
 * as the url parameter of the relay's GET or POST endpoint, and the DEV setting picks which relay.
 * Each method first checks Conectividade.IsConnected, then builds a RestSharp request and adds the
 * token kept in Conectividade.token as the authorization header. That token comes from
 * RealizarLoginREST, so login must run before the other calls. Request bodies and results pass
 * through static properties of Consultas: send methods serialize the object stored there and then
 * replace it with the deserialized reply. Problems are shown to the user with MessageBox, and
 * lookups return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using EldaRa.Models;
using RestSharp;
using RestSharp.Deserializers;
using RestSharp.Serializers;
using RestSharp.Serialization.Json;

namespace EldaRa.Classes
{
    /// <summary>
    /// All members are static. Each call blocks the calling thread until RestClient.Execute
    /// returns.
    /// </summary>
    public class Servicos
    {
        /// <summary>
        /// The "Redirecionador" setting of App.config: "DEV" sends every call to the development
        /// relay, any other value to the production one.
        /// </summary>
        private static readonly bool DEV = Valdenor.Dados.SQLite.Compact.MobileConfiguration.Settings["Redirecionador"] == "DEV";

        /// <summary>
        /// Static initializers run in textual order, so DEV must stay declared above these fields.
        /// The _DEV constants are compile-time values and may sit below them.
        /// </summary>
        private static readonly string BASE_URL_GET = DEV ? BASE_URL_GET_DEV : @"https://www.servidor.example/redirecionadorWSRest/api/v1/getRedirecionar?url=";
        private const string BASE_URL_GET_DEV = @"http://localhost:44336/api/v1/getRedirecionar?url=";
        private static readonly string BASE_URL_POST = DEV ? BASE_URL_POST_DEV : @"https://www.servidor.example/redirecionadorWSRest/api/v1/postRedirecionar?url=";
        private const string BASE_URL_POST_DEV = @"http://localhost:44336/api/v1/postRedirecionar?url=";

        /// <summary>
        /// False, with the connection message, when no reply came (server unreachable or timed
        /// out); such a reply has no body to read.
        /// </summary>
        private static bool Respondeu(IRestResponse response)
        {
            // Only Completed counts as a reply. A completed reply with an error status still
            // returns true, so callers check the status code or Message themselves.
            if (response.ResponseStatus == ResponseStatus.Completed)
            {
                return true;
            }

            MessageBox.Show("Sem conexão com o servidor, tente novamente!", "Problema de conexão");
            return false;
        }

        #region Login

        /// <summary>
        /// Logs in with the credentials in Conectividade.login and returns true only for a 2xx
        /// reply. On success it sets Conectividade.logado, and the stored token is the one every
        /// later call sends in its authorization header.
        /// </summary>
        internal static bool RealizarLoginREST()
        {
            if (!Conectividade.IsConnected)
            {
                MessageBox.Show("Sem conexão com a internet, tente novamente!", "Problema de conexão");
                return false;
            }

            Login l = Conectividade.login;

            // The login endpoint's own address sits in single quotes after the relay's url=. No
            // authorization header is added, since the token is taken from this reply.
            var client = new RestClient($"{BASE_URL_POST}'https://www.servidor.example/servicosrest/" + "api/Auth/Sambanet'");
            var request = new RestRequest(Method.POST);
            request.AddHeader("content-type", "application/json");
            request.AddHeader("accept", "application/json");
            // The body is the JSON of the Login object. Naming the parameter "application/json"
            // with RequestBody makes RestSharp send it as the raw body with that content type.
            request.AddParameter("application/json", new JsonSerializer().Serialize(l), ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            if (!Respondeu(response))
            {
                return false;
            }

            // The reply is read into Conectividade.token before the status is checked. An error
            // reply therefore also replaces any earlier token, and its Message is what the else
            // branch shows.
            Conectividade.token = new JsonDeserializer().Deserialize<Token>(response);

            // Any status from 200 to 299 counts, e.g. 201. The send methods below accept exactly
            // 200 only.
            if ((int)response.StatusCode >= 200 && (int)response.StatusCode <= 299)
            {
                Conectividade.logado = true;
                Conectividade.token.expiracao = 180;
                return true;
            }
            else
            {
                MessageBox.Show(Conectividade.token.Message);
                return false;
            }
        }

        #endregion

        #region Produto

        /// <summary>
        /// Rebuilds the local product table from the barcode list, one page of up to 10000 entries
        /// per request. It keeps fetching the next page while the server's Paging-Headers reports
        /// one.
        /// </summary>
        internal static void ObterCargaProdutos()
        {
            if (!Conectividade.IsConnected)
            {
                MessageBox.Show("Sem conexão com a internet, tente novamente!", "Problema de conexão");
                return;
            }

            // The table is emptied before the first request. A connection lost on a later page
            // leaves only the pages already written.
            SQLite.ApagarBaseProdutos();

            int pagina = 1;
            string page = string.Empty;

            do
            {
                Token token = Conectividade.token;
                // Example: pagina 2 gives
                // getRedirecionar?url='<wsREST>api/Produto/Barras?pageNumber=2|pageSize=10000'.
                // The target's own parameters are joined with '|' because an '&' would start a new
                // parameter of the relay's query.
                var client = new RestClient($"{BASE_URL_GET}'{token.wsREST}" + $"api/Produto/Barras?pageNumber={pagina}|pageSize=10000'");
                var request = new RestRequest(Method.GET);
                request.AddHeader("authorization", token.token);
                IRestResponse response = client.Execute(request);
                if (!Respondeu(response))
                {
                    return;
                }

                // Each page is a JSON array of barcode strings, added to what earlier pages
                // stored.
                List<string> bar = new JsonDeserializer().Deserialize<List<string>>(response);

                SQLite.GravarCargaProdutos(bar);

                // A page without the header ends the load.
                page = string.Empty;
                if (response.Headers.Any(t => t.Name == "Paging-Headers"))
                {
                    // The header value is searched as plain text for "nextPage":"Yes". A header
                    // with any other content, e.g. "nextPage":"No", ends the loop once this page
                    // is stored.
                    page = response.Headers.FirstOrDefault(t => t.Name == "Paging-Headers").Value.ToString();
                }

                pagina++;

            } while (page.Contains(@"""nextPage"":""Yes"""));
        }

        /// <summary>
        /// Looks a barcode up with tipo=ean and stores the product in Consultas.produto. Success is
        /// judged by an empty Message in the body, not by the status code; a filled Message is
        /// shown and the method returns false.
        /// </summary>
        internal static bool ObterDadosProduto(string barra)
        {
            if (!Conectividade.IsConnected)
            {
                MessageBox.Show("Sem conexão com a internet, tente novamente!", "Problema de conexão");
                return false;
            }

            Token token = Conectividade.token;
            var client = new RestClient($"{BASE_URL_GET}'{token.wsREST}" + $"api/Produto/Informacoes?query={barra}|tipo=ean'");
            var request = new RestRequest(Method.GET);
            request.AddHeader("Authorization", token.token);
            IRestResponse response = client.Execute(request);
            if (!Respondeu(response))
            {
                return false;
            }

            Consultas.produto = new JsonDeserializer().Deserialize<Produto>(response);

            if (string.IsNullOrEmpty(Consultas.produto.Message))
            {
                return true;
            }

            MessageBox.Show(Consultas.produto.Message);
            return false;

        }
        #endregion

        #region Envio Inventário

        /// <summary>
        /// Sends the single item held in Consultas.inventario as a one-element balancoInventario
        /// list, so that item must be set before the call. The reply then replaces
        /// Consultas.coletaInventario.
        /// </summary>
        internal static void EnviarInventario()
        {
            if (!Conectividade.IsConnected)
            {
                MessageBox.Show("Sem conexão com a internet, tente novamente!", "Problema de conexão");
                return;
            }

            Token token = Conectividade.token;
            var client = new RestClient($"{BASE_URL_POST}'{token.wsREST}" + "api/Coletor/BalancoInventario'");
            var request = new RestRequest(Method.POST);
            request.AddHeader("content-type", "application/json");
            request.AddHeader("accept", "application/json");
            request.AddHeader("Authorization", token.token);

            ColetaBalancoInventario col = new ColetaBalancoInventario();
            col.balancoInventario = new List<BalancoInventario>();
            // Only barra, quantidade and codProd are copied into a new object, so the item sent is
            // not tied to later changes of Consultas.inventario.
            col.balancoInventario.Add(new BalancoInventario() { barra = Consultas.inventario.barra, quantidade = Consultas.inventario.quantidade, codProd = Consultas.inventario.codProd });

            Consultas.coletaInventario = col;

            request.AddParameter("application/json", new JsonSerializer().Serialize(Consultas.coletaInventario), ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            if (!Respondeu(response))
            {
                return;
            }
            Consultas.coletaInventario = new JsonDeserializer().Deserialize<ColetaBalancoInventario>(response);

            if ((int)response.StatusCode == 200)
            {
                MessageBox.Show(Consultas.coletaInventario.Message);
            }
            else
            {
                // An error shows ModelState when the server filled it and falls back to Message
                // otherwise.
                MessageBox.Show(string.IsNullOrEmpty(Consultas.coletaInventario.ModelState) ? Consultas.coletaInventario.Message : Consultas.coletaInventario.ModelState);
            }
        }
        #endregion

        #region Envio e Obtenção Recebimento de Mercadoria

        /// <summary>
        /// Posts the receipts held in Consultas.coletaRecebimentoMercadorias and replaces that
        /// object with the reply, so its recebimentos list afterwards is whatever the reply
        /// carries. A 200 shows Message; any other status shows ModelState.
        /// </summary>
        internal static void EnviarRecebimentoMercadorias()
        {
            if (!Conectividade.IsConnected)
            {
                MessageBox.Show("Sem conexão com a internet, tente novamente!", "Problema de conexão");
                return;
            }

            Token token = Conectividade.token;
            var client = new RestClient($"{BASE_URL_POST}'{token.wsREST}" + "api/Coletor/RecebimentoMercadorias'");
            var request = new RestRequest(Method.POST);
            request.AddHeader("content-type", "application/json");
            request.AddHeader("accept", "application/json");
            request.AddHeader("Authorization", token.token);
            request.AddParameter("application/json", new JsonSerializer().Serialize(Consultas.coletaRecebimentoMercadorias), ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            if (!Respondeu(response))
            {
                return;
            }
            Consultas.coletaRecebimentoMercadorias = new JsonDeserializer().Deserialize<ColetaRecebimentoMercadoria>(response);

            if ((int)response.StatusCode == 200)
            {
                MessageBox.Show(Consultas.coletaRecebimentoMercadorias.Message);
            }
            else
            {
                MessageBox.Show(Consultas.coletaRecebimentoMercadorias.ModelState);
            }
            
        }

        /// <summary>
        /// Queries with numNota, cnpj and data from Consultas.recebimentoMercadoria and overwrites
        /// that same object with the reply, so Existe and the three values come from the server
        /// afterwards. The status code is not checked, so an error body is deserialized into it
        /// too.
        /// </summary>
        internal static void VerificarRecebimento()
        {
            if (!Conectividade.IsConnected)
            {
                MessageBox.Show("Sem conexão com a internet, tente novamente!", "Problema de conexão");
                return;
            }

            Token token = Conectividade.token;
            var client = new RestClient($"{BASE_URL_GET}'{token.wsREST}" + $"api/Coletor/RecebimentoMercadorias?numNota={Consultas.recebimentoMercadoria.numNota}|cnpj={Consultas.recebimentoMercadoria.cnpj}|dtEntrada={Consultas.recebimentoMercadoria.data}'");
            var request = new RestRequest(Method.GET);
            request.AddHeader("authorization", token.token);
            IRestResponse response = client.Execute(request);
            if (!Respondeu(response))
            {
                return;
            }
            Consultas.recebimentoMercadoria = new JsonDeserializer().Deserialize<RecebimentoMercadoria>(response);
        }

        #endregion

        #region Envio e Obtenção Scrap

        /// <summary>
        /// Same send pattern as the receipts: posts Consultas.coletaScrap as it stands, stores the
        /// reply in its place, and shows Message on 200 or ModelState otherwise.
        /// </summary>
        internal static void EnviarScrap()
        {
            if (!Conectividade.IsConnected)
            {
                MessageBox.Show("Sem conexão com a internet, tente novamente!", "Problema de conexão");
                return;
            }

            Token token = Conectividade.token;
            var client = new RestClient($"{BASE_URL_POST}'{token.wsREST}" + "api/Coletor/Scrap'");
            var request = new RestRequest(Method.POST);
            request.AddHeader("content-type", "application/json");
            request.AddHeader("accept", "application/json");
            request.AddHeader("Authorization", token.token);
            request.AddParameter("application/json", new JsonSerializer().Serialize(Consultas.coletaScrap), ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            if (!Respondeu(response))
            {
                return;
            }
            Consultas.coletaScrap = new JsonDeserializer().Deserialize<ColetaScrap>(response);

            if ((int)response.StatusCode == 200)
            {
                MessageBox.Show(Consultas.coletaScrap.Message);
            }
            else
            {
                MessageBox.Show(Consultas.coletaScrap.ModelState);
            }

        }

        #endregion

        #region Envio e Obtenção de Cotação

        /// <summary>
        /// Fetches a quotation into Consultas.cotacao. As with the product lookup, true means the
        /// reply had no Message; a Message is shown and the method returns false.
        /// </summary>
        internal static bool ObterNovaCotacao()
        {
            if (!Conectividade.IsConnected)
            {
                MessageBox.Show("Sem conexão com a internet, tente novamente!", "Problema de conexão");
                return false;
            }

            Token t = Conectividade.token;
            var client = new RestClient($"{BASE_URL_GET}'{t.wsREST}" + "api/Coletor/Cotacao'");
            var request = new RestRequest(Method.GET);
            request.AddHeader("authorization", t.token);
            IRestResponse response = client.Execute(request);
            if (!Respondeu(response))
            {
                return false;
            }
            Consultas.cotacao = new JsonDeserializer().Deserialize<Cotacao>(response);

            if (string.IsNullOrEmpty(Consultas.cotacao.Message))
            {
                return true;
            }

            MessageBox.Show(Consultas.cotacao.Message);
            return false;
        }

        internal static void EnviarCotacao()
        {
            if (!Conectividade.IsConnected)
            {
                MessageBox.Show("Sem conexão com a internet, tente novamente!", "Problema de conexão");
                return;
            }

            Token token = Conectividade.token;

            var client = new RestClient($"{BASE_URL_POST}'{token.wsREST}" + "api/Coletor/Cotacao'");
            var request = new RestRequest(Method.POST);
            request.AddHeader("content-type", "application/json");
            request.AddHeader("accept", "application/json");
            request.AddHeader("Authorization", token.token);
            ColetaCotacao cc = new ColetaCotacao();
            cc.cotacao = new List<Cotacao>();
            // The fetched quotation's fields are copied into a fresh item with situacao fixed to
            // "WW". Message is not copied, so an earlier server message is not sent back.
            cc.cotacao.Add(new Cotacao() { barra = Consultas.cotacao.barra, codProd = Consultas.cotacao.codProd, dtCotacao = Consultas.cotacao.dtCotacao, numeroCotacao = Consultas.cotacao.numeroCotacao, qtd = Consultas.cotacao.qtd, qtdEmb = Consultas.cotacao.qtdEmb, qtdTot = Consultas.cotacao.qtdTot, situacao = "WW" });

            Consultas.coletaCotacao = cc;
            request.AddParameter("application/json", new JsonSerializer().Serialize(Consultas.coletaCotacao), ParameterType.RequestBody);

            IRestResponse response = client.Execute(request);
            if (!Respondeu(response))
            {
                return;
            }

            // The reply replaces Consultas.coletaCotacao, while Consultas.cotacao keeps the values
            // that were sent.
            Consultas.coletaCotacao = new JsonDeserializer().Deserialize<ColetaCotacao>(response);

            if ((int)response.StatusCode == 200)
            {
                MessageBox.Show(Consultas.coletaCotacao.Message);
            }
            else
            {
                MessageBox.Show(Consultas.coletaCotacao.ModelState);
            }
        }

        #endregion

        #region Centro de Custo

        /// <summary>
        /// Loads the CentroCusto list into Consultas.centroCusto. The status code is not inspected,
        /// and when no reply comes the previous list stays.
        /// </summary>
        internal static void ObterCentroCusto()
        {
            if (!Conectividade.IsConnected)
            {
                MessageBox.Show("Sem conexão com a internet, tente novamente!", "Problema de conexão");
                return;
            }

            Token token = Conectividade.token;
            var client = new RestClient($"{BASE_URL_GET}'{token.wsREST}" + "api/Common/CentroCusto'");
            var request = new RestRequest(Method.GET);
            request.AddHeader("authorization", token.token);
            IRestResponse response = client.Execute(request);
            if (!Respondeu(response))
            {
                return;
            }

            Consultas.centroCusto = new JsonDeserializer().Deserialize<List<CentroCusto>>(response);
        }
        #endregion

        #region Preco Concorrente

        /// <summary>
        /// data becomes a path segment, e.g. api/Coletor/PrecoConcorrente/&lt;data&gt;. The whole
        /// reply tree goes to Consultas.coletaPrecoConcorrentes, and an empty Message means
        /// success.
        /// </summary>
        internal static bool ObterPrecoConcorrentes(string data)
        {
            if (!Conectividade.IsConnected)
            {
                MessageBox.Show("Sem conexão com a internet, tente novamente!", "Problema de conexão");
                return false;
            }

            Token token = Conectividade.token;
            var client = new RestClient($"{BASE_URL_GET}'{token.wsREST}" + $"api/Coletor/PrecoConcorrente/{data}'");
            var request = new RestRequest(Method.GET);
            request.AddHeader("authorization", token.token);
            IRestResponse response = client.Execute(request);
            if (!Respondeu(response))
            {
                return false;
            }

            Consultas.coletaPrecoConcorrentes = new JsonDeserializer().Deserialize<ColetaPrecoConcorrentes>(response);

            if (string.IsNullOrEmpty(Consultas.coletaPrecoConcorrentes.Message))
            {
                return true;
            }

            MessageBox.Show(Consultas.coletaPrecoConcorrentes.Message);
            return false;
        }

        /// <summary>
        /// Posts the current Consultas.coletaPrecoConcorrentes. Only the authorization header is
        /// set here; the body's content type comes from the RequestBody parameter name.
        /// </summary>
        internal static void EditarPrecoConcorrente()
        {
            if (!Conectividade.IsConnected)
            {
                MessageBox.Show("Sem conexão com a internet, tente novamente!", "Problema de conexão");
                return;
            }

            Token t = Conectividade.token;
            var client = new RestClient($"{BASE_URL_POST}'{t.wsREST}" + "api/Coletor/PrecoConcorrente'");
            var request = new RestRequest(Method.POST);
            request.AddHeader("authorization", t.token);
            request.AddParameter("application/json", new JsonSerializer().Serialize(Consultas.coletaPrecoConcorrentes), ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            if (!Respondeu(response))
            {
                return;
            }
            // From here the object holds the server's reply. The edited lists remain only if the
            // reply carries them.
            Consultas.coletaPrecoConcorrentes = new JsonDeserializer().Deserialize<ColetaPrecoConcorrentes>(response);


            if ((int)response.StatusCode == 200)
            {
                MessageBox.Show(Consultas.coletaPrecoConcorrentes.Message);
            }
            else
            {
                MessageBox.Show(Consultas.coletaPrecoConcorrentes.ModelState);
            }
        }

        #endregion

        #region Impressão Etiquetas

        /// <summary>
        /// Posts Consultas.coletaImpressao. A 200 shows a fixed success text and ignores the
        /// reply's Message; any other status shows Message.
        /// </summary>
        internal static void EnviarEtiquetas()
        {
            if (!Conectividade.IsConnected)
            {
                MessageBox.Show("Sem conexão com a internet, tente novamente!", "Problema de conexão");
                return;
            }

            Token t = Conectividade.token;
            var client = new RestClient($"{BASE_URL_POST}'{t.wsREST}" + "api/Produto/ImpressaoEtiqueta'");
            var request = new RestRequest(Method.POST);
            request.AddHeader("content-type", "application/json");
            request.AddHeader("accept", "application/json");
            request.AddHeader("Authorization", t.token);
            request.AddParameter("application/json", new JsonSerializer().Serialize(Consultas.coletaImpressao), ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            if (!Respondeu(response))
            {
                return;
            }
            Consultas.coletaImpressao = new JsonDeserializer().Deserialize<ColetaImpressao>(response);

            if ((int)response.StatusCode == 200)
            {
                MessageBox.Show("Etiqueta enviada para impressão com sucesso.");
            }
            else
            {
                MessageBox.Show(Consultas.coletaImpressao.Message);
            }
        }

        #endregion
    }

}
