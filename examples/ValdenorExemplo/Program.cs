/*
 * Runs a console tour of three libraries in order. First it creates and fills a PRODUTO table
 * through the App.config connection, then reads it back row by row, as a DataTable, as a single
 * value and as an image, and ends with one committed and one aborted transaction. Next it repeats
 * the basics on a temporary SQLite file that it deletes before and after. Last it prints interest,
 * network and SQL literal helpers. Each block opens its own Manipulador, and the outcome of each
 * transaction is read through a fresh one.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Valdenor.Uteis.Compact;
using SqlManipulador = Valdenor.Dados.Compact.Manipulador;
using SqlConfiguracao = Valdenor.Dados.Compact.MobileConfiguration;
using LiteManipulador = Valdenor.Dados.SQLite.Compact.Manipulador;

namespace ValdenorExemplo
{
    /// <summary>
    /// Mostra as três bibliotecas Valdenor: Dados.Compact no SQL Server (o stand-in de
    /// stubs/sqlserver, em 127.0.0.1,14330), Dados.SQLite.Compact num arquivo temporário e
    /// Uteis.Compact.
    /// </summary>
    class Program
    {
        static void Main()
        {
            SqlServer();
            SQLite();
            Uteis();
        }

        static void SqlServer()
        {
            Console.WriteLine("== Valdenor.Dados.Compact (SQL Server) ==");
            // The same string is passed later to the explicit constructor, so both constructors
            // reach one database.
            string conexao = SqlConfiguracao.Settings["ConnectionString"];
            Console.WriteLine("App.config: " + conexao);

            // Manipulador() takes the connection string from App.config (MobileConfiguration).
            using (SqlManipulador mpr = new SqlManipulador())
            {
                Console.WriteLine("ConexaoValida: " + mpr.ConexaoValida);
                // Dropping the table first means every run starts empty, so the first insert gets
                // CODPROD 1, which the later photo query relies on.
                mpr.Executar("DROP TABLE IF EXISTS PRODUTO");
                // The stand-in runs each statement on SQLite: INTEGER PRIMARY KEY numbers the rows
                // as an IDENTITY column would.
                mpr.Executar("CREATE TABLE PRODUTO (CODPROD INTEGER PRIMARY KEY, DESCRICAO VARCHAR(40), ESTOQUE INT, PRECO DECIMAL(12,2), CADASTRO DATETIME, FOTO IMAGE)");
            }

            using (SqlManipulador mpr = new SqlManipulador(conexao))
            {
                mpr.Sql.Add("INSERT INTO PRODUTO (DESCRICAO, ESTOQUE, PRECO, CADASTRO, FOTO)");
                mpr.Sql.Add("VALUES (@DESCRICAO, @ESTOQUE, @PRECO, @CADASTRO, @FOTO)");
                mpr.Sql.AddVarchar("@DESCRICAO", "Café torrado 500g");
                mpr.Sql.AddNumeric("@ESTOQUE", 12);
                mpr.Sql.AddNumeric("@PRECO", 9.99m);
                mpr.Sql.AddDateTime("@CADASTRO", new DateTime(2026, 12, 10, 8, 30, 0));
                mpr.Sql.AddImage("@FOTO", Imagem());
                Console.WriteLine("Inseridas: " + mpr.Executar() + ", IndiceAutomatico: " + mpr.IndiceAutomatico);
                // Sql.Add appends, as the two-part INSERT shows, so the buffer must be cleared
                // before the next statement is built.
                mpr.Sql.Limpar();

                mpr.Sql.Add("INSERT INTO PRODUTO (DESCRICAO, ESTOQUE, PRECO, CADASTRO) VALUES (@DESCRICAO, @ESTOQUE, @PRECO, @CADASTRO)");
                mpr.Sql.AddVarchar("@DESCRICAO", "Açúcar 1kg");
                mpr.Sql.AddNumeric("@ESTOQUE", 0);       // 0 goes as NULL unless aceitarZero
                mpr.Sql.AddNumeric("@PRECO", 4.5m);
                mpr.Sql.AddDateTime("@CADASTRO", "sem data"); // not a date: NULL
                mpr.Executar();
                Console.WriteLine("IndiceAutomatico: " + mpr.IndiceAutomatico);
                mpr.Sql.Limpar();

                mpr.Consultar("SELECT CODPROD, DESCRICAO, ESTOQUE, PRECO, CADASTRO FROM PRODUTO ORDER BY CODPROD");
                // Each call moves to the next row, so the loop prints the products in CODPROD
                // order.
                while (mpr.ExistemRegistros())
                {
                    Console.WriteLine("  " + mpr.LerInt("CODPROD") + " | " + mpr.LerString("DESCRICAO") + " | estoque " + mpr.LerInt("ESTOQUE", -1)
                        + " | preço " + mpr.LerDecimal("PRECO") + " | cadastro " + mpr.LerDateTime("CADASTRO").ToString("dd/MM/yyyy HH:mm"));
                }

                // With prices of 9.99 and 4.5, only the coffee passes PRECO > 5, so Rows[0] is
                // that row.
                DataTable dados = mpr.DataTable("PRODUTO", "PRECO > 5");
                Console.WriteLine("DataTable PRECO > 5: " + dados.Rows.Count + " linha(s), " + dados.Rows[0]["DESCRICAO"]);
                // Two rows have been inserted at this point.
                Console.WriteLine("ConsultarColuna COUNT(*): " + mpr.ConsultarColuna("SELECT COUNT(*) FROM PRODUTO"));
                Console.WriteLine("NovoIndice: " + mpr.NovoIndice("PRODUTO", "CODPROD"));

                // Only product 1 was given a FOTO, and Imagem set its pixel (0,0) to red, which
                // the printed pixel shows.
                mpr.Consultar("SELECT FOTO FROM PRODUTO WHERE CODPROD = 1");
                if (mpr.ExistemRegistros())
                {
                    Bitmap foto = mpr.LerBitmap("FOTO");
                    Console.WriteLine("LerBitmap: " + foto.Width + "x" + foto.Height + ", pixel " + foto.GetPixel(0, 0));
                }
            }

            // Each transaction on its own Manipulador.
            Transacao(conexao, "Feijão 1kg", false);
            // The final listing shows whether Feijão, inserted in the aborted transaction, is left
            // out while Arroz is kept.
            Transacao(conexao, "Arroz 5kg", true);
            using (SqlManipulador mpr = new SqlManipulador(conexao))
                Console.WriteLine("Produtos: " + string.Join(", ", Array.ConvertAll(mpr.DataTable("SELECT DESCRICAO FROM PRODUTO").Select(), l => l[0].ToString())));
        }

        static void Transacao(string conexao, string descricao, bool efetivar)
        {
            using (SqlManipulador mpr = new SqlManipulador(conexao))
            {
                // The transaction is opened before the insert, so the insert belongs to it.
                mpr.AbrirTransacao();
                mpr.Sql.Add("INSERT INTO PRODUTO (DESCRICAO) VALUES (@DESCRICAO)");
                mpr.Sql.AddVarchar("@DESCRICAO", descricao);
                mpr.Executar();
                if (efetivar) mpr.EfetivarTransacao();
                else mpr.AbortarTransacao();
                Console.WriteLine("Transação com " + descricao + (efetivar ? " efetivada" : " abortada"));
            }
        }

        static void SQLite()
        {
            Console.WriteLine("== Valdenor.Dados.SQLite.Compact ==");
            // The file name is fixed, and File.Delete does not fail when the file is missing, so a
            // leftover from an earlier run cannot make CREATE TABLE fail.
            string arquivo = Path.Combine(Path.GetTempPath(), "valdenor-exemplo.db");
            File.Delete(arquivo);
            using (LiteManipulador mpr = new LiteManipulador("Data Source=" + arquivo))
            {
                mpr.Executar("CREATE TABLE PRODUTO (CODPROD INTEGER PRIMARY KEY, DESCRICAO VARCHAR(40), ESTOQUE INTEGER, PRECO NUMERIC(12,2), CADASTRO DATETIME)");
                mpr.Sql.Add("INSERT INTO PRODUTO (DESCRICAO, ESTOQUE, PRECO, CADASTRO) VALUES (@DESCRICAO, @ESTOQUE, @PRECO, @CADASTRO)");
                mpr.Sql.AddVarchar("@DESCRICAO", "Leite 1L");
                mpr.Sql.AddNumeric("@ESTOQUE", 30);
                mpr.Sql.AddNumeric("@PRECO", 3.49m);
                mpr.Sql.AddDateTime("@CADASTRO", new DateTime(2026, 12, 11, 9, 0, 0));
                Console.WriteLine("Inseridas: " + mpr.Executar() + ", IndiceAutomatico: " + mpr.IndiceAutomatico);
                mpr.Sql.Limpar();

                // SELECT * still lets each column be read by name.
                mpr.Consultar("SELECT * FROM PRODUTO");
                while (mpr.ExistemRegistros())
                {
                    Console.WriteLine("  " + mpr.LerInt("CODPROD") + " | " + mpr.LerString("DESCRICAO") + " | estoque " + mpr.LerInt("ESTOQUE")
                        + " | preço " + mpr.LerDecimal("PRECO") + " | cadastro " + mpr.LerDateTime("CADASTRO").ToString("dd/MM/yyyy HH:mm"));
                }
                Console.WriteLine("DataTable: " + mpr.DataTable("SELECT * FROM PRODUTO").Rows.Count + " linha(s)");
                // One row exists here, the milk.
                Console.WriteLine("ConsultarColuna COUNT(*): " + mpr.ConsultarColuna("SELECT COUNT(*) FROM PRODUTO"));
                Console.WriteLine("NovoIndice: " + mpr.NovoIndice("PRODUTO", "CODPROD"));
            }
            // As above, each transaction on its own Manipulador.
            using (LiteManipulador mpr = new LiteManipulador("Data Source=" + arquivo))
            {
                // The insert of Pão runs inside the transaction and is then aborted.
                mpr.AbrirTransacao();
                mpr.Executar("INSERT INTO PRODUTO (DESCRICAO) VALUES ('Pão')");
                mpr.AbortarTransacao();
            }
            using (LiteManipulador mpr = new LiteManipulador("Data Source=" + arquivo))
                Console.WriteLine("Transação abortada; COUNT(*): " + mpr.ConsultarColuna("SELECT COUNT(*) FROM PRODUTO"));
            // The file is deleted only after every Manipulador on it has been disposed.
            File.Delete(arquivo);
        }

        static void Uteis()
        {
            Console.WriteLine("== Valdenor.Uteis.Compact ==");
            DateTime vencimento = new DateTime(2026, 12, 1);
            // 100 at 1% a day, paid 3 days late: compound ('C') and simple ('S').
            Console.WriteLine("Juros C: " + Calcular.Juros(vencimento.AddDays(3), vencimento, 100, 1, 0, 0, 'C', 2));
            Console.WriteLine("Juros S: " + Calcular.Juros(vencimento.AddDays(3), vencimento, 100, 1, 0, 0, 'S', 2));
            Console.WriteLine("Rede.GetIp: " + Rede.GetIp());
            // A name with an apostrophe shows how the text is quoted for SQL.
            Console.WriteLine("Tratar.Sql.Varchar: " + Tratar.Sql.Varchar("D'Ávila"));
            Console.WriteLine("Tratar.Sql.Numeric: " + Tratar.Sql.Numeric(1234.5));
            Console.WriteLine("Tratar.Sql.DateTime: " + Tratar.Sql.DateTime(new DateTime(2026, 12, 10, 8, 30, 0)));
            // The same moment is printed in the SQL Server format and the SQLite formats, so they
            // can be compared.
            Console.WriteLine("Tratar.SQLite.DateTime: " + Tratar.SQLite.DateTime(new DateTime(2026, 12, 10, 8, 30, 0)));
            Console.WriteLine("Tratar.SQLite.Date: " + Tratar.SQLite.Date(new DateTime(2026, 12, 10)));
        }

        /// <summary>A 2x2 PNG for the image column.</summary>
        static byte[] Imagem()
        {
            // Only pixel (0,0) is set, which is the pixel read back after LerBitmap.
            using (Bitmap bmp = new Bitmap(2, 2))
            using (MemoryStream ms = new MemoryStream())
            {
                bmp.SetPixel(0, 0, Color.Red);
                bmp.Save(ms, ImageFormat.Png);
                // ToArray copies the whole PNG whatever the stream's position, so there is no need
                // to rewind.
                return ms.ToArray();
            }
        }
    }
}
