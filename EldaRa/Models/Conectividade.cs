/*
 * Static state shared by the whole process; SQLite may fill login at startup and saves it from
 * here.
 */
namespace EldaRa.Models
{
    public class Conectividade
    {
        public static bool IsConnected
        {
            get
            {
                return true;
            }
        }

        public static bool logado { get; set; }

        public static Token token { get; set; }

        public static Login login { get; set; }
        
    }
}
