using System;
using System.Data;
using System.Data.SQLite;
using Valdenor.Uteis.Compact;
using Validar = Valdenor.Uteis.Compact.Validar;

namespace Valdenor.Dados.SQLite.Compact
{
	/// <summary>
    /// Armazena o comando SQL dos metodos Executar e Consultar da classe Manipulador
	/// </summary>
    public class Comando : IDisposable
    {
        //Propiedades
        private SQLiteCommand sqlCmd;
		/// <summary>
		/// Construtor
		/// </summary>
        public Comando()
        {
            this.sqlCmd = new SQLiteCommand();
        }
		/// <summary>
		/// Construtor
		/// </summary>
        public Comando(string sql)
        {
            this.sqlCmd = new SQLiteCommand();
            this.sqlCmd.CommandText = sql;
        }
		/// <summary>
		/// Construtor
		/// </summary>
        public Comando(SQLiteCommand command)
        {
            this.sqlCmd = command;
        }
		/// <summary>
		/// Construtor
		/// </summary>
        public Comando(SQLiteConnection conn)
        {
            this.sqlCmd = conn.CreateCommand();
        }

		/// <summary>
		/// Adicionar parâmetro de transação
		/// </summary>
        public void AddParam(String parametro, DbType tipo, Object valor)
        {
            this.AddValorParam(parametro, tipo, valor);
        }
		/// <summary>
		/// Parâmetro do tipo varchar
		/// </summary>
		public void AddVarchar(String parametro, Object valor)
		{
			this.AddValorParam(parametro, DbType.String, valor);
		}
		/// <summary>
		/// Parâmetro do tipo varchar
		/// <param name="aceitarVazio">Indica se deve ser aceito o conteúdo vazio</param>
		/// </summary>
		public void AddVarchar(String parametro, Object valor, Boolean aceitarVazio)
		{
			this.AddValorParam(parametro, DbType.String, valor, aceitarVazio);

		}
		/// <summary>
		/// Paramêtro do tipo numeric
		/// <param name="parametro">Parametro</param>
		/// <param name="valor">Valor</param>
		/// </summary>
		public void AddNumeric(String parametro, Object valor)
		{
			this.AddValorParam(parametro, DbType.Decimal, valor);
		}
		/// <summary>
		/// Paramêtro do tipo numeric
		/// <param name="parametro">Parametro</param>
		/// <param name="valor">Valor</param>
		/// <param name="aceitarZero">Indica se deve ser aceito o valor zero</param>
		/// </summary>
		public void AddNumeric(String parametro, Object valor, Boolean aceitarZero)
		{
			// With aceitarZero false, a value of 0 is stored as NULL.
			this.AddValorParam(parametro, DbType.Decimal, valor, aceitarZero);
		}
		/// <summary>
		/// Paramêtro do tipo booleano
		/// <param name="parametro">Parametro</param>
		/// <param name="expressao">condição para definir o valor</param>
		/// </summary>
		public void AddBoolean(String parametro, Boolean expressao, String valorVerdadeiro, String valorFalso)
		{
			// Picks one of two caller-given strings, so the column format (for example "S"/"N") is
			// decided by the caller.
			this.AddValorParam(parametro, DbType.String, expressao ? valorVerdadeiro : valorFalso);
		}
		/// <summary>
		/// Paramêtro do tipo booleano
		/// <param name="parametro">Parametro</param>
		/// <param name="expressao">condição para definir o valor</param>
		/// </summary>
		public void AddBoolean(String parametro, Boolean expressao, Int32 valorVerdadeiro, Int32 valorFalso)
		{
			this.AddValorParam(parametro, DbType.Int32, expressao ? valorVerdadeiro : valorFalso, true);
		}
		/// <summary>
		/// Paramêtro do tipo booleano
		/// <param name="parametro">Parametro</param>
		/// <param name="expressao">condição para definir o valor</param>
		/// </summary>
		public void AddBoolean(String parametro, Boolean expressao, Char valorVerdadeiro, Char valorFalso)
		{
			this.AddValorParam(parametro, DbType.String, expressao ? valorVerdadeiro : valorFalso);
		}
		/// <summary>
		/// Paramêtro do tipo char
		/// <param name="parametro">Parametro</param>
		/// <param name="valor">Valor</param>
		/// </summary>
		public void AddChar(String parametro, Object valor)
		{
			this.AddValorParam(parametro, DbType.String, valor);
		}
		/// <summary>
		/// Paramêtro do tipo data
		/// <param name="parametro">Parametro</param>
		/// <param name="valor">Valor</param>
		/// </summary>
		public void AddDateTime(String parametro, Object valor)
		{
			this.AddValorParam(parametro, DbType.DateTime, valor);
		}
		/// <summary>
		/// Paramêtro do tipo texto
		/// <param name="parametro">Parametro</param>
		/// <param name="valor">Valor</param>
		/// </summary>
		public void AddText(String parametro, Object valor)
		{
			this.AddValorParam(parametro, DbType.String, valor);
		}
		/// <summary>
		/// Adicionar parâmetro de transação
		/// </summary>
        public void AddValorParam(String parametro, DbType tipo, Object valor)
        {
            this.AddValorParam(parametro, tipo, valor, false);
        }
		/// <summary>
		/// Adicionar parâmetro de transação
		/// </summary>
        public void AddValorParam(String parametro, DbType tipo, Object valor, Boolean aceitarZeroOuVazio)
        {
            SQLiteParameter objParam = new SQLiteParameter();
            objParam.ParameterName = parametro;
            objParam.DbType = tipo;
			Boolean resultado = false;

			// A null valor is bound as DBNull. Unless aceitarZeroOuVazio is true, an empty string
			// becomes DBNull for every type, and 0 for the numeric types.
			if (valor == null) valor = DBNull.Value;
			if (String.IsNullOrEmpty(valor.ToString()) && !aceitarZeroOuVazio) resultado = true;
			else if ((tipo == DbType.Int32 || tipo == DbType.Decimal) && valor.ToString() == "0" && !aceitarZeroOuVazio) resultado = true;
			else if (tipo == DbType.DateTime && !Validar.Tipos.DateTime(valor)) resultado = true;

			// For a Byte[] value, ToString gives the type name, so binary content is never nulled
			// by the empty or zero checks.
			if (resultado) objParam.Value = DBNull.Value;
			else objParam.Value = valor;

            this.sqlCmd.Parameters.Add(objParam);
        }
		/// <summary>
		/// Adiciona um parâmetro do tipo Imagem. Recebe o caminho completo do arquivo por parâmetro.
		///	Garantir que os dados sejam passados como TIPO BINARIO
		/// </summary>
		public void AddImage(String parametro, String arquivo)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(arquivo, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                // A single Read is used for the whole file; the byte count it returns is not
                // checked.
                byte[] dados = new byte[fs.Length];
                fs.Read(dados, 0, dados.Length);
                fs.Close();
                this.AddValorParam(parametro, DbType.Binary, dados);
            }
        }
		[Obsolete("Use AddImage")]
		public void AddImagemParam(String parametro, String arquivo)
		{
			using (System.IO.FileStream fs = new System.IO.FileStream(arquivo, System.IO.FileMode.Open, System.IO.FileAccess.Read))
			{
				Byte[] dados = new Byte[fs.Length];
				fs.Read(dados, 0, dados.Length);
				fs.Close();
				this.AddValorParam(parametro, DbType.Binary, dados);
			}
		}
		/// <summary>
		/// Adiciona um parâmetro do tipo Imagem. Recebe o conteúdo do arquivo por parâmetro.
		///	Garantir que os dados sejam passados como TIPO BINARIO
		/// </summary>
		public void AddImage(String parametro, Byte[] conteudo)
        {
            this.AddValorParam(parametro, DbType.Binary, conteudo);
        }
		[Obsolete("Use AddImage")]
		public void AddImagemParam(String parametro, Byte[] conteudo)
		{
			this.AddValorParam(parametro, DbType.Binary, conteudo);
		}
		/// <summary>
		/// Adiciona uma linha no comando SQL
		/// </summary>
        public void Add(String Command)
        {
            // Each call appends a line with a trailing newline, so text builds up until Limpar
            // clears it.
            this.sqlCmd.CommandText += Command + "\n";
        }
		/// <summary>
		/// Adiciona uma store procedure ao comando SQL
		/// </summary>
		public String StoreProcedure
        {
            set
            {
                this.sqlCmd.CommandText = value;
                // Setting this property also switches the command type, unlike Add.
                this.sqlCmd.CommandType = CommandType.StoredProcedure;
            }
        }
		/// <summary>
		/// Limpa o comando SQL armazenado na classe
		/// </summary>
        public void Limpar()
        {
            this.sqlCmd.CommandText = "";
            // Parameters are cleared together with the text, so a reused Comando keeps no old
            // values.
            this.sqlCmd.Parameters.Clear();
        }
		/// <summary>
		/// Retorna o tipo do comando SQL
		/// </summary>
        public CommandType Tipo
        {
            get { return this.sqlCmd.CommandType; }
            set { this.sqlCmd.CommandType = value; }
        }
		/// <summary>
		/// Retorna o comando SQL
		/// </summary>
        public String Script
        {
            get
            {
                // Reading Script on an empty command throws instead of returning an empty string.
                if (String.IsNullOrEmpty(this.sqlCmd.CommandText)) throw new Exception("Nenhum comando SQL foi montado");
                else return this.sqlCmd.CommandText;
            }
        }
		/// <summary>
		/// Retorna o comando passado por parâmetro no construtor da classe
		/// </summary>
        public SQLiteCommand SQLiteCommand
        {
            get
            {
                // Callers get the wrapped command itself, so disposing it or changing its text
                // affects this Comando.
                if (String.IsNullOrEmpty(this.sqlCmd.CommandText)) throw new Exception("Nenhum comando SQL foi montado");
                else return this.sqlCmd;
            }
        }
		/// <summary>
		/// Tempo limite de execução do comando
		/// </summary>
		public Int32 Timeout
        {
            get{return this.sqlCmd.CommandTimeout;}
            set{this.sqlCmd.CommandTimeout = value;}
        }
		/// <summary>
		/// Faz a liberação dos recursos alocados pelo objeto System.Data.SQLite.SQLiteCommand
		/// </summary>
        internal void Dispose()
        {
            this.sqlCmd.Dispose();
        }
		/// <summary>
		/// The explicit interface version checks for null; the internal Dispose does not.
		/// </summary>
		void IDisposable.Dispose()
		{
			if(this.sqlCmd != null) this.sqlCmd.Dispose();
		}
	}
}
