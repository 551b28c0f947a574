namespace EldaRa.Models
{
    public class Conectividade
    {
        public static bool IsConnected
        {
            get
            {
                bool b = true;
                return b;
            }
        }

        public static bool logado { get; set; }

        public static Token token { get; set; }

        public static Login login { get; set; }
        
    }
}
