/*
 * Drives the frmInventario, frmCotacao and frmPrecoConcorrente screens on Tela's UI thread against
 * the back-office server on port 44336. The constructor logs in, puts the server back to its seed
 * data and clears the captured dialog texts, so each test starts from the same data and sees only
 * its own messages. A test types into a screen's private text boxes and fires its private KeyDown
 * or Click handlers by reflection. It then waits on a panel's visibility or on a message text, and
 * finally checks the JSON that the server recorded through Servidores.Registros.
 */
using System;
using System.Windows.Forms;
using EldaRa.Classes;
using EldaRa.Forms;
using EldaRa.Models;
using Xunit;

namespace EldaRa.Tests
{
    /// <summary>Inventário, Cotação and Preço de Concorrentes through their screens.</summary>
    public class ColetasTestes
    {
        public ColetasTestes()
        {
            // Entrar sets Conectividade.login and the local database that the screens need before
            // any of them can open.
            Servidores.Entrar();
            // The cotação and price tests change the server's data, so every test first puts back
            // the seed data.
            Servidores.Reiniciar();
            lock (Tela.Mensagens) Tela.Mensagens.Clear();
        }

        private static T Abrir<T>() where T : Form, new()
        {
            // The form is created and shown on the UI thread, because WinForms controls belong to
            // the thread that creates them.
            return Tela.Na(() => { var f = new T(); f.Show(); return f; });
        }

        /// <summary>
        /// The text is set first and then the Enter handler named in enter is run, as if the user
        /// had pressed Enter in that field.
        /// </summary>
        private static void Digitar(Form tela, string campo, string texto, string enter)
        {
            Tela.Na(() => Tela.Campo<TextBox>(tela, campo).Text = texto);
            Tela.Enter(tela, enter);
        }

        private static bool Visivel(Form tela, string painel)
        {
            // Visible is read directly here, so callers run this through Tela.Na or Tela.Esperar,
            // which put it on the UI thread.
            return tela.Visible && Tela.Campo<Panel>(tela, painel).Visible;
        }

        private static string Texto(Form tela, string controle)
        {
            return Tela.Na(() => Tela.Campo<Control>(tela, controle).Text);
        }

        [Fact]
        public void InventarioEnviaQuantidadeContadaEVoltaAoCodigo()
        {
            var tela = Abrir<frmInventario>();
            Digitar(tela, "txtBarra", "7891000001028", "txtBarra_KeyDown");
            // The panel is polled rather than checked once, so the test still passes if the screen
            // finishes the lookup after the handler returns.
            Tela.Esperar(() => Visivel(tela, "pnlDados"));
            Assert.Equal("FEIJÃO CARIOCA 1KG", Texto(tela, "lblDescricao"));
            Digitar(tela, "txtQtd", "17.5", "txtQtd_KeyDown");
            Tela.EsperarMensagem("Inventário de 1 item(ns) gravado");
            Tela.Esperar(() => tela.Visible && !Visivel(tela, "pnlDados"));
            // The record is matched as literal JSON text, so a change in the field order or in the
            // number format would break the match.
            Assert.Contains("{\"codProd\":102,\"barra\":\"7891000001028\",\"quantidade\":17.5,", Servidores.Registros());
            Tela.Na(() => tela.Close());
        }

        [Theory]
        [InlineData("", "Tamanho do código de barras inválido")]
        [InlineData("7891000009999", "Produto não encontrado.")]
        public void InventarioComCodigoInvalidoNaoPedeQuantidade(string barra, string mensagem)
        {
            var tela = Abrir<frmInventario>();
            Digitar(tela, "txtBarra", barra, "txtBarra_KeyDown");
            Tela.EsperarMensagem(mensagem);
            // The Consultar button being enabled again marks the end of the screen's handling, and
            // only then is the panel known to have stayed hidden.
            Tela.Esperar(() => Tela.Campo<Button>(tela, "btnConsultar").Enabled);
            Assert.False(Tela.Na(() => Visivel(tela, "pnlDados")));
            Tela.Na(() => tela.Close());
        }

        [Fact]
        public void CotacaoRespondidaComQuantidadeTotal()
        {
            var tela = Abrir<frmCotacao>();
            // The handler is called with a null sender and empty arguments, as a click would pass
            // them.
            Tela.Chamar(tela, "btnNovaCotacao_Click", null, EventArgs.Empty);
            Tela.Esperar(() => Visivel(tela, "pnlDados"));
            Assert.Equal("5001 10/12/2026 7891000001011", Texto(tela, "lblNumero") + " " + Texto(tela, "lblData") + " " + Texto(tela, "lblBarra"));
            // A quantity of 2.5 times 6 per package gives the qtdTot of 15 that is checked in the
            // record below.
            Digitar(tela, "txtQtd", "2.5", "txtQtd_KeyDown");
            Digitar(tela, "txtQtdEmb", "6", "txtQtdEmb_KeyDown");
            Tela.EsperarMensagem("Cotação respondida: 5001");
            Tela.Esperar(() => tela.Visible && !Visivel(tela, "pnlCotacao"));
            Assert.Matches("\"numeroCotacao\":5001,.*\"qtd\":2.5,\"qtdEmb\":6,\"qtdTot\":15,", Servidores.Registros());
            Tela.Na(() => tela.Close());
        }

        [Fact]
        public void CotacaoSemNenhumaEmAbertoAvisa()
        {
            // Both seed cotações are answered directly through Servicos, so none is left open when
            // the screen asks for one; the constructor's Reiniciar brings them back for the other
            // tests.
            foreach (int numero in new[] { 5001, 5002 })
            {
                Consultas.cotacao = new Cotacao { numeroCotacao = numero };
                Servicos.EnviarCotacao();
            }
            var tela = Abrir<frmCotacao>();
            Tela.Chamar(tela, "btnNovaCotacao_Click", null, EventArgs.Empty);
            Tela.EsperarMensagem("Nenhuma cotação em aberto.");
            Tela.Esperar(() => Tela.Campo<Button>(tela, "btnNovaCotacao").Enabled);
            Assert.False(Tela.Na(() => Visivel(tela, "pnlDados")));
            Tela.Na(() => tela.Close());
        }

        private static frmPrecoConcorrente BuscarGrupos(DateTime data)
        {
            var tela = Abrir<frmPrecoConcorrente>();
            // The date chooses the price survey: 10/12/2026 has groups in the seed data and
            // 12/12/2026 has none.
            Tela.Na(() => Tela.Campo<DateTimePicker>(tela, "txtData").Value = data);
            Tela.Chamar(tela, "btnBuscar_Click", null, EventArgs.Empty);
            Tela.Esperar(() => Tela.Campo<Button>(tela, "btnBuscar").Enabled);
            return tela;
        }

        [Fact]
        public void PrecoDeConcorrenteAlteradoGravadoEEnviado()
        {
            var tela = BuscarGrupos(new DateTime(2026, 12, 10));
            Tela.Na(() => Tela.Campo<ComboBox>(tela, "cbGrupo").SelectedIndex = 1);
            Tela.Chamar(tela, "btnColetar_Click", null, EventArgs.Empty);
            Digitar(tela, "txtBarra", "7891000001059", "txtBarra_KeyDown");
            // The item line shows the competitor with its current price, and after the new price
            // is typed it shows 57.45 instead.
            Assert.Equal("ATACADO ECONOMIA - R$ 59.90", Texto(tela, "cbItem"));
            Digitar(tela, "txtPreco", "57.45", "txtPreco_KeyDown");
            Assert.Equal("ATACADO ECONOMIA - R$ 57.45", Texto(tela, "cbItem"));
            Tela.Chamar(tela, "btnEnviar_Click", null, EventArgs.Empty);
            Tela.EsperarMensagem("2 preço(s) de concorrente atualizado(s).");
            // The record carries both the old price (59.9) and the new one (57.45) for the item.
            Assert.Contains("{\"codConcorrentePrecosItem\":22,\"barra\":\"7891000001059\",\"precoAnterior\":59.9,\"precoVenda\":57.45,", Servidores.Registros());
            Tela.Na(() => tela.Close());
        }

        [Fact]
        public void PrecoDeConcorrenteSemGruposNaDataAvisa()
        {
            var tela = BuscarGrupos(new DateTime(2026, 12, 12));
            Tela.EsperarMensagem("Nenhuma pesquisa de preços para a data.");
            Assert.False(Tela.Na(() => Visivel(tela, "pnlGrupo")));
            Tela.Na(() => tela.Close());
        }
    }
}
