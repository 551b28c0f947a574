/*
 * Keeps the program's local SQLite data. At startup GerarDatabase creates the database file, or
 * any missing table group, and the Gerar methods build their tables on the Manipulador they are
 * handed. The other static methods each open their own Manipulador on banco, run SQL assembled
 * from text and Tratar.Sql values, and dispose it. Login data goes into one CONEXAO row taken from
 * Conectividade.login and is restored at start, with the password protected by DPAPI. Goods
 * receipts get RECEBEMERC codes and are rebuilt as invoices with items, barcode pages are loaded
 * and looked up, and one competitor-price survey from Consultas is copied locally and read back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Valdenor.Dados.SQLite.Compact;
using Valdenor.Uteis.Compact;
using EldaRa.Models;

namespace EldaRa.Classes
{
    public class SQLite
    {
        /// <summary>
        /// The local database beside the program; '/' separates the file on Windows and Linux.
        /// </summary>
        internal const string banco = "Data Source=|DataDirectory|/CWCECOMPEX.db;Version=3;New=True;Compress=True;";

        #region

        /// <summary>
        /// There are two paths. With no file beside the executable, it opens that absolute path and
        /// creates every table group in order. With a file present, it connects through banco and
        /// probes sqlite_master for one table per group (CONEXAO, RECEBEMERC, PRODUTOS,
        /// PRECO_CONCORRENTE_CAPA), creating a group only when its probe finds no row. Any
        /// exception is shown in a message box and swallowed, so startup goes on and the later
        /// groups in that pass are skipped.
        /// </summary>
        public static void GerarDatabase()
        {
            // Existence is tested on the file next to the running assembly, not through
            // |DataDirectory|.
            String arquivoDB = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "CWCECOMPEX.db");
            String conexaoArquivo = String.Format("Data Source={0};Version=3;New=True;Compress=True;", arquivoDB);

            if (!File.Exists(arquivoDB))
            {
                try
                {
                    using (Manipulador mpr = new Manipulador(conexaoArquivo))
                    {
                        GerarConexao(mpr);
                        GerarRecebimentoMercadoria(mpr);
                        GerarProdutos(mpr);
                        GerarPrecoConcorrentes(mpr);
                    }
                }
                catch (Exception er)
                {
                    MessageBox.Show(er.Message);
                }
            }
            else
            {
                try
                {
                    using (Manipulador mpr = new Manipulador(banco))
                    {

                        // sqlite_master lists schema objects, so a matching row means the table
                        // exists; a null or empty result triggers creation.
                        DataTable dtConexao = mpr.DataTable("SELECT name FROM sqlite_master WHERE type = 'table' AND name = 'CONEXAO'");
                        if (dtConexao == null || dtConexao.Rows.Count <= 0)
                        {
                            GerarConexao(mpr);
                        }

                        DataTable dtRecebeMerc = mpr.DataTable("SELECT name FROM sqlite_master WHERE type = 'table' AND name = 'RECEBEMERC'");
                        if (dtRecebeMerc == null || dtRecebeMerc.Rows.Count <= 0)
                        {
                            GerarRecebimentoMercadoria(mpr);
                        }

                        DataTable dtProdutos = mpr.DataTable("SELECT name FROM sqlite_master WHERE type = 'table' AND name = 'PRODUTOS'");
                        if (dtProdutos == null || dtProdutos.Rows.Count <= 0)
                        {
                            GerarProdutos(mpr);
                        }

                        DataTable dtPrecoConcorrente = mpr.DataTable("SELECT name FROM sqlite_master WHERE type = 'table' AND name = 'PRECO_CONCORRENTE_CAPA'");
                        if (dtPrecoConcorrente == null || dtPrecoConcorrente.Rows.Count <= 0)
                        {
                            GerarPrecoConcorrentes(mpr);

                        }

                    }
                }
                catch (Exception er)
                {
                    MessageBox.Show(er.Message);
                }

            }

        }

        #region Login

        /// <summary>
        /// AUTOLOGIN is NOT NULL, so every row GravarDadosLogin writes must set it, even the bare
        /// '0' row; the other columns may stay null.
        /// </summary>
        private static void GerarConexao(Manipulador mpr)
        {
            mpr.Sql.Limpar();

            mpr.Sql.Add(" CREATE TABLE CONEXAO (");
            mpr.Sql.Add(" ID INTEGER PRIMARY KEY");
            mpr.Sql.Add(" , CODIGO VARCHAR(22)");
            mpr.Sql.Add(" , CODLOJA INTEGER");
            mpr.Sql.Add(" , USUARIO VARCHAR(100)");
            mpr.Sql.Add(" , SENHA VARCHAR(20)");
            mpr.Sql.Add(" , AUTOLOGIN CHARACTER(1) NOT NULL");
            mpr.Sql.Add(" )");

            mpr.Executar();
        }

        /// <summary>
        /// Conectividade.login is assigned only when CONEXAO returns a row whose AUTOLOGIN reads
        /// '1'; otherwise it is left as it was. The stored password goes through LerSenha, so a
        /// value the current Windows user can't unprotect comes back as an empty string instead of
        /// failing.
        /// </summary>
        public static void ObterDadosLogin()
        {
            using (Manipulador mpr = new Manipulador(banco))
            {
                mpr.Sql.Limpar();

                mpr.Sql.Add(" SELECT * FROM CONEXAO");

                mpr.Consultar();

                if (mpr.ExistemRegistros() && mpr.LerString("AUTOLOGIN") == "1")
                {
                    Conectividade.login = new Login()
                    {
                        lembrar = mpr.LerString("AUTOLOGIN")
                        ,codigo = mpr.LerString("CODIGO")
                        ,codLoja = mpr.LerInt("CODLOJA")
                        ,usuario = mpr.LerString("USUARIO")
                        ,senha = LerSenha(mpr.LerString("SENHA"))
                    };

                }
            }
        }

        /// <summary>
        /// Conectividade.login must be set before calling, or reading lembrar throws. Deleting
        /// every row first means a successful call leaves exactly one row, which is the one
        /// ObterDadosLogin reads.
        /// </summary>
        public static void GravarDadosLogin()
        {
            Login login = Conectividade.login;

            using (Manipulador mpr = new Manipulador(banco))
            {
                mpr.Sql.Limpar();
                mpr.Sql.Add("DELETE FROM CONEXAO");
                mpr.Executar();

                mpr.Sql.Limpar();
                

                // Only the exact value '0' stores the bare opt-out row. Any other lembrar, null
                // included, stores the full credentials with AUTOLOGIN '1'.
                if (login.lembrar == "0")
                {
                    mpr.Sql.Add(" INSERT INTO CONEXAO (AUTOLOGIN)");
                    mpr.Sql.Add(" VALUES (");
                    mpr.Sql.Add("   '0'");
                    mpr.Sql.Add(" )");
                    mpr.Executar();
                    return;
                }

                mpr.Sql.Add(" INSERT INTO CONEXAO (CODIGO, CODLOJA, USUARIO, SENHA, AUTOLOGIN)");
                mpr.Sql.Add(" VALUES (");
                mpr.Sql.Add(" " + Tratar.Sql.Varchar(login.codigo));
                mpr.Sql.Add(" ," + Tratar.Sql.Numeric(login.codLoja));
                mpr.Sql.Add(" ," + Tratar.Sql.Varchar(login.usuario));
                // The password is saved as Base64 text of the DPAPI blob, the form LerSenha
                // reverses.
                mpr.Sql.Add(" ," + Tratar.Sql.Varchar(ProtegerSenha(login.senha)));
                mpr.Sql.Add(" ,'1'");
                mpr.Sql.Add(" )");

                mpr.Executar();            
            }
        }

        /// <summary>
        /// The remembered password is stored protected for the current user (DPAPI), never as
        /// plain text.
        /// </summary>
        private static string ProtegerSenha(string senha)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(senha), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// Empty when the stored value can't be read, such as a password stored in plain text
        /// before, so it is typed again.
        /// </summary>
        private static string LerSenha(string protegida)
        {
            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(protegida), null, DataProtectionScope.CurrentUser));
            }
            catch
            {
                return string.Empty;
            }
        }

        #endregion

        #region Recebimento de Mercadorias

        /// <summary>
        /// Creates the receipt table first, then the invoice headers keyed by CODNF that point to
        /// it, then the items that point to those invoices.
        /// </summary>
        internal static void GerarRecebimentoMercadoria(Manipulador mpr)
        {
            mpr.Executar("CREATE TABLE RECEBEMERC (CODRECEBEMERC INTEGER PRIMARY KEY, DESCRICAO VARCHAR(30))");
            mpr.Executar("CREATE TABLE RECEBEMERC_CAPA (CODNF INTEGER PRIMARY KEY, CODRECEBEMERC INTEGER, NUMNF VARCHAR(30), CNPJ VARCHAR(20), DTNF VARCHAR(50), PEDIDO VARCHAR(30), DTCOLETA VARCHAR(50), FOREIGN KEY(CODRECEBEMERC) REFERENCES RECEBEMERC(CODRECEBEMERC))");
            mpr.Executar("CREATE TABLE RECEBEMERC_ITENS (CODNF_ITEM INTEGER PRIMARY KEY, CODNF INTEGER, BARRA VARCHAR(20), QTD NUMERIC(12,3), QTD_EMB NUMERIC(12,3), FOREIGN KEY(CODNF) REFERENCES RECEBEMERC_CAPA(CODNF))");
        }

        /// <summary>
        /// Inserting NULL into the INTEGER PRIMARY KEY lets SQLite assign a key one above the
        /// largest existing one, which MAX then reads back. With codes 1 and 2 present, the new row
        /// gets 3 and 3 is returned. 0 is returned only when the query yields no row.
        /// </summary>
        internal static int ObterCodRecebMerc()
        {
            using (Manipulador mpr = new Manipulador(banco))
            {
                mpr.Sql.Limpar();
                mpr.Executar(" INSERT INTO RECEBEMERC VALUES (NULL, 'COLETA')");
                mpr.Sql.Limpar();
                mpr.Consultar("SELECT MAX(CODRECEBEMERC) CODRECEBEMERC FROM RECEBEMERC");
                if (mpr.ExistemRegistros())
                {
                    return mpr.LerInt("CODRECEBEMERC");
                }
                else
                {
                    return 0;
                }

            }
        }

        /// <summary>
        /// Empties all three receipt tables; the tables themselves stay in place.
        /// </summary>
        internal static void ApagarBaseRecebMercLocal()
        {
            using (Manipulador mpr = new Manipulador(banco))
            {
                mpr.Executar(" DELETE FROM RECEBEMERC");
                mpr.Executar(" DELETE FROM RECEBEMERC_CAPA");
                mpr.Executar(" DELETE FROM RECEBEMERC_ITENS");
            }
        }

        /// <summary>
        /// Each RECEBEMERC_CAPA row of the given receipt becomes a RecebimentoMercadorias, with its
        /// RECEBEMERC_ITENS rows as details. A receipt without invoices, or any invoice without
        /// items, throws. Every exception is shown in a message box and turned into a null return,
        /// so callers must test for null.
        /// </summary>
        internal static ColetaRecebimentoMercadoria ObterColetaRecebimentoMercadorias(int codRecebMerc)
        {
            try
            {
                using (Manipulador mpr = new Manipulador(banco))
                {
                    ColetaRecebimentoMercadoria recebMerc = new ColetaRecebimentoMercadoria();
                    ///CAPA

                    int codNf = 0;
                    DataTable dtCapa = mpr.DataTable(" SELECT * FROM RECEBEMERC_CAPA WHERE CODRECEBEMERC = " + Tratar.Sql.Numeric(codRecebMerc));
                    if (dtCapa == null || dtCapa.Rows.Count <= 0)
                    {
                        throw new Exception("Não é possível prosseguir com o encerramento.\nNenhuma capa encontrada.");
                    }

                    // One list for the whole receipt, so every invoice is sent.
                    List<RecebimentoMercadorias> listRecebimentoMercadorias = new List<RecebimentoMercadorias>();
                    foreach (DataRow r in dtCapa.Rows)
                    {
                        RecebimentoMercadorias capa = new RecebimentoMercadorias();
                        capa.cnpj = Tratar.String(r["CNPJ"]);
                        // DTCOLETA is reformatted to day/month/year text and DTNF is passed
                        // through as stored. horaColeta is the time of this call, not a stored
                        // value.
                        capa.dataColeta = Valdenor.Uteis.Compact.Formatar.Data(Tratar.String(r["DTCOLETA"]), "dd/MM/yyyy");
                        capa.dataRecebimento = Tratar.String(r["DTNF"]);
                        capa.horaColeta = DateTime.Now.ToString("HH:mm");
                        capa.numNota = Tratar.String(r["NUMNF"]);
                        capa.pedido = Tratar.String(r["PEDIDO"]);

                        // Each invoice's own key selects its items, so items are never shared
                        // between invoices.
                        codNf = Tratar.Int(r["CODNF"]);

                        ////ITENS
                        DataTable dtItens = mpr.DataTable(" SELECT * FROM RECEBEMERC_ITENS WHERE CODNF = " + Tratar.Sql.Numeric(codNf));
                        if (dtItens == null || dtItens.Rows.Count <= 0)
                        {
                            throw new Exception("Não é possível prosseguir com o encerramento.\nNenhum item encontrado.");
                        }

                        List<RecebimentoMercadoriaDetalhes> itens = new List<RecebimentoMercadoriaDetalhes>();
                        foreach (DataRow a in dtItens.Rows)
                        {
                            itens.Add(new RecebimentoMercadoriaDetalhes()
                            {
                                barra = Tratar.String(a["BARRA"]),
                                qtdNota = Tratar.Double(a["QTD"]),
                                qtdEmb = Tratar.Double(a["QTD_EMB"])
                            });
                        }

                        capa.detalhes = itens;

                        listRecebimentoMercadorias.Add(capa);

                        // Both are reassigned on every pass, so the file name ends up carrying the
                        // last invoice's PEDIDO, and recebimentos points to the same growing list
                        // each time.
                        recebMerc.nomeArquivo = "ConferenciaColetorPM260_" + Tratar.String(capa.pedido); 
                        recebMerc.recebimentos = listRecebimentoMercadorias;
                    }
                    return recebMerc;
                }
            }
            catch (Exception er)
            {
                MessageBox.Show(er.Message);
                return null;
            }
        }

        #endregion

        #region Produtos

        /// <summary>
        /// AUTOINCREMENT keeps SQLite from reusing the IDs of deleted rows; BARRA is the only value
        /// the inserts supply.
        /// </summary>
        internal static void GerarProdutos(Manipulador mpr)
        {
            mpr.Executar(" CREATE TABLE PRODUTOS (ID INTEGER PRIMARY KEY AUTOINCREMENT, BARRA VARCHAR(30) NOT NULL)");
        }

        /// <summary>
        /// Removes every barcode. Because of AUTOINCREMENT, IDs of rows loaded later keep rising
        /// past the deleted ones.
        /// </summary>
        internal static void ApagarBaseProdutos()
        {
            using (Manipulador mpr = new Manipulador(banco))
            {
                mpr.Executar("DELETE FROM PRODUTOS");
            }
        }

        /// <summary>
        /// Writes one page of barcodes as a single multi-row INSERT. GerarQuery turns each code
        /// into ' ( value ),' and AppendLine ends it with a line break. For two codes A and B the
        /// builder holds ' ( A ),' newline ' ( B ),' newline. Cutting 1 + 2 characters on Windows
        /// leaves ' ( A ),' newline ' ( B )', which closes the VALUES list.
        /// </summary>
        internal static void GravarCargaProdutos(List<string> response)
        {
            // An empty page has nothing to insert.
            if (response.Count == 0)
            {
                return;
            }

            using (Manipulador mpr = new Manipulador(banco))
            {
                StringBuilder queryInsertBarras = new StringBuilder();
                response.ForEach(c => queryInsertBarras.AppendLine(GerarQuery(c)));
                // Drops the last line's "," and line end, whose length depends on the system.
                string queryFinal = queryInsertBarras.ToString().Substring(0, queryInsertBarras.ToString().Length - 1 - Environment.NewLine.Length);

                mpr.Sql.Limpar();
                mpr.Sql.Add(" INSERT INTO PRODUTOS (BARRA) VALUES ");
                mpr.Sql.Add(queryFinal);
                mpr.Executar();
            }
        }

        /// <summary>
        /// True when at least one PRODUTOS row has this barcode as formatted by Tratar.Sql.Varchar.
        /// </summary>
        internal static bool ExisteBarra(string barra)
        {
            using (Manipulador mpr = new Manipulador(banco))
            {
                mpr.Sql.Limpar();
                mpr.Consultar(" SELECT * FROM PRODUTOS WHERE BARRA = " + Tratar.Sql.Varchar(barra));
                return mpr.ExistemRegistros();
            }
        }


        /// <summary>
        /// The trailing comma is always emitted; GravarCargaProdutos strips it from the last entry
        /// only.
        /// </summary>
        private static string GerarQuery(string barra)
        {
            var query = string.Empty;

            query += " (";
            query += " " + Tratar.Sql.Varchar(barra);
            query += " ),";

            return query;
        }
        #endregion

        #region Preco Concorrentes

        /// <summary>
        /// Items refer to their header through CODCONCORRENTE_PRECOS, the survey code, and not
        /// through the header's ID.
        /// </summary>
        private static void GerarPrecoConcorrentes(Manipulador mpr)
        {
            mpr.Executar("CREATE TABLE PRECO_CONCORRENTE_CAPA (ID INTEGER PRIMARY KEY, CODCONCORRENTE_PRECOS NUMERIC(9), DATA DATETIME, DESCRICAO VARCHAR(50))");
            mpr.Executar("CREATE TABLE PRECO_CONCORRENTE_ITM (ID INTEGER PRIMARY KEY, CODCONCORRENTE_PRECOS NUMERIC(9), CODCONCORRENTE_PRECOS_ITEM NUMERIC(9), CODCONCORRENTE NUMERIC(9), NOMECONCORRENTE VARCHAR(50), CODFORMAVENDA NUMERIC(9), BARRA VARCHAR(20), DESCRICAO VARCHAR(50), PRECO_VENDA NUMERIC(18,2), FOREIGN KEY(CODCONCORRENTE_PRECOS) REFERENCES PRECO_CONCORRENTE_CAPA(CODCONCORRENTE_PRECOS))");
        }

        /// <summary>
        /// Replaces the local survey with the entry of Consultas.coletaPrecoConcorrentes whose code
        /// matches codConcorrentePrecos. If precosConcorrentes is null, nothing is touched.
        /// Otherwise both tables are emptied first, items before headers, and they stay empty if no
        /// entry matches. Only the first match is written, because the loop breaks after it.
        /// </summary>
        internal static void GravarDadosConcorrentes(int codConcorrentePrecos, string data)
        {
            using (Manipulador mpr = new Manipulador(banco))
            {
                if (Consultas.coletaPrecoConcorrentes.precosConcorrentes != null)
                {
                    mpr.Executar("DELETE FROM PRECO_CONCORRENTE_ITM");
                    mpr.Executar("DELETE FROM PRECO_CONCORRENTE_CAPA");            

                    foreach (PrecosConcorrentes p in Consultas.coletaPrecoConcorrentes.precosConcorrentes)
                    {
                        if (p.codConcorrentePrecos == codConcorrentePrecos)
                        {
                            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("pt-BR");

                            mpr.Sql.Limpar();
                            // NULL for ID lets SQLite assign the header's key.
                            mpr.Sql.Add(" INSERT INTO PRECO_CONCORRENTE_CAPA VALUES (NULL");
                            mpr.Sql.Add(" , " + Tratar.Sql.Numeric(p.codConcorrentePrecos, false));
                            // data is parsed by pt-BR rules, with the day before the month, and
                            // stored as yyyyMMdd text in the DATETIME column. Text that doesn't
                            // parse throws out of the method after the tables were already
                            // emptied.
                            mpr.Sql.Add(" , " + Tratar.Sql.Varchar(Valdenor.Uteis.Compact.Formatar.Data(DateTime.Parse(data, culture), "yyyyMMdd")));
                            mpr.Sql.Add(" , " + Tratar.Sql.Varchar(p.descricao));
                            mpr.Sql.Add(" )");
                            mpr.Executar();

                            foreach (PrecoConcorrente i in p.precoConcorrente)
                            {
                                mpr.Sql.Limpar();
                                mpr.Sql.Add(" INSERT INTO PRECO_CONCORRENTE_ITM VALUES (NULL");
                                mpr.Sql.Add(" , " + Tratar.Sql.Numeric(p.codConcorrentePrecos, false));
                                mpr.Sql.Add(" , " + Tratar.Sql.Numeric(i.codConcorrentePrecosItem, false));
                                mpr.Sql.Add(" , " + Tratar.Sql.Numeric(i.codConcorrente, false));
                                mpr.Sql.Add(" , " + Tratar.Sql.Varchar(i.nomeConcorrente));
                                mpr.Sql.Add(" , " + Tratar.Sql.Numeric(i.codFormaVenda, false));
                                mpr.Sql.Add(" , " + Tratar.Sql.Varchar(i.barra));
                                mpr.Sql.Add(" , " + Tratar.Sql.Varchar(i.descricao));
                                mpr.Sql.Add(" , " + Tratar.Sql.Numeric(i.precoVenda, false));
                                mpr.Sql.Add(" )");
                                mpr.Executar();
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the survey for sending from the local tables. Each header row supplies
        /// CODCONCORRENTE_PRECOS and DESCRICAO, and the rows of PRECO_CONCORRENTE_ITM become its
        /// items. No header row or no item row throws, and the catch shows the message and returns
        /// null.
        /// </summary>
        internal static ColetaPrecoConcorrentes ObterColetaPrecoConcorrente()
        {
            try
            {
                using (Manipulador mpr = new Manipulador(banco))
                {

                    ColetaPrecoConcorrentes precoCapa = new ColetaPrecoConcorrentes();

                    DataTable dtCapa = mpr.DataTable(" SELECT CODCONCORRENTE_PRECOS, DESCRICAO FROM PRECO_CONCORRENTE_CAPA");
                    if (dtCapa == null || dtCapa.Rows.Count <= 0)
                    {
                        throw new Exception("Não é possível prosseguir com o envio da coleta.\nNenhuma capa encontrada.");
                    }

                    foreach (DataRow r in dtCapa.Rows)
                    {
                        PrecosConcorrentes capa = new PrecosConcorrentes();
                        capa.codConcorrentePrecos = Tratar.Int(r["CODCONCORRENTE_PRECOS"]);
                        capa.descricao = Tratar.String(r["DESCRICAO"]);

                        DataTable dtItens = mpr.DataTable(" SELECT CODCONCORRENTE_PRECOS_ITEM, CODCONCORRENTE, NOMECONCORRENTE, CODFORMAVENDA, BARRA, PRECO_VENDA FROM PRECO_CONCORRENTE_ITM");
                        if (dtItens == null || dtItens.Rows.Count <= 0)
                        {
                            throw new Exception("Não é possível prosseguir com o envio da coleta.\nNenhum item encontrado.");
                        }

                        List<PrecoConcorrente> itens = new List<PrecoConcorrente>();
                        foreach (DataRow a in dtItens.Rows)
                        {
                            itens.Add(new PrecoConcorrente()
                            {
                                codConcorrentePrecosItem = Tratar.Int(a["CODCONCORRENTE_PRECOS_ITEM"]),
                                codConcorrente = Tratar.Int(a["CODCONCORRENTE"]),
                                codFormaVenda = Tratar.Int(a["CODFORMAVENDA"]),
                                barra = Tratar.String(a["BARRA"]),
                                precoVenda = Tratar.Double(a["PRECO_VENDA"])
                            });
                        }

                        capa.precoConcorrente = itens;

                        List<PrecosConcorrentes> listPrecosConcorrentes = new List<PrecosConcorrentes>();
                        listPrecosConcorrentes.Add(capa);

                        precoCapa.precosConcorrentes = listPrecosConcorrentes;
                    }
                    return precoCapa;
                }
            }
            catch (Exception er)
            {
                MessageBox.Show(er.Message);
                return null;
            }
        }

        #endregion

        #endregion
    }
}
