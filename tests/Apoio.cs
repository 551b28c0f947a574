using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

// The screens share static state (Consultas, Conectividade) and one database file.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace EldaRa.Tests
{
    /// <summary>
    /// Starts a stand-in from stubs/ unless its port already answers; it stays up for the run.
    /// </summary>
    public static class Servidores
    {
        public static string Raiz
        {
            get
            {
                string dir = Path.GetDirectoryName(typeof(Servidores).Assembly.Location);
                while (!File.Exists(Path.Combine(dir, "EldaRa.sln"))) dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        public static void Garantir(string script, int porta)
        {
            if (Responde(porta)) return;
            // Its printout goes to a log beside the tests; it is stopped when the run ends.
            string log = Path.Combine(Path.GetDirectoryName(typeof(Servidores).Assembly.Location), Path.GetFileName(Path.GetDirectoryName(script)) + ".log");
            Process p = Process.Start(new ProcessStartInfo("sh", "-c \"exec python3 " + Path.Combine(Raiz, script) + " " + porta + " >> '" + log + "' 2>&1\"") { UseShellExecute = false });
            AppDomain.CurrentDomain.ProcessExit += delegate { try { p.Kill(); } catch { } };
            for (int i = 0; i < 100 && !Responde(porta); i++) Thread.Sleep(100);
        }

        /// <summary>
        /// Logs in to the back-office stand-in as its seed user, as frmLogin does.
        /// </summary>
        public static void Entrar()
        {
            Garantir("stubs/backoffice/servidor.py", 44336);
            Models.Conectividade.login = new Models.Login { codigo = "1", codLoja = 1, usuario = "admin", senha = "1234", lembrar = "0" };
            Xunit.Assert.True(Classes.Servicos.RealizarLoginREST());
            Classes.SQLite.GerarDatabase();
        }

        /// <summary>
        /// Runs the action with the relay pointed at a closed port, as when the server can't be
        /// reached, and puts it back.
        /// </summary>
        public static void SemServidor(Action acao)
        {
            var campos = new[] { "BASE_URL_GET", "BASE_URL_POST" }.Select(n => typeof(Classes.Servicos).GetField(n, BindingFlags.NonPublic | BindingFlags.Static)).ToArray();
            var antes = campos.Select(c => c.GetValue(null)).ToArray();
            foreach (var c in campos) c.SetValue(null, "http://127.0.0.1:9/?url=");
            try { acao(); }
            finally { for (int i = 0; i < campos.Length; i++) campos[i].SetValue(null, antes[i]); }
        }

        /// <summary>What the back-office stand-in recorded, as its JSON text.</summary>
        public static string Registros()
        {
            using (var web = new System.Net.WebClient { Encoding = System.Text.Encoding.UTF8 }) return web.DownloadString("http://localhost:44336/registros");
        }

        /// <summary>Puts the back-office stand-in back to its seed data.</summary>
        public static void Reiniciar()
        {
            using (var web = new System.Net.WebClient()) web.UploadString("http://localhost:44336/reiniciar", "");
        }

        private static bool Responde(int porta)
        {
            try { using (new TcpClient("127.0.0.1", porta)) return true; }
            catch (SocketException) { return false; }
        }
    }

    /// <summary>
    /// Runs screens on one UI thread with a message loop, as the program does, and answers every
    /// MessageBox they show, keeping its text.
    /// </summary>
    public static class Tela
    {
        private static Form marcador;
        private static readonly object trava = new object();
        public static readonly List<string> Mensagens = new List<string>();
        /// <summary>The answer given to the next Yes/No question.</summary>
        public static DialogResult Resposta = DialogResult.Yes;

        private static Form Marcador
        {
            get { lock (trava) { if (marcador == null) Iniciar(); } return marcador; }
        }

        private static void Iniciar()
        {
            var pronto = new ManualResetEvent(false);
            var ui = new Thread(() =>
            {
                marcador = new Form();
                var h = marcador.Handle;
                pronto.Set();
                Application.Run();
            });
            ui.IsBackground = true;
            ui.Start();
            pronto.WaitOne();
            new Thread(() => { while (true) { Thread.Sleep(50); try { marcador.BeginInvoke(new Action(Responder)); } catch { } } }) { IsBackground = true }.Start();
        }

        private static readonly HashSet<Form> respondidos = new HashSet<Form>();

        /// <summary>
        /// Answers each MessageBox once; an error dialog of an unhandled exception is kept as a
        /// message too and dismissed, so a test fails on it instead of waiting.
        /// </summary>
        private static void Responder()
        {
            foreach (Form f in new List<Form>(OpenForms()))
            {
                bool erro = f is ThreadExceptionDialog;
                if ((f.GetType().Name != "MessageBoxForm" && !erro) || !f.Visible || !respondidos.Add(f)) continue;
                var texto = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                string msg = texto == null ? "Erro: " + f.Text : (string)texto.GetValue(f);
                lock (Mensagens) Mensagens.Add(msg);
                var botoes = f.GetType().GetField("msgbox_buttons", BindingFlags.NonPublic | BindingFlags.Instance);
                bool pergunta = botoes != null && botoes.GetValue(f).Equals(MessageBoxButtons.YesNo);
                f.BeginInvoke(new Action(() => f.DialogResult = erro ? DialogResult.Ignore : pergunta ? Resposta : DialogResult.OK));
            }
        }

        private static IEnumerable<Form> OpenForms()
        {
            lock (Application.OpenForms) foreach (Form f in Application.OpenForms) yield return f;
        }

        public static T Na<T>(Func<T> acao)
        {
            return (T)Marcador.Invoke(acao);
        }

        public static void Na(Action acao)
        {
            Marcador.Invoke(acao);
        }

        /// <summary>Waits until the condition, checked on the UI thread, holds.</summary>
        public static void Esperar(Func<bool> condicao, int segundos = 20)
        {
            var fim = DateTime.Now.AddSeconds(segundos);
            while (!Na(condicao))
            {
                if (DateTime.Now > fim) throw new TimeoutException("Tela: condição não atingida");
                Thread.Sleep(50);
            }
        }

        /// <summary>Waits for a message containing the text and takes it from the list.</summary>
        public static string EsperarMensagem(string trecho, int segundos = 20)
        {
            Esperar(() => { lock (Mensagens) return Mensagens.Exists(m => m.Contains(trecho)); }, segundos);
            lock (Mensagens)
            {
                string msg = Mensagens.Find(m => m.Contains(trecho));
                Mensagens.Remove(msg);
                return msg;
            }
        }

        /// <summary>Reads a private control of a screen by its field name.</summary>
        public static T Campo<T>(object tela, string nome) where T : class
        {
            return tela.GetType().GetField(nome, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(tela) as T;
        }

        /// <summary>Calls a private handler of a screen on the UI thread.</summary>
        public static void Chamar(object tela, string metodo, params object[] args)
        {
            Na(() => { tela.GetType().GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tela, args); });
        }

        public static void Enter(object tela, string metodo)
        {
            Chamar(tela, metodo, null, new KeyEventArgs(Keys.Enter));
        }
    }
}
