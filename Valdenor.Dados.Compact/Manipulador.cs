/*
 * Runs SQL against SQL Server over one SqlConnection, taking raw text or a Comando and optionally
 * enlisting every command in a transaction opened by AbrirTransacao. Outside a transaction, each
 * call opens the connection through Conectar and closes it through Desconectar; inside one, the
 * connection stays open until EfetivarTransacao or AbortarTransacao. Most methods finish their
 * work in one call, but Consultar leaves a reader open in sqlReader. That reader is walked with
 * ExistemRegistros and read with the Ler* methods until ExistemRegistros returns false and
 * releases it. The shared Comando in ssSql, exposed as Sql, lets callers build text and parameters
 * before calling the parameterless overloads.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing; 

using Valdenor.Uteis.Compact.Validar;
using Valdenor.Uteis.Compact; 

namespace Valdenor.Dados.Compact
{ 
    public sealed class Manipulador : IDisposable 
    {
        private SqlConnection conSql;
        /// <summary>
        /// Non-null only from AbrirTransacao, or a transactional constructor, until commit or
        /// rollback; while it is set, Conectar and Desconectar leave the connection alone and each
        /// command is attached to it.
        /// </summary>
        private SqlTransaction tranSql; 
        /// <summary>
        /// Reader kept open by Consultar for ExistemRegistros and the Ler* methods; ConsultarColuna
        /// also stores its reader here.
        /// </summary>
        private SqlDataReader sqlReader;

        private Comando ssSql;

        private int intIndiceAutomatico;
        private int intLinhasAfetadas; 
        /// <summary>
        /// Counts rows consumed by ExistemRegistros; reset to 0 when a query starts and when the
        /// reader runs out.
        /// </summary>
        private int intLinhasLidas; 

        private string strErroConexao = "";
    
        /// <summary>
        /// Any failure while reading the setting, such as a missing key or a configuration class
        /// that failed to load, is swallowed and ends in the missing-connection-string exception
        /// below.
        /// </summary>
        public Manipulador()
        {  
            string cs = "";
            
            try
            {
                cs = MobileConfiguration.Settings["ConnectionString"].ToString();
            }
            catch
            { 
            }
            if (string.IsNullOrEmpty(cs))
            {
                throw new Exception("A string de conexão não foi localizada no arquivo de configuração"); 
            }
             
            conSql = new SqlConnection(cs);
            ssSql = new Comando();
        }
        /// <summary>
        /// Does not open the connection; each call opens it later through Conectar.
        /// </summary>
        public Manipulador(object ConnectionString)
        { 
            conSql = new SqlConnection(ConnectionString.ToString());
            ssSql = new Comando();
        }
        /// <summary>
        /// Opens the connection and a named transaction at once, so the connection stays open until
        /// the transaction is committed or aborted.
        /// </summary>
        [Obsolete("É recomendado instanciar normalmente e utilizar o método AbrirTransacao dentro de um bloco de tratamento de exceção.")]
        public Manipulador(object ConnectionString, string Transacao)
        { 
            conSql = new SqlConnection(ConnectionString.ToString());
            conSql.Open();
            tranSql = conSql.BeginTransaction(Transacao); 
            ssSql = new Comando();
        }
        [Obsolete("É recomendado instanciar normalmente e utilizar o método AbrirTransacao dentro de um bloco de tratamento de exceção.")]
        public Manipulador(object ConnectionString, string Transacao, int timeoutComando )
        { 
            conSql = new SqlConnection(ConnectionString.ToString());
            conSql.Open(); 
            tranSql = conSql.BeginTransaction(Transacao); 
            ssSql = new Comando();  
            ssSql.Timeout = timeoutComando;
        }
        public Manipulador(object ConnectionString, int timeoutComando)
        {
            conSql = new SqlConnection(ConnectionString.ToString());
            ssSql = new Comando(); 
            ssSql.Timeout = timeoutComando;
        }
        /// <summary>
        /// Runs the configuration constructor first, then replaces the Comando it created with a
        /// new one carrying the timeout.
        /// </summary>
        public Manipulador(int timeoutComando) : this()
        {
            ssSql = new Comando(); 
            ssSql.Timeout = timeoutComando;
        } 

        /// <summary>
        /// Opens the connection directly, so it must be closed, the state Desconectar leaves it in
        /// between calls outside a transaction; SqlConnection.Open throws on a connection that is
        /// already open.
        /// </summary>
        public void AbrirTransacao()
        {
            conSql.Open(); 
            tranSql = conSql.BeginTransaction();  
        }
        public void AbrirTransacao(string nome)
        {
            conSql.Open();
            tranSql = conSql.BeginTransaction(nome);  
        }
        public void AbrirTransacao(string nome, IsolationLevel nivel)
        {
            conSql.Open();
            tranSql = conSql.BeginTransaction(nivel, nome);
        }
        public void AbrirTransacao(IsolationLevel nivel)
        {
            conSql.Open();
            tranSql = conSql.BeginTransaction(nivel);  
        }

        [Obsolete("Utilize EfetivarTransacao")]
        public void Efetivar()
        {
            EfetivarTransacao(); 
        } 
        [Obsolete("Utilize AbortarTransacao")]
        public void Abortar()
        {
            AbortarTransacao(); 
        }
 
        /// <summary>
        /// Requires an open transaction, since tranSql is used without a null check. The reader is
        /// released first, and tranSql is cleared before Desconectar so that the check in
        /// RedefinirConexao lets it actually close the connection.
        /// </summary>
        public void EfetivarTransacao()
        { 
            LiberarDataReader(); 
            tranSql.Commit();
            tranSql.Dispose(); 
            tranSql = null;
            Desconectar();
        }
        /// <summary>
        /// Same order as EfetivarTransacao, rolling back instead of committing.
        /// </summary>
        public void AbortarTransacao()
        {
            LiberarDataReader();  
            tranSql.Rollback();
            tranSql.Dispose(); 
            tranSql = null;
            Desconectar();
        }

        private void Conectar()
        {
            RedefinirConexao(true); 
        }
        private void Desconectar()
        {
            RedefinirConexao(false);
        }
        /// <summary>
        /// Opens or closes only when no transaction is active, and closes any reader left by
        /// Consultar or ConsultarColuna either way, so starting a new command through Conectar also
        /// ends a pending read.
        /// </summary>
        private void RedefinirConexao(bool abrirConexao)
        {
            if (tranSql == null)
            {
                if (abrirConexao)
                {
                    if (conSql.State != ConnectionState.Open)
                    {
                        conSql.Open();
                    }
                }
                else
                {
                    if (conSql.State != ConnectionState.Closed)
                    {
                        conSql.Close();
                    }
                }
            }
            LiberarDataReader();
        }
        /// <summary>
        /// The field keeps the closed reader until the next Consultar or ConsultarColuna replaces
        /// it.
        /// </summary>
        private void LiberarDataReader()
        { 
            if( sqlReader != null )
            {
                try
                { 
                    sqlReader.Close();   
                }
                catch
                { 
                } 
                finally
                {
                    sqlReader.Close(); 
                }
            } 
        }

        public int Executar(Comando script)
        {
            try
            {
                intLinhasAfetadas = 0;
                this.Conectar(); 
                using(SqlCommand sqlCmd = script.SqlCommand)
                {
                    // A command on a connection with a pending transaction must carry that
                    // transaction for SqlClient to run it; the same step recurs in every execute
                    // method below.
                    if( tranSql != null )
                    {
                        sqlCmd.Transaction = tranSql; 
                    } 
                    sqlCmd.Connection = conSql; 
                    intLinhasAfetadas = sqlCmd.ExecuteNonQuery(); 
                    // When exactly one row is affected and the upper-cased script contains INSERT,
                    // the same command is reused to read the identity produced. Example: "insert
                    // into CLIENTE ..." affecting 1 row sets IndiceAutomatico, while an UPDATE or
                    // a multi-row INSERT leaves it unchanged. Because the command is shared with
                    // the Comando, its text becomes SELECT @@IDENTITY.
                    if (intLinhasAfetadas == 1 && script.Script.ToUpper().IndexOf("INSERT") != -1)
                    {
                        sqlCmd.CommandText = "SELECT @@IDENTITY";
                        intIndiceAutomatico = Tratar.Int(sqlCmd.ExecuteScalar());  
                    }
                }
            }
            finally
            {
                this.Desconectar();
            }
            return intLinhasAfetadas;
        }
        /// <summary>
        /// Returns the column's current maximum plus one, or 1 for an empty table because of
        /// ISNULL(...,0); for example, MAX = 41 gives 42. Table and column names are trimmed,
        /// upper-cased and concatenated into the SQL. Any failure, such as a missing table, is
        /// swallowed and also returns 1.
        /// </summary>
        public int NovoIndice(string Tabela, string Coluna)
        {
            int intRetorno = 1; 
            try
            {
                intRetorno += Tratar.Int(ConsultarColuna("SELECT ISNULL(MAX(" + Coluna.ToUpper().Trim() + "),0) FROM " + Tabela.ToUpper().Trim()));
            }
            catch
            {
            }
            return intRetorno; 
        }
        public int Executar()
        {
            return this.Executar(ssSql); 
        }
        public int Executar(string sql)
        {
            return this.Executar(new Comando(sql)); 
        }
        public bool RetornaDados()
        {
            return this.RetornaDados(ssSql); 
        }
        public bool RetornaDados(string sql)
        {
            return this.RetornaDados(new Comando(sql));
        }
        /// <summary>
        /// Tells only whether the query yields at least one row; one Read is done, the reader is
        /// closed, and the connection is released in finally.
        /// </summary>
        public bool RetornaDados(Comando script)
        {
            bool boolTemRegistros = false;

            try
            {
                this.Conectar(); 
                using(SqlCommand sqlCmd = script.SqlCommand)
                { 
                    if( tranSql != null )
                    {
                        sqlCmd.Transaction = tranSql; 
                    }
                    sqlCmd.Connection = conSql; 
                    using( SqlDataReader dataReader = sqlCmd.ExecuteReader() )
                    { 
                        boolTemRegistros = dataReader.Read(); 
                        dataReader.Close();
                    }
                }
            }
            finally
            {
                this.Desconectar();
            }
            return boolTemRegistros;
        }
        public object ConsultarColuna()
        {
            return ConsultarColuna(ssSql, null); 
        }
        public object ConsultarColuna(string sql)
        {
            return ConsultarColuna(sql, null);
        }
        public object ConsultarColuna(string sql, string coluna)
        {
            return ConsultarColuna(new Comando(sql), coluna);
        }
        /// <summary>
        /// Returns the first row's value from column 0, or from the named column when coluna is
        /// given. With no rows it returns an empty string, and a database null comes back as
        /// DBNull.Value. Example: "SELECT COUNT(*) FROM T" returns the count boxed as object.
        /// </summary>
        public object ConsultarColuna(Comando script, string coluna)
        {
             
            object valor = "";

            try
            {
                this.Conectar(); 
                using( SqlCommand sqlCmd = script.SqlCommand )
                {
                    if( tranSql != null )
                    {
                        sqlCmd.Transaction = tranSql; 
                    }
                    sqlCmd.Connection = conSql;
                    sqlReader = sqlCmd.ExecuteReader(); 
                    if (sqlReader.Read())
                    {
                        if (coluna == null)
                        {
                            valor = sqlReader[0];
                        }
                        else
                        {
                            valor = sqlReader[coluna]; 
                        }
                    }
                    sqlReader.Close(); 
                }
            }
            finally
            {
                this.Desconectar();
            }
            return valor;
        }
        public DataTable DataTable(string Select)
        {
            return DataTable(null, null, Select); 
        }
        public DataTable DataTable()
        {
            return DataTable(ssSql);
        }
        public DataTable DataTable(string Tabela, string Condicoes)
        {
            return DataTable(Tabela, Condicoes, null);
        }
        /// <summary>
        /// Builds SELECT * for the table unless a full Select is given, then appends WHERE with the
        /// conditions when they are neither null nor empty. Example: ("CLIENTE", "ATIVO = 'S'",
        /// null) yields SELECT * FROM CLIENTE WHERE ATIVO = 'S'. Given both a Select and
        /// conditions, WHERE is appended to that Select.
        /// </summary>
        public DataTable DataTable(string Tabela, string Condicoes, string Select)
        {
            if (Select == null)
                Select = "SELECT * FROM " + Tabela;
            if (!(Condicoes == null) & Condicoes != "" )
                Select = Select + " WHERE " + Condicoes;

            return DataTable(new Comando(Select)); 
        }
        /// <summary>
        /// Fills a new table named GWDataTable; the row counters are reset but not set from the
        /// result, so LinhasLidas stays 0 after this call.
        /// </summary>
        public DataTable DataTable(Comando comando)
        {
            DataTable dados = new DataTable("GWDataTable");
            intLinhasLidas = 0;
            intLinhasAfetadas = 0; 

            try
            {
                this.Conectar(); 
                using (SqlCommand sqlCmd = comando.SqlCommand)
                {
                    if( tranSql != null )
                    {
                        sqlCmd.Transaction = tranSql; 
                    }
                    sqlCmd.Connection = conSql; 
                    using( SqlDataAdapter adapter = new SqlDataAdapter(sqlCmd))
                    {
                        adapter.Fill(dados);
                    }
                }
            }
            finally
            {
                this.Desconectar();
            }

            return dados;
        }
        /// <summary>
        /// Fills the caller's table from the shared Comando, then clears that Comando's text and
        /// parameters, but only when the fill succeeds.
        /// </summary>
        public void DataTable(DataTable objeto)
        { 
            try
            {
                this.Conectar(); 
                using(SqlCommand sqlCmd = ssSql.SqlCommand)
                {
                    if( tranSql != null )
                    {
                        sqlCmd.Transaction = tranSql; 
                    }
                    sqlCmd.Connection = conSql; 
                    using (SqlDataAdapter adapter = new SqlDataAdapter(sqlCmd))
                    {
                        adapter.Fill(objeto);
                    }
                }
                ssSql.Limpar();
            }
            finally
            {
                this.Desconectar();
            }
        }

        public void Popular(DataTable dados)
        {
            Popular(dados, ssSql); 
        }
        public void Popular(DataTable dados, string sql)
        {
            Popular(dados, new Comando(sql));
        }
        /// <summary>
        /// After a successful fill the shared Comando is cleared even when a different Comando was
        /// passed in, so anything prepared in Sql is lost.
        /// </summary>
        public void Popular( DataTable dados, Comando comando )
        {
            try
            {
                this.Conectar(); 
                using(SqlCommand sqlCmd = comando.SqlCommand)
                {
                    if (tranSql != null)
                    {
                        sqlCmd.Transaction = tranSql;
                    }
                    sqlCmd.Connection = conSql;
                    using (SqlDataAdapter adapter = new SqlDataAdapter(sqlCmd))
                    { 
                        adapter.Fill(dados); 
                    }
                } 
                ssSql.Limpar();
            }
            finally
            {
                this.Desconectar();
            }
        }
 
        public void Consultar()
        {
            Consultar(ssSql);
        }
        public void Consultar(string sql)
        {
            Consultar(new Comando(sql));
        }
        /// <summary>
        /// Leaves the connection open and the reader in sqlReader; only a failure closes the
        /// connection here. The required order is Consultar, then ExistemRegistros before each
        /// row's Ler* calls, until ExistemRegistros returns false.
        /// </summary>
        public void Consultar(Comando script)
        {
            try
            { 
                this.Conectar();
                intLinhasLidas = 0;
                intLinhasAfetadas = 0;
                using (SqlCommand sqlCmd = script.SqlCommand)
                {
                    if( tranSql != null )
                    {
                        sqlCmd.Transaction = tranSql; 
                    }
                    sqlCmd.Connection = conSql;
                    sqlReader = sqlCmd.ExecuteReader();
                }
            }
            catch( Exception ex )
            { 
                this.Desconectar(); 
                throw ex;
            }
        }
        /// <summary>
        /// Advances the reader one row and counts it. A false result, or any exception such as no
        /// reader having been opened, ends the query: the connection is released and both counters
        /// are reset, so LinhasLidas holds a count only while rows are being read.
        /// </summary>
        public bool ExistemRegistros()
        {
            bool resultado = true;  
            try
            { 
                resultado = sqlReader.Read();
            } catch (Exception ) 
            { 
                resultado = false;
            }
            finally
            {
                if( resultado )
                {
                    intLinhasLidas++; 
                }
                else
                {
                    this.Desconectar();
                    intLinhasLidas = 0; 
                    intLinhasAfetadas = 0;
                }
            }
            return resultado; 
        }
        public object Ler(string coluna)
        {
            return Ler(coluna, null); 
        }
        public object Ler(string coluna, object padrao)
        { 
            return Ler( sqlReader.GetOrdinal( coluna ), padrao ); 
        }
        public object Ler(int indice)
        {
            return Ler(indice, null);
        }
        /// <summary>
        /// Returns padrao when the column holds a database null, otherwise the raw boxed value.
        /// </summary>
        public object Ler(int indice, object padrao)
        { 
            if (Nulo(indice))
            {
                return padrao;
            }

            return sqlReader[ indice ];
        }
        public string LerString(string coluna)
        { 
            return LerString(coluna, ""); 
        }
        public string LerString(string coluna, string padrao)
        { 
            return LerString( sqlReader.GetOrdinal( coluna ), padrao ); 
        }
        public string LerString(int indice)
        { 
            return LerString(indice, ""); 
        }
        public string LerString(int indice, string padrao)
        {
            return Valdenor.Uteis.Compact.Tratar.String( sqlReader[indice], padrao ); 
        }
        public DateTime LerDateTime(string coluna)
        {
            return LerDateTime(coluna, DateTime.MinValue);
        }
        public DateTime LerDateTime(string coluna, DateTime padrao)
        { 
            return LerDateTime( sqlReader.GetOrdinal( coluna ), padrao ); 
        }
        public DateTime LerDateTime(int indice)
        {
            return LerDateTime(indice, DateTime.MinValue);
        }
        public DateTime LerDateTime(int indice, DateTime padrao)
        {
            return Valdenor.Uteis.Compact.Tratar.DateTime(sqlReader[indice], padrao);
        }
        public int LerInt( string coluna )
        {
            return LerInt( coluna, 0 ); 
        }
        public int LerInt( string coluna, int padrao )
        { 
            return LerInt( sqlReader.GetOrdinal( coluna ), padrao ); 
        }
        public int LerInt( int indice )
        { 
            return LerInt( indice, 0 ); 
        }
        public int LerInt( int indice, int padrao )
        {
            return Valdenor.Uteis.Compact.Tratar.Int(sqlReader[indice], padrao);
        }
        public Int16 LerInt16(string coluna)
        { 
            return LerInt16(coluna, 0); 
        }
        public Int16 LerInt16(string coluna, Int16 padrao)
        { 
            return LerInt16( sqlReader.GetOrdinal( coluna ), padrao ); 
        }
        public Int16 LerInt16(int indice)
        {
            return LerInt16(indice, 0);
        }
        public Int16 LerInt16(int indice, Int16 padrao)
        {
            return Valdenor.Uteis.Compact.Tratar.Int16(sqlReader[indice], padrao);
        }
        public Int64 LerInt64(string coluna)
        { 
            return LerInt64(coluna, 0); 
        }
        public Int64 LerInt64(string coluna, Int64 padrao)
        { 
            return LerInt64( sqlReader.GetOrdinal( coluna ), padrao ); 
        }
        public Int64 LerInt64(int indice)
        {
            return LerInt64(indice, 0);
        }
        public Int64 LerInt64(int indice, Int64 padrao)
        {
            return Valdenor.Uteis.Compact.Tratar.Int64(sqlReader[indice], padrao);
        }
        public decimal LerDecimal(string coluna)
        { 
            return LerDecimal(coluna, 0); 
        }
        public decimal LerDecimal(string coluna, decimal padrao)
        { 
            return LerDecimal( sqlReader.GetOrdinal( coluna ), padrao ); 
        }
        public decimal LerDecimal(int indice)
        {
            return LerDecimal(indice, 0);
        }
        public decimal LerDecimal(int indice, decimal padrao)
        {
            return Valdenor.Uteis.Compact.Tratar.Decimal(sqlReader[indice], padrao);
        }
        public double LerDouble(string coluna)
        {
            return LerDouble(coluna, 0);
        }
        public double LerDouble(string coluna, double padrao)
        { 
            return LerDouble( sqlReader.GetOrdinal( coluna ), padrao ); 
        }
        public double LerDouble(int indice)
        {
            return LerDouble(indice, 0);
        }
        public double LerDouble(int indice, double padrao)
        {
            return Valdenor.Uteis.Compact.Tratar.Double(sqlReader[indice], padrao);
        }
        public float LerFloat(string coluna)
        {
            return LerFloat(coluna, 0.0f);
        }
        public float LerFloat(string coluna, float padrao)
        { 
            return LerFloat( sqlReader.GetOrdinal( coluna ), padrao ); 
        }
        public float LerFloat(int indice)
        {
            return LerFloat(indice, 0.0f);
        }
        /// <summary>
        /// GetFloat does no conversion, so the column must be stored as a 32-bit real; a null gives
        /// padrao.
        /// </summary>
        public float LerFloat(int indice, float padrao)
        {
            if (Nulo(indice))
            {
                return padrao;
            }
            return sqlReader.GetFloat(indice);
        }
        public bool LerBoolean(string coluna)
        { 
            return LerBoolean( sqlReader.GetOrdinal( coluna ) ); 
        }
        /// <summary>
        /// Maps the trimmed, upper-cased text: S, Y and 1 give true, while N, 0 and any other text,
        /// including an empty column, give false. Example: " s " becomes "S" and returns true.
        /// </summary>
        public bool LerBoolean(int indice)
        {
            string expressao = LerString(indice).ToUpper().Trim();
            bool retorno = false; 
            switch (expressao)
            {
                case "S": 
                    retorno = true;
                    break;
                case "N":
                    retorno = false;
                    break;
                case "Y": 
                    retorno = true;
                    break;
                case "1":
                    retorno = true;
                    break;
                case "0":
                    retorno = false;
                    break;
            }
            return retorno; 
        }
        public byte LerByte(string coluna)
        { 
            return LerByte(coluna, 0); 
        }
        public byte LerByte(string coluna, byte padrao)
        { 
            return LerByte( sqlReader.GetOrdinal( coluna ), padrao ); 
        }
        public byte LerByte(int indice)
        { 
            return LerByte( indice, 0 );
        }
        public byte LerByte(int indice, byte padrao)
        {
            return Valdenor.Uteis.Compact.Tratar.Byte(sqlReader[indice], padrao);
        }
        public char[] LerChars(string coluna)
        { 
            return LerChars(coluna, null); 
        }
        public char[] LerChars(string coluna, char[] padrao)
        { 
            return LerChars( sqlReader.GetOrdinal( coluna ), padrao ); 
        }
        public char[] LerChars(int indice)
        { 
            return LerChars(indice, null);
        }
        /// <summary>
        /// Needs a string column, since GetString does not convert other types.
        /// </summary>
        public char[] LerChars(int indice, char[] padrao)
        {
            if (Nulo(indice))
            {
                return padrao;
            }
            return sqlReader.GetString(indice).ToCharArray();
        }
        public byte[] LerBytes(string coluna)
        { 
            return LerBytes(coluna,null); 
        }
        public byte[] LerBytes(string coluna, byte[] padrao)
        { 
            return LerBytes( sqlReader.GetOrdinal( coluna ), padrao ); 
        }
        public byte[] LerBytes(int indice)
        { 
            return LerBytes( indice, null );
        }
        /// <summary>
        /// The value is cast directly, so the column must hold binary data.
        /// </summary>
        public byte[] LerBytes(int indice, byte[] padrao)
        {
            if (Nulo(indice))
            {
                return padrao;
            }
            return (byte[])sqlReader[indice];
        }
        public Bitmap LerBitmap(string coluna)
        {
            return LerBitmap(coluna, null); 
        }
        public Bitmap LerBitmap(string coluna, Bitmap padrao)
        { 
            return LerBitmap( sqlReader.GetOrdinal( coluna ), padrao ); 
        }
        public Bitmap LerBitmap(int indice)
        { 
            return LerBitmap( indice, null );
        }
        public Bitmap LerBitmap(int indice, Bitmap padrao)
        { 
            if (Nulo(indice))
            {
                return padrao;
            }
            return Conversor.BytesParaBitmap(this.LerBytes(indice)); 
        }
        public string NomeColuna(int indice)
        {
            return sqlReader.GetName( indice ); 
        }
        public bool Nulo(string coluna)
        {
            return Nulo( sqlReader.GetOrdinal( coluna ) ); 
        }
        public bool Nulo(int indice)
        {
            return sqlReader.IsDBNull( indice );
        }
        public Type Tipo(string coluna)
        {
            return Tipo( sqlReader.GetOrdinal( coluna ) ); 
        }
        public Type Tipo(int indice)
        {
            return sqlReader.GetFieldType( indice );
        }

        public int Colunas
        {
            get 
            {
                return sqlReader.FieldCount;
            }
        }

        /// <summary>
        /// Opens and closes the connection to test it, storing the exception message in ErroConexao
        /// on failure. While a transaction is active Conectar does nothing, so this returns true
        /// without a test.
        /// </summary>
        public bool ConexaoValida
        {
            get 
            {
                strErroConexao = "";
                bool retorno = false;
                try
                {
                    this.Conectar();
                    retorno = true;
                }
                catch( Exception ex ) 
                { 
                    strErroConexao = ex.Message;
                }
                finally
                {
                    this.Desconectar(); 
                }
                return retorno; 
            }
        }
        public string ErroConexao
        {
            get 
            {
                return strErroConexao;
            }
        }
        public Comando Sql
        {
            get 
            {
                return ssSql;
            }
        }
        public int LinhasAfetadas
        {
            get 
            {
                return intLinhasAfetadas; 
            }
        }
        public int LinhasLidas
        {
            get
            {
                return intLinhasLidas;
            }
        }
        public SqlConnection Connection
        {
            get
            {
                return conSql; 
            }
        }
        public int IndiceAutomatico
        {
            get
            {
                return intIndiceAutomatico; 
            }
        }
        public int TimeoutComando
        {
            get 
            {
                return ssSql.Timeout;
            }
            set
            {
                ssSql.Timeout = value;
            }
        }

        /// <summary>
        /// Closes the connection when no transaction is open and disposes the shared Comando. A
        /// transaction still open is disposed, which rolls back its uncommitted work, and then its
        /// connection is closed.
        /// </summary>
        public void Dispose()
        {
            this.Desconectar(); 
            this.Sql.Dispose();
            if( tranSql != null )
            {
                tranSql.Dispose(); 
                conSql.Close(); 
            }
            if( conSql != null )
            {
                conSql.Dispose();
            }
        }
    } 
}
