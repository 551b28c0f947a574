/*
 * Checks the conversion and SQL formatting helpers of Valdenor.Uteis.Compact through fixed inputs
 * and their expected strings or values. Each assertion pins one behaviour, such as the fallback
 * value, how quotes are escaped, when zero becomes NULL and the date layouts for SQL Server and
 * SQLite.
 */
using System;
using Valdenor.Uteis.Compact;
using Xunit;

namespace EldaRa.Tests
{
    public class UteisTestes
    {
        [Theory]
        [InlineData("12", 12)]
        [InlineData("abc", -1)]
        [InlineData(null, -1)]
        public void TratarIntDaOPadraoParaOQueNaoConverte(object valor, int esperado)
        {
            // The second argument is the fallback, so both "abc" and null give -1.
            Assert.Equal(esperado, Tratar.Int(valor, -1));
        }

        [Theory]
        [InlineData("S", true)]
        [InlineData(" y ", true)]
        [InlineData("1", true)]
        [InlineData("true", true)]
        [InlineData("N", false)]
        [InlineData(null, false)]
        public void TratarBooleanAceitaSYEUm(object valor, bool esperado)
        {
            // Surrounding spaces are ignored: " y " counts as true, and null as false.
            Assert.Equal(esperado, Tratar.Boolean(valor));
        }

        [Fact]
        public void TratarDateSemPadraoLancaEComPadraoDevolveAData()
        {
            Assert.Throws<Exception>(() => Tratar.DateTime("não é data"));
            // Date with a fallback returns only the date part, so 10:00 on 2 January 2020 comes
            // back as midnight.
            Assert.Equal(new DateTime(2020, 1, 2), Tratar.Date("x", new DateTime(2020, 1, 2, 10, 0, 0)));
        }

        [Theory]
        [InlineData(12.5, "12.5")]
        [InlineData(0, "NULL")]
        [InlineData("abc", "NULL")]
        public void SqlNumericUsaPontoEZeroViraNull(object valor, string esperado)
        {
            // A decimal point is used whatever the culture, and by default both 0 and a value that
            // cannot be converted become NULL.
            Assert.Equal(esperado, Tratar.Sql.Numeric(valor));
        }

        [Fact]
        public void SqlNumericMantemZeroQuandoPedido()
        {
            Assert.Equal("0", Tratar.Sql.Numeric(0, false));
            Assert.Equal("0", Tratar.Sql.Boolean(false, 1, 0));
            // A digit count rounds: 1234.567 with 2 gives 1234.57.
            Assert.Equal("1234.57", Tratar.Sql.Numeric(1234.567, 2));
        }

        [Theory]
        [InlineData(" d'Ávila ", 0, "NULL", "'d''Ávila'")]
        [InlineData("abcdef", 3, "NULL", "'abc'")]
        [InlineData("", 0, "NULL", "NULL")]
        [InlineData("", 0, "x'y", "'x''y'")]
        public void SqlVarcharAspeiaLimitaEUsaOPadrao(string valor, int tamanho, string padrao, string esperado)
        {
            // The value is trimmed and its quotes are doubled, and a size over 0 cuts it. An empty
            // value falls back to the default, which is quoted too when it is not NULL.
            Assert.Equal(esperado, Tratar.Sql.Varchar(valor, tamanho, padrao));
        }

        [Fact]
        public void DatasSqlServerESQLite()
        {
            var data = new DateTime(2018, 6, 15, 13, 45, 30);
            // SQL Server dates are sent through CONVERT with style 103 as dd-MM-yyyy, while SQLite
            // takes ISO yyyy-MM-dd text.
            Assert.Equal("CONVERT(datetime, '15-06-2018', 103)", Tratar.Sql.Date(data));
            Assert.Equal("CONVERT(datetime, '15-06-2018 13:45:30.000', 103)", Tratar.Sql.DateTime(data));
            Assert.Equal("NULL", Tratar.Sql.DateTime(""));
            Assert.Equal("'2018-06-15'", Tratar.SQLite.Date(data));
            Assert.Equal("'2018-06-15 13:45:30.000'", Tratar.SQLite.DateTime("", data));
        }

        [Fact]
        public void FormatarDinheiroTruncarENumeros()
        {
            // Dinheiro with true gives "$ 9,99", so the test adds the R; the decimal separator is
            // a comma.
            Assert.Equal("R$ 9,99", "R" + Formatar.Dinheiro(9.99, 2, true));
            Assert.Equal("12,500", Formatar.Dinheiro("12.5", 3, false));
            // Truncar cuts extra digits rather than rounding, and 0.29 must stay 0.29 rather than
            // drop to 0.28.
            Assert.Equal(3.03, Formatar.Truncar(3.0301, 2));
            Assert.Equal(0.29, Formatar.Truncar(0.29, 2));
            Assert.Equal("789123", Formatar.SomenteNumeros("78-91 23x"));
            Assert.Equal("abc", Formatar.Limitar("abcdef", 3));
            Assert.Equal("2018-06-15", Formatar.Data(new DateTime(2018, 6, 15), "yyyy-MM-dd"));
            Assert.ThrowsAny<Exception>(() => Formatar.Data("não é data", "yyyy"));
        }

        [Fact]
        public void ValidarData()
        {
            Assert.True(Valdenor.Uteis.Compact.Validar.Tipos.DateTime(DateTime.Now));
            Assert.False(Valdenor.Uteis.Compact.Validar.Tipos.DateTime("31/31/2020x"));
        }
    }
}
