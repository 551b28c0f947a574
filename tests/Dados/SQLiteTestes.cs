/*
 * Tests Valdenor.Dados.SQLite.Compact's Manipulador against a new temporary database file for each
 * test, and then EldaRa's SQLite.GerarDatabase on the application's local database. xUnit builds a
 * new instance for every test, so the constructor creates a fresh file with an ITEM table and
 * Dispose deletes it afterwards. Inserir is the shared path for writes: it queues one
 * parameterised insert on the shared Manipulador and returns the new row's ID, and the tests pass
 * it empty, null, zero or non-date values to see which ones become NULL.
 */
using System;
using System.Data;
using System.IO;
using EldaRa.Classes;
using Valdenor.Dados.SQLite.Compact;
using Xunit;

namespace EldaRa.Tests
{
    /// <summary>
    /// Valdenor.Dados.SQLite.Compact on a temporary file, and EldaRa's local database.
    /// </summary>
    public class SQLiteTestes : IDisposable
    {
        /// <summary>
        /// The Guid name gives every test instance its own file, so tests never share rows.
        /// </summary>
        private readonly string arquivo = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private readonly Manipulador mpr;

        public SQLiteTestes()
        {
            // New=True lets SQLite create the file, which does not exist yet.
            mpr = new Manipulador("Data Source=" + arquivo + ";Version=3;New=True;");
            mpr.Executar("CREATE TABLE ITEM (ID INTEGER PRIMARY KEY, NOME VARCHAR(20), QTD NUMERIC(9), PRECO NUMERIC(9,2), DATA DATETIME)");
        }

        public void Dispose()
        {
            // The Manipulador is disposed before File.Delete so that its connection is closed when
            // the file is removed.
            mpr.Dispose();
            File.Delete(arquivo);
        }

        /// <summary>
        /// The arguments are object so tests can pass "", null, 0 or text that is not a date.
        /// aceitarZero is handed to AddNumeric for QTD only, PRECO is always 9.99, and the return
        /// value is the new row's ID.
        /// </summary>
        private int Inserir(object nome, object qtd, object data, bool aceitarZero = false)
        {
            // mpr is shared by every call, so the previous statement and its parameters are
            // cleared before the next insert is built.
            mpr.Sql.Limpar();
            mpr.Sql.Add("INSERT INTO ITEM (NOME, QTD, PRECO, DATA) VALUES (@NOME, @QTD, @PRECO, @DATA)");
            mpr.Sql.AddVarchar("@NOME", nome);
            mpr.Sql.AddNumeric("@QTD", qtd, aceitarZero);
            mpr.Sql.AddNumeric("@PRECO", 9.99m);
            mpr.Sql.AddDateTime("@DATA", data);
            mpr.Executar();
            return mpr.IndiceAutomatico;
        }

        [Fact]
        public void InsereEConsultaComParametros()
        {
            Assert.Equal(1, Inserir("arroz", 5, new DateTime(2020, 1, 2)));
            Assert.Equal(2, Inserir("feijão", 7, new DateTime(2020, 1, 3)));

            mpr.Sql.Limpar();
            mpr.Sql.Add("SELECT * FROM ITEM WHERE ID = @ID");
            mpr.Sql.AddNumeric("@ID", 2);
            mpr.Consultar();
            Assert.True(mpr.ExistemRegistros());
            Assert.Equal("feijão", mpr.LerString("NOME"));
            Assert.Equal(7, mpr.LerInt("QTD"));
            Assert.Equal(9.99m, mpr.LerDecimal("PRECO"));
            Assert.Equal(new DateTime(2020, 1, 3), mpr.LerDateTime("DATA"));
            Assert.False(mpr.ExistemRegistros());

            // Both rows have QTD above 1 (5 and 7), so both pass the filter.
            Assert.Equal(2, mpr.DataTable("ITEM", "QTD > 1").Rows.Count);
            // The result goes through Convert.ToInt64 so the check does not depend on which
            // integer type the provider returns.
            Assert.Equal(7L, Convert.ToInt64(mpr.ConsultarColuna("SELECT MAX(QTD) FROM ITEM")));
            // The highest ID is 2, so NovoIndice gives 3; the next line shows that a table which
            // does not exist gives 1.
            Assert.Equal(3, mpr.NovoIndice("ITEM", "ID"));
            Assert.Equal(1, new Manipulador("Data Source=" + arquivo).NovoIndice("SEM_TABELA", "ID"));
        }

        [Fact]
        public void VazioZeroEDataInvalidaViramNull()
        {
            // An empty name, a zero without aceitarZero and a text that is not a date each become
            // NULL, as the first row's checks show.
            Inserir("", 0, "não é data");
            Inserir("0", 0, DateTime.Now, true);
            Inserir(null, 1, DateTime.Now);
            DataTable dt = mpr.DataTable("SELECT NOME, QTD, DATA FROM ITEM ORDER BY ID");
            Assert.Equal(DBNull.Value, dt.Rows[0]["NOME"]);
            Assert.Equal(DBNull.Value, dt.Rows[0]["QTD"]);
            Assert.Equal(DBNull.Value, dt.Rows[0]["DATA"]);
            // The text "0" is kept; zero is nulled for the numeric types only.
            Assert.Equal("0", dt.Rows[1]["NOME"]);
            Assert.Equal(0L, Convert.ToInt64(dt.Rows[1]["QTD"]));
            Assert.Equal(DBNull.Value, dt.Rows[2]["NOME"]);

            mpr.Sql.Limpar();
            mpr.Sql.Add("SELECT @B AS B, 'abc' AS C");
            mpr.Sql.AddBoolean("@B", false, 1, 0);
            mpr.Consultar();
            Assert.True(mpr.ExistemRegistros());
            Assert.Equal("0", mpr.LerString("B"));
            Assert.Equal("abc".ToCharArray(), mpr.LerChars("C"));
        }

        [Fact]
        public void TransacaoAbortadaNaoDeixaLinhaEOManipuladorSegueUtil()
        {
            mpr.AbrirTransacao();
            Inserir("abortado", 1, DateTime.Now);
            mpr.AbortarTransacao();
            mpr.AbrirTransacao();
            mpr.Executar("INSERT INTO ITEM (NOME) VALUES ('efetivado')");
            mpr.EfetivarTransacao();
            // group_concat joins every NOME in the table, so a result of only "efetivado" proves
            // the aborted row is gone.
            Assert.Equal("efetivado", mpr.ConsultarColuna("SELECT group_concat(NOME) FROM ITEM"));
        }

        [Fact]
        public void GerarDatabaseCriaOBancoERecriaTabelaQueFalta()
        {
            // GerarDatabase keeps CWCECOMPEX.db beside the application assembly; deleting it first
            // makes the call build the file from nothing.
            string banco = Path.Combine(Path.GetDirectoryName(typeof(SQLite).Assembly.Location), "CWCECOMPEX.db");
            File.Delete(banco);
            SQLite.GerarDatabase();
            using (var local = new Manipulador(SQLite.banco))
            {
                Assert.Equal(6L, Convert.ToInt64(local.ConsultarColuna("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name IN ('CONEXAO', 'RECEBEMERC', 'RECEBEMERC_CAPA', 'RECEBEMERC_ITENS', 'PRODUTOS', 'PRECO_CONCORRENTE_CAPA')")));
                // PRODUTOS is dropped so the second GerarDatabase has to recreate a missing table
                // in a file that already exists.
                local.Executar("DROP TABLE PRODUTOS");
            }
            SQLite.GerarDatabase();
            // ExisteBarra reads PRODUTOS; the test has no assertion here and passes only if this
            // call does not throw.
            SQLite.ExisteBarra("7891000001011");
        }
    }
}
