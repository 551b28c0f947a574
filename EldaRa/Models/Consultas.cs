/*
 * Consultas is static state shared across the program. Each property holds the last object a call
 * built or received, so a send method reads what earlier code stored there and then replaces it
 * with the server's reply. Nothing resets these values between calls; each stays until the next
 * assignment. ColetaImpressao is the label print request, with codFormaVenda, qtdProduto and
 * qtdGondola, plus the reply's Message and ModelState.
 */
using System.Collections.Generic;

namespace EldaRa.Models
{
    public class Consultas
    {
        public static ColetaProduto coletaProduto { get; set; }
        public static Produto produto { get; set; }
        public static ColetaCotacao coletaCotacao { get; set; }
        public static Cotacao cotacao { get; set; }
        public static ColetaBalancoInventario coletaInventario { get; set; }
        public static BalancoInventario inventario { get; set; }
        public static RecebimentoMercadoria recebimentoMercadoria { get; set; }
        public static ColetaRecebimentoMercadoria coletaRecebimentoMercadorias { get; set; }
        public static Scrap scrap { get; set; }
        public static ColetaScrap coletaScrap { get; set; }
        public static List<CentroCusto> centroCusto { get; set; }
        public static PrecoConcorrente precoConcorrente { get; set; }
        public static PrecosConcorrentes precoConcorrentes { get; set; }
        public static ColetaPrecoConcorrentes coletaPrecoConcorrentes { get; set; }
        public static ColetaImpressao coletaImpressao { get; set; }
    }

    public class ColetaImpressao
    {
        public int codFormaVenda { get; set; }
        public int qtdProduto { get; set; }
        public int qtdGondola { get; set; }

        public string Message { get; set; }
        public string ModelState { get; set; }
    }


}
