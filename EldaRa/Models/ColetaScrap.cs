/*
 * Holds the payload that EnviarScrap posts: a list of Scrap items, each naming a product by
 * barcode, codProd and codFormaVenda. Each item also has a date, a note, quantities, unit and cost
 * prices, codCCusto and codMotivo. Message and ModelState come from the reply.
 */
using System;
using System.Collections.Generic;

namespace EldaRa.Models
{
    public class ColetaScrap
    {
        public List<Scrap> scrap { get; set; }

        public string Message { get; set; }
        public string ModelState { get; set; }
    }

    public class Scrap
    {
        public string barra { get; set; }
        public int codProd { get; set; }
        public int codFormaVenda { get; set; }
        public DateTime dtScrap { get; set; }
        public string observacao { get; set; }
        public double qtd { get; set; }
        public double qtdFormaVenda { get; set; }
        public double precoUnit { get; set; }
        public double precoCust { get; set; }
        public string codCCusto { get; set; }
        public int codMotivo { get; set; }
    }
}
