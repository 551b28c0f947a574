/*
 * Converts loosely typed values, such as database column values, into typed results. Null and
 * DBNull map to a caller default, and conversion failures are caught and return that default,
 * except in the one-argument DateTime and Date, which throw. The nested Sql struct turns values
 * into text for concatenation into SQL statements: it doubles apostrophes inside quoted strings,
 * writes numbers with a dot decimal mark and gives the bare keyword NULL for missing input. It
 * also maps SqlException numbers to messages. The nested SQLite struct formats dates through the
 * top-level converters and quotes them with Sql.Varchar.
 */
using System;
using System.Data.SqlClient;
using System.Globalization;

namespace Valdenor.Uteis.Compact
{
    public struct Tratar
    {
        /// <summary>
        /// Throws for null or DBNull so that the caller's catch block returns its default; Byte and
        /// Object use this instead of an explicit check.
        /// </summary>
        private static void TratarValor(object Valor)
        {
            if ((Valor == DBNull.Value) || (Valor == null))
            {
                throw new Exception();
            }
        }

        public static double Double(object Valor)
        {
            return Double(Valor, 0);
        }

        public static double Double(object Valor, double Padrao)
        {
            return Double(Valor, Padrao, null);
        }

        /// <summary>
        /// With no culture, parsing uses the current thread culture, so the text "1,5" reads as 1.5
        /// or as 15 depending on locale. Passing a CultureInfo fixes the separators.
        /// </summary>
        public static double Double(object Valor, double Padrao, CultureInfo cultura)
        {
            try
            {
                if ((Valor == DBNull.Value) || (Valor == null))
                {
                    return Padrao;
                }

                if (cultura == null)
                {
                    return Convert.ToDouble(Valor);
                }
                else
                {
                    return Convert.ToDouble(Valor, cultura.NumberFormat);
                }
            }
            catch (Exception e)
            {
                return Padrao;
            }
        }

        public static decimal Decimal(object Valor)
        {
            return Decimal(Valor, 0);
        }

        public static decimal Decimal(object Valor, decimal Padrao)
        {
            return Decimal(Valor, Padrao, null);
        }

        /// <summary>
        /// Follows the same rules as Double: null, DBNull or any failed conversion, including
        /// overflow, returns Padrao.
        /// </summary>
        public static decimal Decimal(object Valor, decimal Padrao, CultureInfo cultura)
        {
            try
            {
                if ((Valor == DBNull.Value) || (Valor == null))
                {
                    return Padrao;
                }

                if (cultura == null)
                {
                    return Convert.ToDecimal(Valor);
                }
                else
                {
                    return Convert.ToDecimal(Valor, cultura.NumberFormat);
                }
            }
            catch (Exception e)
            {
                return Padrao;
            }
        }

        public static byte Byte(object Valor)
        {
            return Byte(Valor, 0);
        }

        public static byte Byte(object Valor, byte Padrao)
        {
            try
            {
                // Null or DBNull throws here and lands in the catch. Values outside 0..255 fail in
                // Convert.ToByte and also return Padrao.
                TratarValor(Valor);

                return Convert.ToByte(Valor);
            }
            catch (Exception e)
            {
                return Padrao;
            }
        }

        public static int Int(object Valor)
        {
            return Int(Valor, 0);
        }

        /// <summary>
        /// Convert.ToInt32 rounds fractional numbers to the nearest even integer (2.5 gives 2, 3.5
        /// gives 4) rather than truncating. Overflow or unparsable text returns Padrao.
        /// </summary>
        public static int Int(object Valor, int Padrao)
        {
            try
            {
                if ((Valor == DBNull.Value) || (Valor == null))
                {
                    return Padrao;
                }

                return Convert.ToInt32(Valor);
            }
            catch (Exception e)
            {
                return Padrao;
            }
        }

        public static short Int16(object Valor)
        {
            return Int16(Valor, 0);
        }

        public static short Int16(object Valor, short Padrao)
        {
            try
            {
                if ((Valor == DBNull.Value) || (Valor == null))
                {
                    return Padrao;
                }

                return Convert.ToInt16(Valor);
            }
            catch (Exception e)
            {
                return Padrao;
            }
        }

        public static long Int64(object Valor)
        {
            return Int64(Valor, 0);
        }

        public static long Int64(object Valor, long Padrao)
        {
            try
            {
                if ((Valor == DBNull.Value) || (Valor == null))
                {
                    return Padrao;
                }

                return Convert.ToInt64(Valor);
            }
            catch (Exception e)
            {
                return Padrao;
            }
        }

        public static string String(object Valor)
        {
            return String(Valor, "");
        }

        /// <summary>
        /// Both null and DBNull become Padrao, which the Sql helpers rely on when they treat an
        /// empty result as missing input.
        /// </summary>
        public static string String(object Valor, string Padrao)
        {
            try
            {
                if ((Valor == DBNull.Value) || (Valor == null))
                {
                    return Padrao;
                }

                return Convert.ToString(Valor);
            }
            catch (Exception e)
            {
                return Padrao;
            }
        }

        public static object Object(object Valor)
        {
            return Object(Valor, null);
        }

        public static object Object(object Valor, object Padrao)
        {
            try
            {
                TratarValor(Valor);

                // An object whose text is empty, such as an empty string, is also treated as
                // missing.
                if (Valor.ToString() == "")
                {
                    return Padrao;
                }

                return Valor;
            }
            catch (Exception e)
            {
                return Padrao;
            }
        }

        public static char Char(object Valor)
        {
            return Char(Valor, '\0');
        }

        /// <summary>
        /// Convert.ToChar accepts only one-character strings or numeric codes in range; anything
        /// else throws and yields Padrao.
        /// </summary>
        public static char Char(object Valor, char Padrao)
        {
            try
            {
                if ((Valor == DBNull.Value) || (Valor == null))
                {
                    return Padrao;
                }

                return Convert.ToChar(Valor);
            }
            catch (Exception e)
            {
                return Padrao;
            }
        }

        public static string Time(DateTime Valor)
        {
            return Time(Valor, "00:00");
        }

        /// <summary>
        /// Formats only the hour and minutes in 24-hour form; Padrao is returned only if
        /// Formatar.Data throws.
        /// </summary>
        public static string Time(DateTime Valor, string Padrao)
        {
            try
            {
                return Formatar.Data(Valor, "HH:mm");
            }
            catch (Exception e)
            {
                return Padrao;
            }
        }

        public static DateTime DateTime(object Valor)
        {
            try
            {
                return Convert.ToDateTime(Valor);
            }
            catch (Exception e)
            {
                // Any conversion failure, including DBNull, is replaced by a plain Exception with
                // this message, and the original exception is discarded.
                throw new Exception("DateTime inválido!");
            }
        }

        public static DateTime DateTime(object Valor, DateTime Padrao)
        {
            try
            {
                if ((Valor == DBNull.Value) || (Valor == null))
                {
                    return Padrao;
                }

                return Convert.ToDateTime(Valor);
            }
            catch (Exception e)
            {
                return Padrao;
            }
        }

        /// <summary>
        /// Drops the time part; failures throw the same way as in DateTime(object).
        /// </summary>
        public static DateTime Date(object Valor)
        {
            try
            {
                return Convert.ToDateTime(Valor).Date;
            }
            catch (Exception e)
            {
                throw new Exception("DateTime inválido!");
            }
        }

        /// <summary>
        /// The default is also cut to midnight, so every path returns a pure date.
        /// </summary>
        public static DateTime Date(object Valor, DateTime Padrao)
        {
            try
            {
                if ((Valor == DBNull.Value) || (Valor == null))
                {
                    return Padrao.Date;
                }

                return Convert.ToDateTime(Valor).Date;
            }
            catch (Exception e)
            {
                return Padrao.Date;
            }
        }

        /// <summary>
        /// Returns true for "1", "S" or "Y" in any case with surrounding spaces. Otherwise the
        /// result comes from Convert.ToBoolean, which accepts "true"/"false" text and numbers, with
        /// non-zero counting as true. Any value it rejects, such as the text "N" or "0", returns
        /// false.
        /// </summary>
        public static bool Boolean(object Valor)
        {
            try
            {
                // A null Valor throws here, and the empty catch lets it fall through to the second
                // attempt.
                string val = Valor.ToString().ToUpper().Trim();
                if (val.Equals("1") || val.Equals("S") || val.Equals("Y"))
                {
                    return true;
                }
            }
            catch (Exception)
            { }

            try
            {
                return Convert.ToBoolean(Valor);
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public static decimal Modulo(decimal Valor)
        {
            return Math.Abs(Valor);
        }

        public static double Modulo(double Valor)
        {
            return Math.Abs(Valor);
        }

        public static float Modulo(float Valor)
        {
            return Math.Abs(Valor);
        }

        /// <summary>
        /// Math.Abs throws OverflowException for int.MinValue, because its positive value does not
        /// fit in an int.
        /// </summary>
        public static int Modulo(int Valor)
        {
            return Math.Abs(Valor);
        }

        /// <summary>
        /// Builds text fragments meant to be concatenated into SQL Server statements; each method
        /// returns either a literal or the bare keyword NULL.
        /// </summary>
        public struct Sql
        {
            public static string Numeric(object Valor)
            {
                return Numeric(Valor, -1, true);
            }

            public static string Numeric(object Valor, bool SeZeroRetornarNull)
            {
                return Numeric(Valor, -1, SeZeroRetornarNull);

            }

            public static string Numeric(object Valor, int Precisao)
            {
                return Numeric(Valor, Precisao, true);
            }

            /// <summary>
            /// Renders a number as SQL text with a dot decimal mark. A non-negative Precisao first
            /// formats with "N" and that many decimals, then parses the text back, which rounds the
            /// value; -1 skips this step. Zero becomes NULL when SeZeroRetornarNull is set, and any
            /// failure returns NULL or 0 by the same flag.
            /// </summary>
            public static string Numeric(object Valor, int Precisao, bool SeZeroRetornarNull)
            {
                try
                {
                    double resultado = 0;
                    string num = "";
                    if (Precisao >= 0)
                    {
                        // Example in a comma-decimal culture: 1234.567 with Precisao 2 formats as
                        // "1.234,57" and parses back to 1234.57 in that same culture.
                        resultado = Tratar.Double(string.Format("{0:N" + Precisao + "}", Valor));
                    }
                    else
                    {
                        resultado = Tratar.Double(Valor);
                    }

                    // Double.ToString uses the current culture, so the decimal mark may be a
                    // comma; the steps below normalise it.
                    num = resultado.ToString();
                    // When both marks appear, whichever comes first is taken as the thousands
                    // separator and removed, which leaves the other as the decimal mark.
                    if (num.Contains(".") && num.Contains(","))
                    {
                        int ponto = num.IndexOf(".");
                        int virgula = num.IndexOf(",");
                        if (ponto < virgula)
                        {
                            num = num.Replace(".", "");
                        }
                        else
                        {
                            num = num.Replace(",", "");
                        }
                    }
                    // Example: "1234,5" becomes "1234.5". Currency and percent symbols and spaces
                    // are stripped.
                    num = num.Replace(",", ".").Replace("R", "").Replace("$", "").Replace("%", "").Replace(" ", "");

                    // Unparsable input has already become 0 through Tratar.Double's default, so it
                    // also turns into NULL when this flag is set.
                    if (SeZeroRetornarNull & (resultado == 0))
                    {
                        num = "NULL";
                    }

                    return num;

                }
                catch (Exception)
                {
                    return (SeZeroRetornarNull ? "NULL" : "0");
                }
            }

            public static string DateTime(object Valor)
            {
                return DateTime(Valor, true, null);
            }

            public static string DateTime(object Valor, DateTime Padrao)
            {
                return DateTime(Valor, true, Padrao);
            }

            public static string Date(object Valor)
            {
                return DateTime(Valor, false, null);
            }

            public static string Date(object Valor, DateTime Padrao)
            {
                return DateTime(Valor, false, Padrao);
            }

            /// <summary>
            /// Serves the public DateTime and Date overloads: Hora chooses whether the time and
            /// milliseconds are kept, and a null Padrao means no fallback. Null, DBNull or empty
            /// text use Padrao if one is given and otherwise give NULL; values that cannot be
            /// converted also give NULL, because Tratar.DateTime throws.
            /// </summary>
            private static string DateTime(object Valor, bool Hora, object Padrao)
            {
                try
                {
                    if ((Valor == null) || (Valor.ToString() == ""))
                    {
                        if (Padrao == null)
                        {
                            return "NULL";
                        }

                        Valor = Padrao;
                    }

                    // Style 103 tells CONVERT to read the day before the month, matching the
                    // dd-MM-yyyy pattern written here.
                    return ("CONVERT(datetime, '" + string.Format(Hora ? "{0:dd-MM-yyyy HH:mm:ss.fff}" : "{0:dd-MM-yyyy}", Tratar.DateTime(Valor)) + "', 103)");
                }
                catch (Exception)
                {
                    return "NULL";
                }
            }

            /// <summary>
            /// Passes SeZeroRetornarNull as false so that a falso of 0 is written as 0 rather than
            /// NULL.
            /// </summary>
            public static string Boolean(object valor, int verdadeiro, int falso)
            {
                if (Tratar.Boolean(valor))
                {
                    return Numeric(verdadeiro, false);
                }

                return Numeric(falso, false);
            }

            public static string Boolean(object valor, char verdadeiro, char falso)
            {
                if (Tratar.Boolean(valor))
                {
                    return Varchar(verdadeiro);
                }

                return Varchar(falso);
            }

            /// <summary>
            /// An empty or null chosen string becomes NULL, since Varchar treats empty text as
            /// missing.
            /// </summary>
            public static string Boolean(object valor, string verdadeiro, string falso)
            {
                if (Tratar.Boolean(valor))
                {
                    return Varchar(verdadeiro);
                }

                return Varchar(falso);
            }

            public static string Varchar(object Valor)
            {
                return Varchar(Valor, 0, "NULL");
            }

            public static string Varchar(object Valor, int Tamanho)
            {
                return Varchar(Valor, Tamanho, "NULL");
            }

            public static string Varchar(object Valor, string Padrao)
            {
                return Varchar(Valor, 0, Padrao);
            }

            /// <summary>
            /// Quotes text as a SQL string literal, cut to Tamanho characters through
            /// Formatar.Limitar when Tamanho is positive. Empty input (null, DBNull or "") returns
            /// the bare NULL only when Padrao is exactly "NULL"; any other Padrao is sent through
            /// the catch, which quotes it instead.
            /// </summary>
            public static string Varchar(object Valor, int Tamanho, string Padrao)
            {
                string aux = "";
                try
                {
                    if (Tratar.String(Valor) == "")
                    {
                        if (Padrao.Equals("NULL"))
                        {
                            return Padrao;
                        }
                        else
                        {
                            throw new Exception();
                        }
                    }

                    // Trimming happens after the emptiness check, so whitespace-only input yields
                    // the empty literal '' rather than NULL.
                    aux = Tratar.String(Valor).Trim();
                    if (Tamanho > 0)
                    {
                        aux = Formatar.Limitar(aux, Tamanho);
                    }

                    // Doubling keeps the value inside one literal: it's becomes 'it''s'. This runs
                    // after Limitar, so the length cut cannot split a doubled pair.
                    aux = aux.Replace("'", "''");

                    aux = "'" + aux + "'";
                }
                catch (Exception)
                {
                    aux = "NULL";
                    // This comparison ignores case, unlike the exact check above, so a Padrao such
                    // as "null" still yields NULL here.
                    if (Tratar.String(Padrao).ToUpper() != "NULL")
                    {
                        if (Tamanho > 0)
                        {
                            aux = "'" + Formatar.Limitar(Padrao, Tamanho).Replace("'", "''") + "'";
                        }
                        else
                        {
                            aux = "'" + Padrao.Replace("'", "''") + "'";
                        }
                    }
                }

                return aux;
            }

            public static string Text(object Valor)
            {
                return Text(Valor, "NULL");
            }

            /// <summary>
            /// Follows the same rules as Varchar, without a length limit.
            /// </summary>
            public static string Text(object Valor, string Padrao)
            {
                string aux = "";
                try
                {
                    if (Tratar.String(Valor) == "")
                    {
                        if (Padrao.Equals("NULL"))
                        {
                            return Padrao;
                        }
                        else
                        {
                            throw new Exception();
                        }
                    }
                    aux = Tratar.String(Valor).Trim();
                    aux = aux.Replace("'", "''");

                    aux = "'" + aux + "'";
                }
                catch (Exception)
                {
                    aux = "NULL";
                    if (Tratar.String(Padrao).ToUpper() != "NULL")
                    {
                        aux = "'" + Padrao.Replace("'", "''") + "'";
                    }
                }

                return aux;
            }

            /// <summary>
            /// Turns the four listed error numbers into fixed Portuguese messages, and any other
            /// into the number, a dash and the original message.
            /// </summary>
            public static string SqlException(SqlException Excecao)
            {
                string strRetorno = "";

                switch (Excecao.Number)
                {
                    case 105:
                        strRetorno = "Caracter apóstrofe inválido";
                        break;
                    case 2627:
                        strRetorno = "Registro já existente";
                        break;
                    case 547:
                        strRetorno = "Registro contém dependentes";
                        break;
                    case 8115:
                        strRetorno = "Valor númerico excedeu o limite";
                        break;
                    default:
                        strRetorno = Excecao.Number + " - " + Excecao.Message;
                        break;
                }

                return strRetorno;

            }

            /// <summary>
            /// Uses the same mapping as SqlException, but keeps the number separately and, for
            /// unlisted numbers, returns the original message without the number prefix.
            /// </summary>
            public static DadosSqlException SqlException2(SqlException Excecao) {
                switch(Excecao.Number) { 
                    case 105:
                        return new DadosSqlException(Excecao.Number, "Caracter apóstrofe inválido");
                    case 2627:
                        return new DadosSqlException(Excecao.Number, "Registro já existente");
                    case 547:
                        return new DadosSqlException(Excecao.Number, "Registro contém dependentes");
                    case 8115:
                        return new DadosSqlException(Excecao.Number, "Valor númerico excedeu o limite");
                    default:
                        return new DadosSqlException(Excecao.Number, Excecao.Message);
                }

            }

            /// <summary>
            /// Holds a read-only pair of error number and message, set once in the constructor.
            /// </summary>
            public class DadosSqlException {
                private int intCodigo;
                private string strDescricao;

                public DadosSqlException(int codigo, string descricao)
                {
                    this.intCodigo = codigo;
                    this.strDescricao = descricao;
                }

                public int Codigo {
                    get { return this.intCodigo; }
                }

                public string Descricao {
                    get { return this.strDescricao; }
                }
            }
        }

        /// <summary>
        /// Date helpers for SQLite statements, which write dates as quoted text in year-month-day
        /// order.
        /// </summary>
        public struct SQLite
        {
            public static string DateTime(object Valor)
            {
                return DateTime(Valor, true, null);
            }

            public static string DateTime(object Valor, DateTime Padrao)
            {
                return DateTime(Valor, true, Padrao);
            }

            public static string Date(object Valor)
            {
                return DateTime(Valor, false, null);
            }

            public static string Date(object Valor, DateTime Padrao)
            {
                return DateTime(Valor, false, Padrao);
            }

            /// <summary>
            /// Handles null, empty input and Padrao the same way as the Sql version, but returns
            /// plain yyyy-MM-dd or yyyy-MM-dd HH:mm:ss.fff text quoted by Sql.Varchar instead of a
            /// CONVERT call.
            /// </summary>
            private static string DateTime(object Valor, bool Hora, object Padrao)
            {
                try
                {
                    if ((Valor == null) || (Valor.ToString() == ""))
                    {
                        if (Padrao == null)
                        {
                            return "NULL";
                        }

                        Valor = Padrao;
                    }

                    string str = "";
                    if (!Hora)
                    {
                        DateTime data = Tratar.DateTime(Valor);

                        str = data.ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        str = Tratar.DateTime(Valor).ToString("yyyy-MM-dd HH:mm:ss.fff");
                    }

                    // The formatted string is never empty, so Varchar quotes it rather than
                    // returning NULL.
                    return Tratar.Sql.Varchar(str);
                }
                catch (Exception)
                {
                    return "NULL";
                }
            }
        }
    }
}
