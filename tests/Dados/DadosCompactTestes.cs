/*
 * Tests Valdenor.Dados.Compact's Manipulador against a SQL Server stub that Servidores.Garantir
 * starts on port 14330, and then the Calcular.Juros, Validar.Internet.IP and Rede.GetIp helpers
 * from Valdenor.Uteis.Compact. Each database test first calls Preparar, which drops and recreates
 * COMPACT_TESTE, so no test sees rows left by another. Tests run one at a time because of the
 * assembly attribute in Apoio.cs, and that matters here because every database test drops the same
 * table. Manipulador works in a fixed order: SQL text and parameters are queued on Sql, run with
 * Executar or Consultar, and the rows are then stepped with ExistemRegistros and read with the Ler
 * methods.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Valdenor.Dados.Compact;
using Valdenor.Uteis.Compact;
using Xunit;

namespace EldaRa.Tests
{
    /// <summary>Valdenor.Dados.Compact through the SQL Server stand-in (stubs/sqlserver).</summary>
    public class DadosCompactTestes
    {
        /// <summary>
        /// Port 14330 here must match the port that Preparar passes to Garantir, or the tests
        /// connect to nothing.
        /// </summary>
        const string Conexao = "Data Source=127.0.0.1,14330;Initial Catalog=teste;User ID=sa;Password=x;";

        /// <summary>Starts the stand-in and gives an empty COMPACT_TESTE table.</summary>
        static void Preparar()
        {
            // The script is started only when nothing answers on the port, and Garantir then polls
            // for up to about ten seconds (100 tries, 100 ms apart).
            Servidores.Garantir("stubs/sqlserver/servidor.py", 14330);
            using (var mpr = new Manipulador(Conexao))
            {
                // IF EXISTS lets the very first run pass, when the table has not been created yet.
                mpr.Executar("DROP TABLE IF EXISTS COMPACT_TESTE");
                mpr.Executar("CREATE TABLE COMPACT_TESTE (ID INTEGER PRIMARY KEY, NOME VARCHAR(40), QTD INT, PRECO DECIMAL(12,2), DATA DATETIME, FOTO IMAGE)");
            }
        }

        [Fact]
        public void InsereComParametrosELeAsColunas()
        {
            Preparar();
            // The image is a 3×2 PNG with one blue pixel at (1,1), so the round trip through the
            // IMAGE column can be checked by its size and that one pixel.
            byte[] png;
            using (var bmp = new Bitmap(3, 2))
            using (var ms = new MemoryStream()) { bmp.SetPixel(1, 1, Color.Blue); bmp.Save(ms, ImageFormat.Png); png = ms.ToArray(); }
            using (var mpr = new Manipulador(Conexao))
            {
                // This plain insert takes ID 1, so the parameterised insert that follows is
                // expected to report ID 2 through IndiceAutomatico.
                mpr.Executar("INSERT INTO COMPACT_TESTE (NOME) VALUES ('primeiro')");
                mpr.Sql.Add("INSERT INTO COMPACT_TESTE (NOME, QTD, PRECO, DATA, FOTO) VALUES (@NOME, @QTD, @PRECO, @DATA, @FOTO)");
                mpr.Sql.AddVarchar("@NOME", "Café");
                mpr.Sql.AddNumeric("@QTD", 7);
                mpr.Sql.AddNumeric("@PRECO", 12.34m);
                mpr.Sql.AddDateTime("@DATA", new DateTime(2026, 12, 10, 8, 30, 0));
                mpr.Sql.AddImage("@FOTO", png);
                // With no argument, Executar runs the queued Sql text with its parameters and
                // returns the affected row count, which is 1 here.
                Assert.Equal(1, mpr.Executar());
                Assert.Equal(2, mpr.IndiceAutomatico);
                mpr.Sql.Limpar();

                mpr.Consultar("SELECT * FROM COMPACT_TESTE WHERE ID = 2");
                // ExistemRegistros moves to the next row and says whether there was one, so the
                // Ler calls below read the row with ID 2, and the second call further down returns
                // false because only one row matches.
                Assert.True(mpr.ExistemRegistros());
                Assert.Equal("Café", mpr.LerString("NOME"));
                Assert.Equal(7, mpr.LerInt("QTD"));
                Assert.Equal(12.34m, mpr.LerDecimal("PRECO"));
                Assert.Equal(new DateTime(2026, 12, 10, 8, 30, 0), mpr.LerDateTime("DATA"));
                Bitmap foto = mpr.LerBitmap("FOTO");
                Assert.Equal(new Size(3, 2), foto.Size);
                // The colours are compared by ToArgb because Color equality also compares how a
                // colour was named, so Color.Blue would not equal a colour read back from a pixel.
                Assert.Equal(Color.Blue.ToArgb(), foto.GetPixel(1, 1).ToArgb());
                Assert.False(mpr.ExistemRegistros());
            }
        }

        /// <summary>
        /// These cases show the aceitar flag at work: an empty string or a decimal zero becomes
        /// NULL unless it is accepted, a text "0" is never nulled, null stays null even when
        /// accepted, and an impossible date becomes NULL in any case.
        /// </summary>
        [Theory]
        [InlineData(SqlDbType.VarChar, "", false, null)]
        [InlineData(SqlDbType.VarChar, "", true, "")]
        [InlineData(SqlDbType.VarChar, "0", false, "0")]
        [InlineData(SqlDbType.VarChar, null, true, null)]
        [InlineData(SqlDbType.Decimal, 0, false, null)]
        [InlineData(SqlDbType.Decimal, 0, true, "0")]
        [InlineData(SqlDbType.DateTime, "31/02/2026", true, null)]
        public void ParametroVazioZeroOuDataInvalidaViraNull(SqlDbType tipo, object valor, bool aceitar, string lido)
        {
            Preparar();
            using (var mpr = new Manipulador(Conexao))
            {
                // SELECT @V sends the parameter straight back, so the row shows exactly what
                // AddValorParam sent.
                mpr.Sql.Add("SELECT @V AS V");
                mpr.Sql.AddValorParam("@V", tipo, valor, aceitar, ParameterDirection.Input);
                mpr.Consultar();
                Assert.True(mpr.ExistemRegistros());
                // Nulo is tested first, so a NULL is compared as null rather than read through
                // LerString.
                Assert.Equal(lido, mpr.Nulo("V") ? null : mpr.LerString("V"));
            }
        }

        [Fact]
        public void BooleanoFalsoZeroECharsLidos()
        {
            Preparar();
            using (var mpr = new Manipulador(Conexao))
            {
                mpr.Sql.Add("SELECT @B AS B, 'abc' AS C");
                // False sends the second of the two numbers, and it reads back as the text "0".
                mpr.Sql.AddBoolean("@B", false, 1, 0);
                mpr.Consultar();
                Assert.True(mpr.ExistemRegistros());
                Assert.Equal("0", mpr.LerString("B"));
                Assert.Equal("abc".ToCharArray(), mpr.LerChars("C"));
            }
            // App.config's comment inside appSettings is skipped.
            Assert.Equal("DEV", MobileConfiguration.Settings["Redirecionador"]);
            // The SQLite library's own MobileConfiguration must read the same key from the same
            // file and give the same value.
            Assert.Equal("DEV", Valdenor.Dados.SQLite.Compact.MobileConfiguration.Settings["Redirecionador"]);
        }

        [Fact]
        public void DataTableColunaENovoIndice()
        {
            Preparar();
            using (var mpr = new Manipulador(Conexao))
            {
                // Only ID 4 has QTD > 0, so the filtered DataTable holds one row; 9 is the highest
                // ID, so NovoIndice gives 9 + 1 = 10.
                mpr.Executar("INSERT INTO COMPACT_TESTE (ID, NOME, QTD) VALUES (4, 'a', 1), (9, 'b', 0)");
                DataTable dados = mpr.DataTable("COMPACT_TESTE", "QTD > 0");
                Assert.Equal("a", Assert.Single(dados.Select())["NOME"]);
                Assert.Equal(2, Tratar.Int(mpr.ConsultarColuna("SELECT COUNT(*) FROM COMPACT_TESTE")));
                Assert.Equal(10, mpr.NovoIndice("COMPACT_TESTE", "ID"));
            }
        }

        [Fact]
        public void TransacaoAbortadaNaoDeixaLinhaEOManipuladorSegueUtil()
        {
            Preparar();
            using (var mpr = new Manipulador(Conexao))
            {
                // The row inserted inside the transaction counts as 1 for this same Manipulador
                // before AbortarTransacao rolls it back.
                mpr.AbrirTransacao();
                mpr.Sql.Add("INSERT INTO COMPACT_TESTE (NOME) VALUES (@NOME)");
                mpr.Sql.AddVarchar("@NOME", "abortado");
                mpr.Executar();
                Assert.Equal(1, Tratar.Int(mpr.ConsultarColuna("SELECT COUNT(*) FROM COMPACT_TESTE")));
                mpr.AbortarTransacao();
                // The same Manipulador takes the next transaction.
                mpr.AbrirTransacao();
                mpr.Executar("INSERT INTO COMPACT_TESTE (NOME) VALUES ('efetivado')");
                mpr.EfetivarTransacao();
            }
            // A second Manipulador can only see what was committed, so finding "efetivado" in the
            // table shows the commit reached the server.
            using (var mpr = new Manipulador(Conexao))
                Assert.Equal("efetivado", mpr.ConsultarColuna("SELECT NOME FROM COMPACT_TESTE"));
        }

        [Theory]
        [InlineData(3, 0, 1, 0, 'C', 3.03)]   // compound: 100 * 1.01^3 - 100
        [InlineData(3, 5, 1, 0, 'C', 0)]      // within the grace days
        [InlineData(6, 5, 1, 0, 'C', 6.15)]   // past them, every day since the due date counts
        [InlineData(3, 0, 0, 2, 'C', 6)]      // fixed amount a day
        [InlineData(5, 0, 2, 0, 'S', 10)]     // simple
        [InlineData(3, 0, 0, 2, 'S', 2)]      // fixed amount once
        [InlineData(-2, 0, 1, 0, 'S', 0)]     // not yet due
        [InlineData(3, 0, 1, 0, 'X', 0)]      // unknown mode
        public void Juros(int atraso, int tolerancia, double taxa, double valorJuros, char tipo, double esperado)
        {
            // Each case puts the first date atraso days after this due date on a base of 100. In
            // the first case, for example, 100 × 1.01³ − 100 = 3.0301, which is expected as 3.03.
            var vencimento = new DateTime(2026, 12, 1);
            Assert.Equal(esperado, Calcular.Juros(vencimento.AddDays(atraso), vencimento, 100, taxa, valorJuros, tolerancia, tipo, 2));
        }

        [Theory]
        [InlineData("192.168.0.10", true)]
        [InlineData("1.2.3", false)]              // IPAddress.TryParse reads it as 1.2.0.3
        [InlineData("::ffff:10.0.0.1", false)]    // IPv6, though with four dotted parts
        [InlineData("fe80::1", false)]
        public void SoIPv4ServeAoGetIp(string texto, bool aceito)
        {
            Assert.Equal(aceito, Valdenor.Uteis.Compact.Validar.Internet.IP(texto));
        }

        [Fact]
        public void GetIpDaOPrimeiroIPv4DestaMaquina()
        {
            // The expected value is the first InterNetwork address of this host, or an empty
            // string when the machine has none, so the test holds on any machine.
            string ip = Rede.GetIp();
            var ipv4 = Array.FindAll(Dns.GetHostEntry(Dns.GetHostName()).AddressList, a => a.AddressFamily == AddressFamily.InterNetwork);
            Assert.Equal(ipv4.Length == 0 ? "" : ipv4[0].ToString(), ip);
        }
    }
}
