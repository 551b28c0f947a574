/*
 * RecebimentoMercadoria carries the numNota, cnpj and data that VerificarRecebimento puts in its
 * query, and the reply then replaces it, Existe included. ColetaRecebimentoMercadoria wraps a file
 * name and a list of receipts, each holding its dates as text and barcode lines with qtdNota and
 * qtdEmb. EnviarRecebimentoMercadorias posts it and keeps the reply.
 */
using System.Collections.Generic;

namespace EldaRa.Models
{
    public class RecebimentoMercadoria
    {
        public bool Existe { get; set; }
        public string numNota { get; set; }
        public string cnpj { get; set; }
        public string data { get; set; }
    }

    public class ColetaRecebimentoMercadoria
    {

        public string nomeArquivo { get; set; }
        public List<RecebimentoMercadorias> recebimentos { get; set; }

        public string Message { get; set; }
        public string ModelState { get; set; }
    }

    public class RecebimentoMercadorias
    {
        public string numNota { get; set; }
        public string cnpj { get; set; }
        public string pedido { get; set; }
        public string dataRecebimento { get; set; }
        public string dataColeta { get; set; }
        public string horaColeta { get; set; }
        public List<RecebimentoMercadoriaDetalhes> detalhes { get; set; }

    }

    public class RecebimentoMercadoriaDetalhes
    {
        public string barra { get; set; }
        public double qtdNota { get; set; }
        public double qtdEmb { get; set; }
    }
}
