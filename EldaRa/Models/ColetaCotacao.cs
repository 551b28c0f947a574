/*
 * Holds quotation data. ObterNovaCotacao fills a single Cotacao, and a non-empty Message there
 * marks failure. EnviarCotacao wraps a copy in the cotacao list and reads Message or ModelState
 * back from the reply.
 */
using System;
using System.Collections.Generic;

namespace EldaRa.Models
{
    public class ColetaCotacao
    {
        public List<Cotacao> cotacao { get; set; }

        public string Message { get; set; }
        public string ModelState { get; set; }
    }

    public class Cotacao
    {
        public DateTime dtCotacao { get; set; }
        public int numeroCotacao { get; set; }
        public string barra { get; set; }
        public double qtd { get; set; }
        public double qtdEmb { get; set; }
        public double qtdTot { get; set; }
        public int codProd { get; set; }
        public string situacao { get; set; }   

        public string Message { get; set; }
    }
}
