/*
 * Wraps a single SqlCommand that callers fill with SQL text, a stored procedure name and typed
 * parameters, which Manipulador then attaches to its connection and runs. Every Add* helper
 * funnels into the five-argument AddValorParam, which turns null, empty, zero or non-date values
 * into DBNull unless the caller opts to keep them. The SQL text can be set at construction,
 * appended line by line with Add, or replaced through StoreProcedure, and Limpar resets text and
 * parameters so the object can be reused.
 */
using System;
using System.Data; 
using System.Data.SqlClient;

using Valdenor.Uteis.Compact.Validar; 
using Valdenor.Uteis.Compact; 

using System.IO;

namespace Valdenor.Dados.Compact
{ 
    public class Comando : IDisposable
    {
        /// <summary>
        /// The wrapped command; the SqlCommand property hands out this same instance, so whatever a
        /// caller sets on it also changes this object.
        /// </summary>
        private SqlCommand sqlCmd; 

        public Comando() 
        { 
            sqlCmd = new SqlCommand(); 
        }
        public Comando(string sql) 
        { 
            sqlCmd = new SqlCommand();
            sqlCmd.CommandText = sql;
        }
        /// <summary>
        /// Wraps the given command as it is, so disposing this Comando disposes that command too.
        /// </summary>
        public Comando(SqlCommand command)
        { 
            sqlCmd = command;
        }
        public void AddParam( string parametro, SqlDbType tipo, object valor)
        {
           AddValorParam(parametro,tipo,valor); 
        }
        /// <summary>
        /// Zero or empty values still become DBNull here, because the keep-zero-or-empty flag is
        /// passed as false.
        /// </summary>
        public void AddParam(string parametro, SqlDbType tipo, object valor, ParameterDirection direcao)
        {
            AddValorParam(parametro, tipo, valor, false, direcao); 
        }
        public void AddVarchar(string parametro, object valor)
        {
            AddValorParam(parametro, SqlDbType.VarChar, valor); 
        }
        public void AddVarchar(string parametro, object valor, bool aceitarVazio)
        {
            AddValorParam(parametro, SqlDbType.VarChar, valor, aceitarVazio, ParameterDirection.Input); 
        }
        public void AddNumeric(string parametro, object valor)
        {
            AddValorParam(parametro, SqlDbType.Decimal, valor);
        }
        /// <summary>
        /// With aceitarZero true, a value of 0 is sent as 0 instead of DBNull.
        /// </summary>
        public void AddNumeric(string parametro, object valor, bool aceitarZero)
        {
            AddValorParam(parametro, SqlDbType.Decimal, valor, aceitarZero, ParameterDirection.Input); 
        }
        /// <summary>
        /// An empty valorVerdadeiro or valorFalso is sent as DBNull, since this overload does not
        /// keep empty values.
        /// </summary>
        public void AddBoolean(string parametro, bool expressao, string valorVerdadeiro, string valorFalso)
        {
            AddValorParam(parametro, SqlDbType.VarChar, (expressao ? valorVerdadeiro : valorFalso)); 
        }
        public void AddBoolean(string parametro, bool expressao, int valorVerdadeiro, int valorFalso)
        {
            AddValorParam(parametro, SqlDbType.Decimal, (expressao ? valorVerdadeiro : valorFalso), true, ParameterDirection.Input); 
        }
        public void AddBoolean(string parametro, bool expressao, char valorVerdadeiro, char valorFalso)
        { 
            AddValorParam(parametro, SqlDbType.Char, (expressao ? valorVerdadeiro : valorFalso)); 
        }
        public void AddChar(string parametro, object valor)
        {
            AddValorParam(parametro, SqlDbType.Char, valor); 
        }
        public void AddDateTime(string parametro, object valor)
        {
            AddValorParam(parametro,SqlDbType.DateTime,valor);
        }
        public void AddText(string  parametro, object valor)
        {
            AddValorParam(parametro,SqlDbType.Text,valor);
        }
 
 
        public void AddValorParam( string parametro, SqlDbType tipo, object valor )
        {
           AddValorParam( parametro, tipo, valor, false, ParameterDirection.Input ); 
        }
        public void AddValorParam( string parametro, SqlDbType tipo, object valor, bool aceitarZeroOuVazio, ParameterDirection direcao )
        {
            SqlParameter param = new SqlParameter();
            param.ParameterName = parametro; 
            param.SqlDbType = tipo; 
            param.Direction = direcao;

            bool regraValores = false;
            if (valor == null)
            {
                valor = DBNull.Value;
            }

            // DBNull.Value prints as an empty string, so a null turned into DBNull above also
            // passes through this check.
            if( string.IsNullOrEmpty(valor.ToString()) )
            {
                if (!aceitarZeroOuVazio)
                {
                    regraValores = true;
                }
            }
            // The test is on text: an int 0 or 0m prints as "0" and is caught, while 0.00m prints
            // with decimal places and is kept.
            if (tipo == SqlDbType.Decimal && valor.ToString() == "0" && !aceitarZeroOuVazio)
            {
                regraValores = true;
            }
            else if (tipo == SqlDbType.DateTime && !Tipos.DateTime(valor))
            {
                regraValores = true;
            }

            if (regraValores)
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = valor;
            } 
            sqlCmd.Parameters.Add(param); 
        } 

        public void AddImage(string parametro, string arquivo)
        {
            // Reads the whole file in one Read call into an array sized to the file length, then
            // sends it as an Image parameter.
            using( FileStream fs = new FileStream(arquivo, FileMode.Open, FileAccess.Read) )
            {
                byte[] imagem = new byte[fs.Length];
                fs.Read(imagem, 0, imagem.Length);
                fs.Close();
                AddValorParam(parametro, SqlDbType.Image, imagem);
            }
        }
        [Obsolete("Use AddImage")]
        public void AddImagemParam(string parametro, string arquivo)
        {
            using (FileStream fs = new FileStream(arquivo, FileMode.Open, FileAccess.Read))
            {
                byte[] imagem = new byte[fs.Length];
                fs.Read(imagem, 0, imagem.Length);
                fs.Close();
                AddValorParam(parametro, SqlDbType.Image, imagem);
            }
        }
        public void AddImage(string parametro, byte[] conteudo)
        {
            AddValorParam(parametro, SqlDbType.Image, conteudo);
        }
        [Obsolete("Use AddImage")]
        public void AddImagemParam(string parametro, byte[] conteudo)
        {
            AddValorParam(parametro, SqlDbType.Image, conteudo);
        } 
  
        /// <summary>
        /// Appends the text plus a newline to the current SQL, so several Add calls build a
        /// multi-line script.
        /// </summary>
        public void Add(string Command)
        {
            this.sqlCmd.CommandText += Command + '\n'; 
        }
        /// <summary>
        /// Write-only: sets the procedure name as the command text and switches the command type to
        /// StoredProcedure.
        /// </summary>
        public string StoreProcedure
        {
            set 
            {
                this.sqlCmd.CommandText = value; 
                this.sqlCmd.CommandType = CommandType.StoredProcedure; 
            }
        }
        /// <summary>
        /// Clears text and parameters but not CommandType or timeout, so a Comando used for a
        /// procedure stays a procedure until Tipo is set again.
        /// </summary>
        public void Limpar()
        {
            this.sqlCmd.CommandText = ""; 
            this.sqlCmd.Parameters.Clear(); 
        }
        public CommandType Tipo
        {
            get 
            {                    
                return this.sqlCmd.CommandType; 
            }
            set 
            {
                this.sqlCmd.CommandType = value;  
            }  
        }
        /// <summary>
        /// Throws when no text has been set; Manipulador reaches the same check through SqlCommand,
        /// so running an empty Comando fails before touching the database.
        /// </summary>
        public string Script
        {
            get 
            {
                if (string.IsNullOrEmpty(sqlCmd.CommandText))
                {
                    throw new Exception("Nenhum comando SQL foi montado");
                }
                return sqlCmd.CommandText; 
            }  
        }
        public SqlCommand SqlCommand
        {
            get 
            {
                if (string.IsNullOrEmpty(sqlCmd.CommandText))
                {
                    throw new Exception("Nenhum comando SQL foi montado");
                }
                return sqlCmd; 
            }  
        }
        public int Timeout
        {
            get 
            {
                return sqlCmd.CommandTimeout;
            }
            set
            {
                sqlCmd.CommandTimeout = value; 
            }
        }

        /// <summary>
        /// Reached by Manipulador.Dispose through its Sql property; a using block goes through the
        /// IDisposable version below.
        /// </summary>
        internal void Dispose()
        { 
            sqlCmd.Dispose();
        }
        void IDisposable.Dispose()
        {
            // sqlCmd is null only when the SqlCommand constructor was given null.
            if( sqlCmd != null )
            { 
                sqlCmd.Dispose();
            }
        }
    }
 }
