using System;
using System.Globalization;
using System.Text;

namespace Valdenor.Uteis.Compact
{
    /// <summary>
    /// Formats values for display and for the limits of database columns.
    /// </summary>
    public class Formatar
    {
        /// <summary>
        /// Cuts Valor to Decimais places without rounding: 3.0301 with 2 gives 3.03.
        /// </summary>
        public static double Truncar(double Valor, int Decimais)
        {
            decimal fator = (decimal)Math.Pow(10, Decimais);
            return (double)(Math.Truncate((decimal)Valor * fator) / fator);
        }

        /// <summary>
        /// Valor is a DateTime or a date text in the current culture; throws when it is no date.
        /// </summary>
        public static string Data(object Valor, string Formato)
        {
            return Convert.ToDateTime(Valor).ToString(Formato);
        }

        public static string Limitar(string Texto, int Tamanho)
        {
            if (Texto == null || Texto.Length <= Tamanho)
            {
                return Texto;
            }

            return Texto.Substring(0, Tamanho);
        }

        public static string SomenteNumeros(string Texto)
        {
            StringBuilder numeros = new StringBuilder();
            foreach (char c in Tratar.String(Texto))
            {
                if (char.IsDigit(c))
                {
                    numeros.Append(c);
                }
            }
            return numeros.ToString();
        }

        /// <summary>
        /// Brazilian money format with Decimais places; Simbolo puts "$ " before it, so that "R" +
        /// Dinheiro(9.99, 2, true) reads "R$ 9,99".
        /// </summary>
        public static string Dinheiro(object Valor, int Decimais, bool Simbolo)
        {
            string texto = Tratar.Double(Valor).ToString("N" + Decimais, new CultureInfo("pt-BR"));
            return (Simbolo ? "$ " : "") + texto;
        }
    }
}
