/*
 * Drives the product lookup, label and MIP screens end to end. Each test opens a form, types into
 * its controls by name and fires the handler named as a string. It then waits for a panel or a
 * message before asserting on control state and on the JSON text that Servidores.Registros()
 * returns. Every control read or write goes through Tela.Na, and each Esperar call is given the
 * condition the screen must reach before the test goes on.
 */
using System;
using System.Windows.Forms;
using EldaRa.Forms;
using Xunit;

namespace EldaRa.Tests
{
    /// <summary>
    /// Consulta de Produto, Etiquetas and MIP through their screens against the back-office stand-in.
    /// </summary>
    public class OnlineTestes
    {
        /// <summary>
        /// xUnit builds a new instance for each test case, so Servidores.Entrar runs before every
        /// test here, not once for the class.
        /// </summary>
        public OnlineTestes()
        {
            Servidores.Entrar();
        }

        /// <summary>
        /// The new() constraint lets any form type with a parameterless constructor be built and
        /// shown here; each test closes its own form at the end.
        /// </summary>
        private static T Abrir<T>() where T : Form, new()
        {
            return Tela.Na(() => { var f = new T(); f.Show(); return f; });
        }

        /// <summary>
        /// Puts the barcode into txtBarra and fires the lookup handler directly with a null sender.
        /// frmConsultaProduto, frmEtiquetas and frmMIP are all driven through these same control
        /// and handler names.
        /// </summary>
        private static void Consultar(Form tela, string barra)
        {
            Tela.Na(() => Tela.Campo<TextBox>(tela, "txtBarra").Text = barra);
            Tela.Chamar(tela, "btnConsultar_Click", null, EventArgs.Empty);
        }

        /// <summary>
        /// The first barcode must show R$ 24,90 with no promotion, the second R$ 7,49 with
        /// pnlPromocao visible.
        /// </summary>
        [Theory]
        [InlineData("7891000001011", "R$ 24,90", false)]
        [InlineData("7891000001028", "R$ 7,49", true)]
        public void ConsultaMostraEstoqueEPrecoOuPromocao(string barra, string preco, bool promocao)
        {
            var tela = Abrir<frmConsultaProduto>();
            Consultar(tela, barra);
            Tela.Esperar(() => Tela.Campo<Panel>(tela, "pnlConsulta").Visible);
            Assert.Equal(preco, Tela.Na(() => Tela.Campo<Label>(tela, "lblPreco").Text));
            Assert.Equal(promocao, Tela.Na(() => Tela.Campo<Panel>(tela, "pnlPromocao").Visible));
            // A hidden lblPromocao counts as empty text, so text left in a hidden label does not
            // fail the case without a promotion.
            Assert.Equal(promocao ? "Produto em Promoção" : "", Tela.Na(() => { var l = Tela.Campo<Label>(tela, "lblPromocao"); return l.Visible ? l.Text : ""; }));
            Tela.Na(() => tela.Close());
        }

        /// <summary>
        /// An empty barcode and an unknown three-digit one must each raise their own message and
        /// leave pnlConsulta hidden.
        /// </summary>
        [Theory]
        [InlineData("", "Tamanho do código de barras inválido")]
        [InlineData("999", "Produto não encontrado")]
        public void ConsultaAvisaBarraVaziaOuDesconhecida(string barra, string mensagem)
        {
            var tela = Abrir<frmConsultaProduto>();
            Consultar(tela, barra);
            Tela.EsperarMensagem(mensagem);
            Assert.False(Tela.Na(() => Tela.Campo<Panel>(tela, "pnlConsulta").Visible));
            Tela.Na(() => tela.Close());
        }

        [Fact]
        public void EtiquetaEnviaAsQuantidadesDigitadas()
        {
            // Reiniciar is called at the start of each test that later reads
            // Servidores.Registros().
            Servidores.Reiniciar();
            var tela = Abrir<frmEtiquetas>();
            Consultar(tela, "7891000001042");
            Tela.Esperar(() => Tela.Campo<Panel>(tela, "pnlDados").Visible);
            Tela.Na(() => { Tela.Campo<TextBox>(tela, "txtQtdProduto").Text = "3"; Tela.Campo<TextBox>(tela, "txtQtdGondola").Text = "5"; });
            // Only the Enter on txtQtdGondola is simulated, so that handler is what sends the
            // label for the quantities typed above.
            Tela.Enter(tela, "txtQtdGondola_KeyDown");
            Tela.EsperarMensagem("Etiqueta enviada");
            Tela.Esperar(() => !Tela.Campo<Panel>(tela, "pnlDados").Visible && Tela.Campo<TextBox>(tela, "txtBarra").Enabled);
            // The record must hold codFormaVenda 1004 for barcode 7891000001042, followed by the
            // typed 3 and 5, in that key order.
            Assert.Contains("\"codFormaVenda\":1004,\"qtdProduto\":3,\"qtdGondola\":5", Servidores.Registros());

            // The next product starts with empty quantities: Enter, Enter sends no old shelf count.
            Consultar(tela, "7891000001011");
            Tela.Esperar(() => Tela.Campo<Panel>(tela, "pnlDados").Visible);
            Tela.Na(() => Tela.Campo<TextBox>(tela, "txtQtdProduto").Text = "2");
            Tela.Enter(tela, "txtQtdGondola_KeyDown");
            Tela.EsperarMensagem("Etiqueta enviada");
            // The shelf quantity left empty is expected to be sent as 0.
            Assert.Contains("\"codFormaVenda\":1001,\"qtdProduto\":2,\"qtdGondola\":0", Servidores.Registros());

            // A barcode not found opens no quantities for the product looked up before.
            Consultar(tela, "7891000001042");
            Tela.Esperar(() => Tela.Campo<Panel>(tela, "pnlDados").Visible);
            Consultar(tela, "999");
            Tela.EsperarMensagem("Produto não encontrado");
            // Waiting for btnConsultar to read Consultar again marks the lookup as finished. The
            // 300 ms pause then leaves time for a late reopening of pnlDados to show up before it
            // is checked.
            Tela.Esperar(() => Tela.Campo<Button>(tela, "btnConsultar").Text == "Consultar");
            System.Threading.Thread.Sleep(300);
            Assert.False(Tela.Na(() => Tela.Campo<Panel>(tela, "pnlDados").Visible));
            Tela.Na(() => tela.Close());
        }

        [Fact]
        public void MIPCarregaCentrosEEnviaOMotivoEscolhido()
        {
            Servidores.Reiniciar();
            var tela = Abrir<frmMIP>();
            // The cost-centre combo is filled when the form opens. The test waits for its three
            // entries before the lookup, because index 1 is selected below.
            Tela.Esperar(() => Tela.Campo<ComboBox>(tela, "cbCCusto").Items.Count == 3);
            Consultar(tela, "7891000001035");
            Tela.Esperar(() => Tela.Campo<Panel>(tela, "pnlDados").Visible);
            Tela.Na(() =>
            {
                // With this data, cbCCusto index 1 is expected in the record as codCCusto "2", and
                // cbMotivo index 2 as codMotivo 3.
                Tela.Campo<ComboBox>(tela, "cbCCusto").SelectedIndex = 1;
                Tela.Campo<ComboBox>(tela, "cbMotivo").SelectedIndex = 2;
                Tela.Campo<TextBox>(tela, "txtObservacao").Text = "quebrado";
            });
            // An empty quantity is refused before anything is sent.
            Tela.Enter(tela, "txtObservacao_KeyDown");
            Tela.EsperarMensagem("Todos os campos devem ser preenchidos");
            // After the refusal the same screen is still open, so only the quantity is filled
            // before Enter is pressed again.
            Tela.Na(() => Tela.Campo<TextBox>(tela, "txtQtd").Text = "4");
            Tela.Enter(tela, "txtObservacao_KeyDown");
            Tela.EsperarMensagem("MIP gravado");
            // The record is read once and each field is checked on its own, so the test does not
            // depend on key order.
            string registros = Servidores.Registros();
            Assert.Contains("\"codProd\":103", registros);
            Assert.Contains("\"qtd\":4", registros);
            Assert.Contains("\"codCCusto\":\"2\"", registros);
            Assert.Contains("\"codMotivo\":3", registros);
            Assert.Contains("\"observacao\":\"quebrado\"", registros);
            Tela.Na(() => tela.Close());
        }
    }
}
