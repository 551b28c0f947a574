/*
 * Login data kept between runs by SQLite; lembrar '0' stores only the opt-out, and tokenEmpresa
 * and modulo are fixed values.
 */
namespace EldaRa.Models
{
    public class Login
    {
        public string codigo { get; set; }

        public int codLoja { get; set; }

        public string usuario { get; set; }

        public string senha { get; set; }

        public string lembrar { get; set; }

        public string tokenEmpresa { get { return "<TOKEN_EMPRESA>";} }

        public string modulo { get { return "Mobile"; } }
    }
}
