/*
 * Drives frmLogin by setting its private fields and calling btnEntrar_Click, and covers empty
 * fields, a wrong password, a server that cannot be reached, and a good login with and without
 * "lembrar". Conectividade.login is shared static state, so tests set it to null when they need to
 * see whether a step fills it. The last test closes the menu and then runs what a new start would
 * do, SQLite.ObterDadosLogin and a new frmLogin, to check which stored values fill the fields
 * again.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EldaRa.Classes;
using EldaRa.Forms;
using EldaRa.Models;
using Xunit;

namespace EldaRa.Tests
{
    public class LoginTestes
    {
        private static frmLogin AbrirLogin()
        {
            return Tela.Na(() => { var f = new frmLogin(); f.Show(); return f; });
        }

        private static void Preencher(frmLogin tela, string senha, bool lembrar)
        {
            Tela.Na(() =>
            {
                Tela.Campo<TextBox>(tela, "txtCodigo").Text = "1";
                Tela.Campo<TextBox>(tela, "txtLoja").Text = "1";
                Tela.Campo<TextBox>(tela, "txtUsuario").Text = "admin";
                Tela.Campo<TextBox>(tela, "txtSenha").Text = senha;
                Tela.Campo<CheckBox>(tela, "chkLembrar").Checked = lembrar;
            });
        }

        [Fact]
        public void EntrarComCampoVazioAvisaENaoEnvia()
        {
            // It is cleared first so that the null check after the click shows that nothing was
            // filled in.
            Conectividade.login = null;
            frmLogin tela = AbrirLogin();
            Tela.Na(() => Tela.Campo<TextBox>(tela, "txtCodigo").Text = "1");
            Tela.Chamar(tela, "btnEntrar_Click", null, EventArgs.Empty);
            Assert.Contains("Preencha todos os campos.", Tela.EsperarMensagem("Preencha"));
            Assert.Null(Conectividade.login);
            Tela.Na(() => tela.Close());
        }

        [Fact]
        public void SenhaErradaMostraAMensagemDoServidorEFicaNoLogin()
        {
            // Only the server is needed here; this test does not log in beforehand.
            Servidores.Garantir("stubs/backoffice/servidor.py", 44336);
            frmLogin tela = AbrirLogin();
            Preencher(tela, "0000", false);
            Tela.Chamar(tela, "btnEntrar_Click", null, EventArgs.Empty);
            Tela.EsperarMensagem("inválidos");
            // After the server's refusal the login screen must still be open.
            Tela.Esperar(() => tela.Visible);
            Tela.Na(() => tela.Close());
        }

        [Fact]
        public void LoginSemServidorAvisaEFicaNoLogin()
        {
            frmLogin tela = AbrirLogin();
            Preencher(tela, "1234", false);
            // SemServidor puts the URLs back when the action returns, so the wait for the message
            // has to happen inside it, while requests still go to the closed port.
            Servidores.SemServidor(() =>
            {
                Tela.Chamar(tela, "btnEntrar_Click", null, EventArgs.Empty);
                Tela.EsperarMensagem("Sem conexão com o servidor");
            });
            Tela.Esperar(() => tela.Visible);
            Tela.Na(() => tela.Close());
        }

        [Fact]
        public void EntrarAbreOMenuEGuardaOLoginLembrado()
        {
            Servidores.Garantir("stubs/backoffice/servidor.py", 44336);
            // The local database has to exist, because a successful login stores its data in the
            // CONEXAO table.
            SQLite.GerarDatabase();
            foreach (bool lembrar in new[] { true, false })
            {
                frmLogin tela = AbrirLogin();
                Preencher(tela, "1234", lembrar);
                Tela.Chamar(tela, "btnEntrar_Click", null, EventArgs.Empty);
                // The menu is created by the login screen and not by the test, so it is found by
                // searching Application.OpenForms.
                Tela.Esperar(() => Application.OpenForms.OfType<frmMenu>().Any(m => m.Visible));
                frmMenu menu = Tela.Na(() => Application.OpenForms.OfType<frmMenu>().First());
                Assert.Equal("admin", Tela.Na(() => Tela.Campo<Label>(menu, "lblUsuario").Text));
                Tela.Chamar(menu, "btnSair_Click", null, EventArgs.Empty);
                // Sair on the menu ends with the login screen disposed, which marks the end of
                // this round.
                Tela.Esperar(() => tela.IsDisposed);

                // The next start reads what was stored.
                Conectividade.login = null;
                // ObterDadosLogin loads Conectividade.login from CONEXAO, and the new login screen
                // fills its fields from that.
                SQLite.ObterDadosLogin();
                frmLogin nova = AbrirLogin();
                // Without lembrar, the stored login brings back an empty user name and password.
                Assert.Equal(lembrar ? "admin" : "", Tela.Na(() => Tela.Campo<TextBox>(nova, "txtUsuario").Text));
                Assert.Equal(lembrar, Tela.Na(() => Tela.Campo<CheckBox>(nova, "chkLembrar").Checked));
                Assert.Equal(lembrar ? "1234" : "", Tela.Na(() => Tela.Campo<TextBox>(nova, "txtSenha").Text));
                // The password is not kept as plain text.
                using (var banco = new Valdenor.Dados.SQLite.Compact.Manipulador(SQLite.banco))
                    Assert.DoesNotContain("1234", Valdenor.Uteis.Compact.Tratar.String(banco.ConsultarColuna("SELECT SENHA FROM CONEXAO")));
                Tela.Na(() => nova.Close());
            }
        }
    }
}
