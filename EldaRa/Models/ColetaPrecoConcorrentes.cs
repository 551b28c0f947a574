/*
 * Holds competitor prices in three levels: the collection holds PrecosConcorrentes groups, and
 * each group has a code, a description and its PrecoConcorrente items per competitor and barcode.
 * ObterPrecoConcorrentes fills the whole tree from one reply, and EditarPrecoConcorrente posts the
 * same shape back. Message and ModelState carry the server's answer.
 */
using System.Collections.Generic;

namespace EldaRa.Models
{
    public class ColetaPrecoConcorrentes
    {
        public List<PrecosConcorrentes> precosConcorrentes { get; set; }

        public string Message { get; set; }

        public string ModelState { get; set; }
    }

    public class PrecosConcorrentes
    {
        public int codConcorrentePrecos { get; set; }

        public string descricao { get; set; }

        public List<PrecoConcorrente> precoConcorrente { get; set; }
    }

    public class PrecoConcorrente
    {
        public int codConcorrentePrecosItem { get; set; }

        public int codConcorrente { get; set; }

        public string nomeConcorrente { get; set; }

        public int codFormaVenda { get; set; }

        public string barra { get; set; }

        public string descricao { get; set; }

        public double precoVenda { get; set; }
    }
}
