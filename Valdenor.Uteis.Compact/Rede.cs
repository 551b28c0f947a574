/*
 * Resolves this machine's own host name and returns the first listed address that
 * Validar.Internet.IP accepts, or an empty string when none does.
 */
using System.Net;

namespace Valdenor.Uteis.Compact
{
    public class Rede
    {
        public static string GetIp()
        {
            string strRetorno = string.Empty;

            string sHostName = Dns.GetHostName();
            IPHostEntry ipE = Dns.GetHostEntry(sHostName);
            IPAddress[] IpA = ipE.AddressList;

            if ((IpA != null) || (IpA.ToString().Length > 0))
            {
                foreach (IPAddress addr in IpA)
                {
                    if (Validar.Internet.IP(addr.ToString()))
                    {
                        strRetorno = addr.ToString();
                        // Stops at the first match, so the resolver's list order decides the
                        // result.
                        break;
                    }
                }
            }
            return strRetorno;
        }
    }
}
