/*
 * Plain data holder with a token, its expiracao, a wsREST text, store names and a Message.
 */
namespace EldaRa.Models
{
    public class Token
    {
        public string token { get; set; }

        public int expiracao { get; set; }

        public string wsREST { get; set; }

        public string nomeLoja { get; set; }

        public string fantasia { get; set; }

        public string usuarioLogado { get; set; }

        public string Message { get; set; }
    }
}
