using System;
using System.Windows.Forms;
using EldaRa.Forms;
using Xunit;

namespace EldaRa.Tests
{
    public class LoginTestes
    {
        [Fact]
        public void EntrarComCampoVazioAvisaENaoEnvia()
        {
            Models.Conectividade.login = null;
            frmLogin tela = Tela.Na(() => { var f = new frmLogin(); f.Show(); return f; });
            Tela.Na(() => Tela.Campo<TextBox>(tela, "txtCodigo").Text = "1");
            Tela.Chamar(tela, "btnEntrar_Click", null, EventArgs.Empty);
            Assert.Contains("Preencha todos os campos.", Tela.EsperarMensagem("Preencha"));
            Assert.Null(Models.Conectividade.login);
            Tela.Na(() => tela.Close());
        }
    }
}
