using System.Net;
using System.Net.Sockets;

namespace Valdenor.Uteis.Compact.Validar
{
    public class Tipos
    {
        /// <summary>
        /// True when Valor converts to a date.
        /// </summary>
        public static bool DateTime(object Valor)
        {
            try
            {
                System.Convert.ToDateTime(Valor);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }

    public class Internet
    {
        /// <summary>
        /// True for an IPv4 address in dotted form, such as 192.168.0.10.
        /// </summary>
        public static bool IP(string Texto)
        {
            IPAddress endereco;
            return Tratar.String(Texto).Split('.').Length == 4
                && IPAddress.TryParse(Texto, out endereco)
                && endereco.AddressFamily == AddressFamily.InterNetwork;
        }
    }
}
