/*
 * Holds the inventory payload: a list of items with product code, barcode and quantity that
 * EnviarInventario posts, plus the Message and ModelState read from the reply.
 */
using System.Collections.Generic;

namespace EldaRa.Models
{
    public class ColetaBalancoInventario
    {
        public List<BalancoInventario> balancoInventario { get; set; }

        public string Message { get; set; }
        public string ModelState { get; set; }
    }

    public class BalancoInventario
    {
        public int codProd { get; set; }
        public string barra { get; set; }
        public double quantidade { get; set; }
    }
}
