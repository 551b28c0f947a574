/*
 * Runs SQL against one SQLite connection held for the object's lifetime, optionally inside a
 * single transaction, and returns results as counts, scalar values, DataTables or a forward-only
 * reader. Most query methods follow the same path: Conectar opens the connection, the Comando's
 * underlying command is bound to conSql and to tranSql when one is set, the command runs, and a
 * finally block calls Desconectar. While tranSql is set, Conectar and Desconectar leave the
 * connection open, so every command between AbrirTransacao and EfetivarTransacao or
 * AbortarTransacao shares it. Consultar differs: it leaves the connection and reader open for
 * ExistemRegistros and the Ler methods. Parameterless overloads use the shared Comando exposed as
 * Sql.
 */
using System;
using System.Data;
using System.Data.SQLite;
using Valdenor.Uteis.Compact;

namespace Valdenor.Dados.SQLite.Compact
{
	/// <summary>
    /// Classe para persistência de dados com utilização de bancos de dados SQLite.
    /// </summary>
    public sealed class Manipulador:IDisposable
    {
        //Propiedades
        SQLiteConnection conSql;
        /// <summary>
        /// While non-null, RedefinirConexao neither opens nor closes the connection, and each
        /// command is given this transaction.
        /// </summary>
        SQLiteTransaction tranSql;
        /// <summary>
        /// Reader left open by Consultar for ExistemRegistros and the Ler methods; ConsultarColuna
        /// also stores its reader here. LiberarDataReader disposes it but the field keeps the
        /// reference.
        /// </summary>
        SQLiteDataReader sqlReader;
        /// <summary>
        /// Shared command behind the Sql property, used by every parameterless Executar,
        /// RetornaDados, ConsultarColuna, DataTable, Popular and Consultar overload.
        /// </summary>
        Comando ssSql;
        /// <summary>
        /// Written only when Executar affects exactly one row with INSERT in its text; otherwise it
        /// keeps the previous value.
        /// </summary>
        Int32 intIndiceAutomatico;
        Int32 intLinhasAfetadas;
        Int32 intLinhasLidas;
		/// <summary>
		/// Filled by ConexaoValida with the message of the exception that stopped the connection
		/// from opening.
		/// </summary>
		String strErroConexao = "";
		
		/// <summary>
		/// Construtor padrão da classe
		/// </summary>
		public Manipulador()
		{
			String conexao = "";
			// A missing key makes ToString throw, and a failing MobileConfiguration type
			// initializer throws too; both are swallowed so that the check below reports a single
			// message.
			try {  conexao = MobileConfiguration.Settings["ConnectionString"].ToString(); } catch {}
			if (String.IsNullOrEmpty(conexao)) throw new Exception("A string de conexão não foi localizada no arquivo de configuração");
			this.conSql = new SQLiteConnection(conexao);
			// CreateCommand binds the shared command to conSql from the start.
			this.ssSql = new Comando(this.conSql);
		}
		/// <summary>
		/// Construtor recebe como parâmento uma string de conexão: 
		/// </summary>
		public Manipulador(Object ConnectionString)
        {
          // A null argument throws on ToString before any connection object exists.
          this.conSql = new SQLiteConnection(ConnectionString.ToString());
          this.ssSql = new Comando(this.conSql);
        }
		/// <summary>
		/// Construtor recebe como parâmento uma string de conexão.
		/// </summary>
		public Manipulador(Object ConnectionString, Int32 timeoutComando)
		{
			this.conSql = new SQLiteConnection(ConnectionString.ToString());
			this.ssSql = new Comando(this.conSql);
			// The timeout applies only to the shared Sql command; commands built from a string use
			// the SQLiteCommand default.
			this.ssSql.Timeout = timeoutComando;
		}
		/// <summary>
		/// Construtor padrão da classe infomando o Timeout de comando
		/// </summary>
		public Manipulador(Int32 timeoutComando):this()
		{
			// Replaces the Comando built by this(), which came from conSql.CreateCommand; this one
			// starts without a connection, which Executar supplies when Connection is null and the
			// other methods always assign.
			this.ssSql = new Comando();
			this.ssSql.Timeout = timeoutComando;
		}
		/// <summary>
		/// Inicia a transação
		/// </summary>
        public void AbrirTransacao()
        {
            // This connection stays open across later calls, because RedefinirConexao skips both
            // opening and closing while tranSql is set.
            this.conSql.Open();
            this.tranSql = this.conSql.BeginTransaction();
		}
		/// <summary>
		/// Inicia a transação 
		/// </summary>
        public void AbrirTransacao(IsolationLevel nivel)
        {
            this.conSql.Open();
            this.tranSql = this.conSql.BeginTransaction(nivel);
        }
		/// <summary>
		/// Conclui a transação
		/// </summary>
        public void EfetivarTransacao()
        {
            // Releases any reader left by Consultar or ConsultarColuna before the transaction
            // ends.
            this.LiberarDataReader();
            // Without a prior AbrirTransacao, tranSql is null and this call throws.
            this.tranSql.Commit();
            // Ends the transaction and closes its connection, so the Manipulador can be used again.
            this.tranSql.Dispose();
            // Must be cleared before Desconectar, otherwise RedefinirConexao would still see a
            // transaction and leave the connection open.
            this.tranSql = null;
            this.Desconectar();
        }
		/// <summary>
		/// Aborta a transação
		/// </summary>
        public void AbortarTransacao()
        {
            this.LiberarDataReader();
            // Same order as EfetivarTransacao: reader released, rollback, transaction cleared,
            // then connection closed.
            this.tranSql.Rollback();
            this.tranSql.Dispose();
            this.tranSql = null;
            this.Desconectar();
        }
		/// <summary>
		/// Conecta no banco SQLite
		/// </summary>
        void Conectar()
        {
            this.RedefinirConexao(true);
        }
		/// <summary>
		/// Desconecta do banco SQLite
		/// </summary>
        void Desconectar()
        {
            this.RedefinirConexao(false);
        }
        /// <summary>
        /// Opens or closes the connection only when no transaction is active, and releases the
        /// stored reader in both cases. Because Conectar also releases it, starting any other query
        /// while iterating a Consultar result ends that iteration.
        /// </summary>
        void RedefinirConexao(Boolean abrirConexao)
        {
            if (this.tranSql == null)
            {
                if (abrirConexao)
                {
                    // The state checks keep a repeated Conectar from reopening an open connection
                    // and a repeated Desconectar from closing a closed one.
                    if (this.conSql.State != System.Data.ConnectionState.Open)
                        this.conSql.Open();
                }
                else
                {
                    if (this.conSql.State != System.Data.ConnectionState.Closed)
                        this.conSql.Close();
                }
            }
            this.LiberarDataReader();
        }
        void LiberarDataReader()
        {
            // Errors from Close are ignored, and Dispose still runs through the finally block.
            if (this.sqlReader != null)
            {
                try
                {
                    try { this.sqlReader.Close(); }
                    catch { }
                }
                finally { this.sqlReader.Dispose(); }
            }
        }
		/// <summary>
		/// Executa uma operação (INSERT, UPDATE, DELETE)
		/// </summary>
        public Int32 Executar(Comando script)
        {
            try
            {
                //Inicializar a contagem de linhas afetadas
                this.intLinhasAfetadas = 0;

                //Preparar a conexão
                Conectar();

				// Throws when the Comando has no SQL text; it runs after Conectar, so the finally
				// block still disconnects.
				SQLiteCommand comando = script.SQLiteCommand;

                //Associar uma transação para o comando
                if (this.tranSql != null)
                    comando.Transaction = this.tranSql;

                //Atribuir a conexão
                if (comando.Connection == null)
                    comando.Connection = this.conSql;

                //Executar o comando
                this.intLinhasAfetadas = comando.ExecuteNonQuery();

				//Retorna o Indice automático
				if (this.intLinhasAfetadas == 1 && script.Script.ToUpper().IndexOf("INSERT") != -1)
				{
					// Reuses the caller's command, so its CommandText is overwritten; when called
					// through Executar(), Sql ends up holding this query with its old parameters.
					// The test above is case-insensitive and matches INSERT anywhere in the text,
					// e.g. "insert into t(a) values(1)" becomes "INSERT INTO T(A) VALUES(1)",
					// found at index 0.
					comando.CommandText = "SELECT last_insert_rowid()";
					// Runs on the same connection before Desconectar, which last_insert_rowid
					// needs, since it reports the last insert on that connection.
					this.intIndiceAutomatico = Tratar.Int(comando.ExecuteScalar());
				}
            }
            finally { this.Desconectar(); }
            // Errors propagate to the caller after the finally block has disconnected; on success
            // the count is also kept in LinhasAfetadas.
            return this.intLinhasAfetadas;
        }
		/// <summary>
		/// Retorna um índice
		/// </summary>
		public Int32 NovoIndice(String Tabela, String Coluna)
		{
			// Result is one more than the column's maximum: a maximum of 41 gives 42, and an empty
			// table makes IFNULL yield 0, giving 1.
			Int32 inIndice = 1;
			try
			{
				// Table and column names are trimmed, upper-cased and concatenated into the SQL
				// text rather than bound as parameters.
				inIndice += Tratar.Int(this.ConsultarColuna("SELECT IFNULL(MAX(" + Coluna.ToUpper().Trim() + "),0) FROM " + Tabela.ToUpper().Trim()));
			}
			catch { }
			// Any failure of the query or conversion is swallowed, leaving the starting value 1.
			return inIndice;
		}
		/// <summary>
		/// Executa uma operação do comando SQL montado
		/// </summary>
		public Int32 Executar()
        {
            // Sql is not cleared here, so its text and parameters remain for the next call.
            return this.Executar(this.Sql);
        }
		/// <summary>
		/// Executa uma operação SQL recebida como parâmetro
		/// </summary>
		public Int32 Executar(String sql)
        {
            // The new Comando has no connection; Executar attaches conSql because Connection is
            // null.
            return this.Executar(new Comando(sql));
        }
		/// <summary>
		/// Retorna se a execução do comando atual retornar registros
		/// </summary>
		public Boolean RetornaDados()
        {
            return this.RetornaDados(this.Sql);
        }
		/// <summary>
		/// Retorna se a execução do comando atual retornar registros
		/// </summary>
		public Boolean RetornaDados(String sql)
        {
            return this.RetornaDados(new Comando(sql));
        }
		/// <summary>
		/// Consulta
		/// </summary>
        public Boolean RetornaDados(Comando script)
        {
			// Uses a local reader rather than sqlReader, so a Consultar iteration is affected only
			// through Conectar.
			Boolean ret = false;
			try
			{
				//Conectar
				Conectar();

				//Montar o comando
				using (SQLiteCommand Comando = script.SQLiteCommand)
				{
					if (this.tranSql != null) Comando.Transaction = this.tranSql;
					Comando.Connection = this.conSql;
					using (SQLiteDataReader reader = Comando.ExecuteReader())
					{
						// HasRows tells whether the result has at least one row without consuming
						// any.
						ret = reader.HasRows;
						reader.Close();
					}
				}
			}
			// Desconectar
			finally { this.Desconectar(); }

			return ret;
        }
		/// <summary>
		/// Consulta
		/// </summary>
        public Object ConsultarColuna()
        {
            // With a null column name the value comes from the first column of the first row.
            return this.ConsultarColuna(this.Sql, null);
        }
		/// <summary>
		/// Consulta
		/// </summary>
        public Object ConsultarColuna(String sql)
        {
            return this.ConsultarColuna(sql, null);
        }
		/// <summary>
		/// Consulta
		/// </summary>
        public Object ConsultarColuna(String sql, String coluna)
        {
            return this.ConsultarColuna(new Comando(sql), coluna);
        }
		/// <summary>
		/// Consulta
		/// </summary>
        public Object ConsultarColuna(Comando script, String coluna)
        {
            // Stays "" when the query returns no row, whereas a row with a NULL value yields
            // DBNull.Value, so callers can tell the two apart.
            Object retorno = "";
			try
			{
				//Conectar
				this.Conectar();

				//Montar o comando
				using (SQLiteCommand Comando = script.SQLiteCommand)
				{
					if (this.tranSql != null) Comando.Transaction = this.tranSql;
					Comando.Connection = this.conSql;
					// Stored in the field, so Desconectar in the finally block disposes it again
					// after Close.
					this.sqlReader = Comando.ExecuteReader();

					//Ler conteúdo
					if (this.sqlReader.Read())
					{
						// A column name that is not in the result throws.
						if (coluna == null) retorno = this.sqlReader[0];
						else retorno = this.sqlReader[coluna];
					}
					this.sqlReader.Close();
				}
			}
			// Desconectar
			finally { this.Desconectar(); }
           
            return retorno;
        }
		/// <summary>
		/// Retorna uma nova instância da classe DataTable
		/// </summary>
        public DataTable DataTable(String Select)
        {
            // A null Tabela is never used here, because Select is already set.
            return this.DataTable(null, null, Select);
        }
		/// <summary>
		/// Retorna uma nova instância da classe DataTable
		/// </summary>
        public DataTable DataTable()
        {
            return this.DataTable(this.Sql);
        }
		/// <summary>
		/// Retorna uma nova instância da classe DataTable informando as condições
		/// </summary>
        public DataTable DataTable(String Tabela, String Condicoes)
        {
            return this.DataTable(Tabela, Condicoes, null);
        }
		/// <summary>
		/// Retorna uma nova instância da classe DataTable informando as condições
		/// </summary>
        public DataTable DataTable(String Tabela, String Condicoes, String Select)
        {
            // For ("CLIENTE", "ATIVO = 1", null) the text becomes "SELECT * FROM CLIENTE WHERE
            // ATIVO = 1"; a null or empty Condicoes adds no WHERE, and a given Select has the
            // WHERE appended to it.
            if (Select == null) Select = "SELECT * FROM " + Tabela;
            if (Condicoes != null & Condicoes != "") Select += " WHERE "+Condicoes;
            return this.DataTable(new Comando(Select));
        }
		/// <summary>
		/// Retorna uma nova instância da classe DataTable informando as condições
		/// </summary>
		public DataTable DataTable(Comando comando)
        {
			// Both counters are reset, but Fill does not update them, so LinhasLidas stays 0 after
			// this call.
			DataTable novoDataTable = new DataTable("GWDataTable");
            //Limpar o número de linhas
            this.intLinhasLidas = 0;
            this.intLinhasAfetadas = 0;

			try
			{
				//Conectar
				this.Conectar();

				//Montar o comando
				using (SQLiteCommand Command = comando.SQLiteCommand)
				{
					if (this.tranSql != null) Command.Transaction = this.tranSql;
					Command.Connection = this.conSql;
					using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(Command))
					{
						// Fill takes the columns and rows from the result set.
						adapter.Fill(novoDataTable);
					}
				}
			}
			//Desconectar
			finally { this.Desconectar(); }

			return novoDataTable;
        }
		/// <summary>
		/// Popula um DataTable com uma consulta resultando os dados em um DataTable preenchido
		/// </summary>
        public void DataTable(DataTable objeto)
        {
            // Runs Sql without try/finally: Limpar and Desconectar only run when Fill succeeds.
            this.Conectar();
            using (SQLiteCommand Command = this.Sql.SQLiteCommand)
            {
                if (this.tranSql != null) Command.Transaction = this.tranSql;
                Command.Connection = this.conSql;
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(Command))
                {
                    adapter.Fill(objeto);
                }
            }
            // Clears text and parameters so the next use of Sql starts empty.
            this.Sql.Limpar();
            this.Desconectar();
        }
        public void Popular(DataTable dados)
        {
            this.Popular(dados, this.ssSql);
        }
        public void Popular(DataTable dados, String sql)
        {
            this.Popular(dados, new Comando(sql));
        }
        public void Popular(DataTable dados, Comando comando)
        {
			try
			{
				//Conectar
				this.Conectar();

				//Montar o comando
				using (SQLiteCommand Command = comando.SQLiteCommand)
				{
					if (this.tranSql != null) Command.Transaction = this.tranSql;
					Command.Connection = this.conSql;
					using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(Command))
					{
						adapter.Fill(dados);
					}
				}
				// Clears Sql even when the command that ran was a different Comando, such as one
				// built from a string.
				this.Sql.Limpar();
			}
			//Desconectar
			finally { this.Desconectar(); }
        }
        public void Consultar()
        {
            this.Consultar(this.Sql);
        }
        public void Consultar(String sql)
        {
            this.Consultar(new Comando(sql));
        }
        public void Consultar(Comando script)
        {
			// On success the connection and sqlReader remain open for ExistemRegistros; only a
			// failure disconnects before rethrowing.
			try
			{
				//Conectar
				this.Conectar();

				//Limpar o numero de linhas lidas / afetadas
				this.intLinhasLidas = 0;
				this.intLinhasAfetadas = 0;

				//Montar o comando
				using (SQLiteCommand Comando = script.SQLiteCommand)
				{
					if (this.tranSql != null) Comando.Transaction = this.tranSql;
					Comando.Connection = this.conSql;
					this.sqlReader = Comando.ExecuteReader();
				}
			}
			catch(Exception err)
			{
				this.Desconectar();
				throw err;
			}
        }
        public Boolean ExistemRegistros()
        {
            // For a three-row result, calls return true, true, true, false while LinhasLidas goes
            // 1, 2, 3 and then resets to 0, so the count must be read inside the loop.
            Boolean Result = true;
            // Without a prior Consultar, sqlReader is null; the exception is caught and treated as
            // the end of the rows.
            try { Result = this.sqlReader.Read(); }
            catch (Exception) { Result = false; }
            finally
            {
                if (Result) this.intLinhasLidas++;
                else
                {
                    // The end of the rows releases the reader and closes the connection unless a
                    // transaction is active.
                    this.Desconectar();
					this.intLinhasLidas = 0;
					this.intLinhasAfetadas = 0;
                }
            }
            return Result;
        }
        public Object Ler(String coluna) { return this.Ler(coluna, null); }
        public Object Ler(String coluna, Object padrao)
        {
            return this.Ler(this.sqlReader.GetOrdinal(coluna), padrao);
        }
        public Object Ler(Int32 indice) { return this.Ler(indice, null); }
        public Object Ler(Int32 indice, Object padrao)
        {
            // DBNull is checked first, so a NULL column returns padrao instead of DBNull.Value.
            if (this.Nulo(indice)) return padrao;
            return this.sqlReader[indice];
        }
        public String LerString(String coluna) { return this.LerString(coluna, ""); }
        public String LerString(String coluna, String padrao)
        {
            return this.LerString(this.sqlReader.GetOrdinal(coluna), padrao);
        }
        public String LerString(Int32 indice) { return this.LerString(indice, ""); }
        public String LerString(Int32 indice, String padrao)
        {
            // The raw value, DBNull included, goes to Tratar.String together with the default; the
            // typed readers from here to LerByte work the same way, while Ler, LerFloat, LerChars
            // and LerBytes check Nulo themselves.
            return Tratar.String(this.sqlReader[indice], padrao);
        }
        public DateTime LerDateTime(String coluna) { return this.LerDateTime(coluna, DateTime.MinValue); }
        public DateTime LerDateTime(String coluna, DateTime padrao)
        {
            return this.LerDateTime(this.sqlReader.GetOrdinal(coluna), padrao);
        }
        public DateTime LerDateTime(Int32 indice) { return this.LerDateTime(indice, DateTime.MinValue); }
        public DateTime LerDateTime(Int32 indice, DateTime padrao)
        {
            return Tratar.DateTime(this.sqlReader[indice], padrao);
        }
        public Int32 LerInt(String coluna) { return this.LerInt(coluna, 0); }
        public Int32 LerInt(String coluna, Int32 padrao)
        {
            return this.LerInt(this.sqlReader.GetOrdinal(coluna), padrao);
        }
        public Int32 LerInt(Int32 indice) { return this.LerInt(indice, 0); }
        public Int32 LerInt(Int32 indice, Int32 padrao)
        {
            return Tratar.Int(this.sqlReader[indice], padrao);
        }
        public Int16 LerInt16(String coluna) { return this.LerInt16(coluna, 0); }
        public Int16 LerInt16(String coluna, Int16 padrao)
        {
            return this.LerInt16(this.sqlReader.GetOrdinal(coluna), padrao);
        }
        public Int16 LerInt16(Int32 indice) { return this.LerInt16(indice, 0); }
        public Int16 LerInt16(Int32 indice, Int16 padrao)
        {
            return Tratar.Int16(this.sqlReader[indice], padrao);
        }
        public Int64 LerInt64(String coluna) { return this.LerInt64(coluna, 0); }
        public Int64 LerInt64(String coluna, Int64 padrao)
        {
            return this.LerInt64(this.sqlReader.GetOrdinal(coluna), padrao);
        }
        public Int64 LerInt64(Int32 indice) { return this.LerInt64(indice, 0); }
        public Int64 LerInt64(Int32 indice, Int64 padrao)
        {
            return Tratar.Int64(this.sqlReader[indice], padrao);
        }
        public Decimal LerDecimal(String coluna) { return this.LerDecimal(coluna, 0); }
        public Decimal LerDecimal(String coluna, Decimal padrao)
        {
            return this.LerDecimal(this.sqlReader.GetOrdinal(coluna), padrao);
        }
        public Decimal LerDecimal(Int32 indice) { return this.LerDecimal(indice, 0); }
        public Decimal LerDecimal(Int32 indice, Decimal padrao)
        {
            return Tratar.Decimal(this.sqlReader[indice], padrao);
        }
        public Double LerDouble(String coluna) { return this.LerDouble(coluna, 0); }
        public Double LerDouble(String coluna, Double padrao)
        {
            return this.LerDouble(this.sqlReader.GetOrdinal(coluna), padrao);
        }
        public Double LerDouble(Int32 indice) { return this.LerDouble(indice, 0); }
        public Double LerDouble(Int32 indice, Double padrao)
        {
            return Tratar.Double(this.sqlReader[indice], padrao);
        }
        public Single LerFloat(String coluna) { return this.LerFloat(coluna, 0); }
        public Single LerFloat(String coluna, Single padrao)
        {
            return this.LerFloat(this.sqlReader.GetOrdinal(coluna), padrao);
        }
        public Single LerFloat(Int32 indice) { return this.LerFloat(indice, 0); }
        public Single LerFloat(Int32 indice, Single padrao)
        {
            if (this.Nulo(indice)) return padrao;
            // GetFloat runs only on non-NULL values, because of the Nulo check above.
            return this.sqlReader.GetFloat(indice);
        }
        public Boolean LerBoolean(String coluna)
        {
            return this.LerBoolean(this.sqlReader.GetOrdinal(coluna));
        }
        public Boolean LerBoolean(Int32 indice)
        {
            // The text is trimmed and upper-cased first, so " s " becomes "S" and returns true.
            String temp = this.LerString(indice).ToUpper().Trim();
            Boolean resultado = false;
            // S, Y and 1 give true; N, 0 and any other text, "T" for example, leave the false
            // default.
            switch (temp)
            {
                case "S": resultado = true; break;
                case "N": resultado = false; break;
                case "Y": resultado = true; break;
                case "1": resultado = true; break;
                case "0": resultado = false; break;
            }
			return resultado;
        }
        public Byte LerByte(String coluna) { return this.LerByte(coluna, 0); }
        public Byte LerByte(String coluna, Byte padrao)
        {
            return this.LerByte(this.sqlReader.GetOrdinal(coluna), padrao);
        }
        public Byte LerByte(Int32 indice) { return this.LerByte(indice, 0); }
        public Byte LerByte(Int32 indice, Byte padrao)
        {
            return Tratar.Byte(this.sqlReader[indice], padrao);
        }
        public Char[] LerChars(String coluna) { return this.LerChars(coluna, null); }
        public Char[] LerChars(String coluna, Char[] padrao)
        {
            return this.LerChars(this.sqlReader.GetOrdinal(coluna), padrao);
        }
        public Char[] LerChars(Int32 indice) { return this.LerChars(indice, null); }
        public Char[] LerChars(Int32 indice, Char[] padrao)
        {
            if (this.Nulo(indice)) return padrao;
            // The column is read as a string and split into characters.
            return this.sqlReader.GetString(indice).ToCharArray();
        }
        public Byte[] LerBytes(String coluna) { return this.LerBytes(coluna, null); }
        public Byte[] LerBytes(String coluna, Byte[] padrao)
        {
            return this.LerBytes(this.sqlReader.GetOrdinal(coluna), padrao);
        }
        public Byte[] LerBytes(Int32 indice) { return this.LerBytes(indice, null); }
        public Byte[] LerBytes(Int32 indice, Byte[] padrao)
        {
            if (this.Nulo(indice)) return padrao;
            // A non-blob value throws on this cast.
            return (Byte[])this.sqlReader[indice];
        }
        public String NomeColuna(Int32 indice)
        {
            return this.sqlReader.GetName(indice);
        }
        public Boolean Nulo(String coluna)
        {
            return this.Nulo(this.sqlReader.GetOrdinal(coluna));
        }
        public Boolean Nulo(Int32 indice)
        {
            return this.sqlReader.IsDBNull(indice);
        }
        public Type Tipo(String coluna)
        {
            return this.Tipo(this.sqlReader.GetOrdinal(coluna));
        }
        public Type Tipo(Int32 indice)
        {
            return this.sqlReader.GetFieldType(indice);
        }
        /// <summary>
        /// Field count of the reader from the last Consultar or ConsultarColuna.
        /// </summary>
        public Int32 Colunas { get { return this.sqlReader.FieldCount; } }
        public  Boolean ConexaoValida
        {
            get
            {
				// Reading this property also releases any open reader, through Conectar and
				// Desconectar, and clears the previous message.
				this.strErroConexao = "";
				Boolean resultado = false;

                try
                {
                    this.Conectar();
                    // Inside a transaction Conectar opens nothing, so this returns true without
                    // testing the connection.
                    resultado = true;
                }
				catch (Exception err)
				{
					strErroConexao = err.Message;
				}
				finally { this.Desconectar(); }
                return resultado;
            }
        }
		public String ErroConexao { get { return this.strErroConexao; } }
		public Comando Sql { get { return this.ssSql; } }
        public Int32 LinhasAfetadas { get { return this.intLinhasAfetadas; } }
        public Int32 LinhasLidas { get { return this.intLinhasLidas; } }
        public SQLiteConnection Connection { get { return this.conSql; } }
        public Int32 IndiceAutomatico { get { return this.intIndiceAutomatico; } }
		/// <summary>
		/// Reads and sets the timeout of Sql only.
		/// </summary>
		public Int32 TimeoutComando { get { return this.ssSql.Timeout; } set { this.ssSql.Timeout = value; } }
		public void Dispose()
		{
			// Closes the connection unless a transaction is still set, and releases the reader.
			this.Desconectar();
			// Disposes the underlying command of the shared Sql Comando.
			this.Sql.Dispose();
			if (this.tranSql != null)
			{
				// A transaction still set is disposed without Commit, and the connection is closed
				// explicitly because Desconectar skipped it.
				this.tranSql.Dispose();
				this.conSql.Close();
			}
			if (this.conSql != null) this.conSql.Dispose();
		}
    }
}
