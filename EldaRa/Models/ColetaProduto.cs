/*
 * Produto is the record returned by the Informacoes lookup, with stock, cost, sale and promotional
 * prices. ObterDadosProduto treats a non-empty Message as a failed lookup. ColetaProduto.Produtos
 * is a static list, so a single instance is shared by the whole process.
 */
using System.Collections.Generic;

namespace EldaRa.Models
{
    public class ColetaProduto
    {
        public static List<Produto> Produtos { get; set; }
    }

    public class Produto
    {
        public int CodProd { get; set; }
        public int CodFormaVenda { get; set; }
        public bool Ativo { get; set; }
        public double QtdFormaVenda { get; set; }
        public string Barra { get; set; }
        public string Descricao { get; set; }
        public string Unidade { get; set; }
        public double EstoqueDeposito { get; set; }
        public double EstoqueGondola { get; set; }
        public double EstoqueTotal { get; set; }
        public double PrecoCusto { get; set; }
        public double PrecoVenda { get; set; }
        public double PrecoVendaPromo { get; set; }
        public bool Promocao { get; set; }

        public string Message { get; set; }
    }
}
