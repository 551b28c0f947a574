/*
 * Counts one product at a time. A barcode reduced to digits is looked up by Servicos on a worker
 * thread, and the result lands in the shared Consultas.produto. MostrarProduto shows the product's
 * description, unit and total stock. Sending reads the counted quantity and builds
 * Consultas.inventario from the product's code and barcode. It hides this form behind a wait
 * screen while Servicos.EnviarInventario runs on a worker, then shows the form again cleared for
 * the next scan. Enter in the barcode or quantity field acts as the matching button.
 */
using EldaRa.Classes;
using EldaRa.Models;
using Valdenor.Uteis.Compact;
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace EldaRa.Forms
{
    /// <summary>
    /// Inventory count screen: a barcode lookup shows the product, then the counted quantity is
    /// sent and the screen goes back to the barcode. Worker threads touch controls only through
    /// Invoke.
    /// </summary>
    public class frmInventario : Form
    {
        private Panel pnlBarra;
        private Label label1;
        private TextBox txtBarra;
        private Button btnConsultar;
        private Panel pnlConsulta;
        private Label label2;
        private Label lblDescricao;
        private Label label3;
        private Label lblUnidade;
        private Label label4;
        private Label lblEstoque;
        private Panel pnlDados;
        private Label label5;
        private TextBox txtQtd;
        private Button btnEnviar;
        private Panel pnlFechar;
        private Button btnFechar;

        private void InitializeComponent()
        {
            this.pnlBarra = new Panel();
            this.label1 = new Label();
            this.txtBarra = new TextBox();
            this.btnConsultar = new Button();
            this.pnlConsulta = new Panel();
            this.label2 = new Label();
            this.lblDescricao = new Label();
            this.label3 = new Label();
            this.lblUnidade = new Label();
            this.label4 = new Label();
            this.lblEstoque = new Label();
            this.pnlDados = new Panel();
            this.label5 = new Label();
            this.txtQtd = new TextBox();
            this.btnEnviar = new Button();
            this.pnlFechar = new Panel();
            this.btnFechar = new Button();
            this.pnlBarra.SuspendLayout();
            this.pnlConsulta.SuspendLayout();
            this.pnlDados.SuspendLayout();
            this.pnlFechar.SuspendLayout();
            this.SuspendLayout();
            this.pnlBarra.Controls.Add(this.label1);
            this.pnlBarra.Controls.Add(this.txtBarra);
            this.pnlBarra.Controls.Add(this.btnConsultar);
            this.pnlBarra.Dock = DockStyle.Top;
            this.pnlBarra.Name = "pnlBarra";
            this.pnlBarra.Size = new Size(240, 78);
            TelaColeta.Rotulo(this.label1, "label1", "Código de barras:", 5);
            this.txtBarra.Location = new Point(17, 20);
            this.txtBarra.Name = "txtBarra";
            this.txtBarra.Size = new Size(192, 21);
            this.txtBarra.TabIndex = 0;
            this.txtBarra.KeyDown += new KeyEventHandler(this.txtBarra_KeyDown);
            this.txtBarra.KeyPress += new KeyPressEventHandler(this.txtBarra_KeyPress);
            TelaColeta.Botao(this.btnConsultar, "btnConsultar", "Consultar", Color.FromArgb(37, 65, 133), 47, this.btnConsultar_Click);
            this.pnlConsulta.Controls.Add(this.label2);
            this.pnlConsulta.Controls.Add(this.lblDescricao);
            this.pnlConsulta.Controls.Add(this.label3);
            this.pnlConsulta.Controls.Add(this.lblUnidade);
            this.pnlConsulta.Controls.Add(this.label4);
            this.pnlConsulta.Controls.Add(this.lblEstoque);
            this.pnlConsulta.Dock = DockStyle.Top;
            this.pnlConsulta.Name = "pnlConsulta";
            this.pnlConsulta.Size = new Size(240, 113);
            TelaColeta.Rotulo(this.label2, "label2", "Descrição:", 3);
            this.lblDescricao.Location = new Point(17, 15);
            this.lblDescricao.Name = "lblDescricao";
            this.lblDescricao.Size = new Size(192, 30);
            TelaColeta.Rotulo(this.label3, "label3", "Unidade:", 45);
            this.lblUnidade.Location = new Point(17, 57);
            this.lblUnidade.Name = "lblUnidade";
            this.lblUnidade.Size = new Size(192, 20);
            TelaColeta.Rotulo(this.label4, "label4", "Estoque total:", 77);
            this.lblEstoque.Location = new Point(17, 89);
            this.lblEstoque.Name = "lblEstoque";
            this.lblEstoque.Size = new Size(192, 20);
            this.pnlDados.Controls.Add(this.label5);
            this.pnlDados.Controls.Add(this.txtQtd);
            this.pnlDados.Controls.Add(this.btnEnviar);
            this.pnlDados.Dock = DockStyle.Top;
            this.pnlDados.Name = "pnlDados";
            this.pnlDados.Size = new Size(240, 78);
            TelaColeta.Rotulo(this.label5, "label5", "Quantidade contada:", 1);
            this.txtQtd.Location = new Point(17, 16);
            this.txtQtd.Name = "txtQtd";
            this.txtQtd.Size = new Size(192, 21);
            this.txtQtd.TabIndex = 1;
            this.txtQtd.KeyDown += new KeyEventHandler(this.txtQtd_KeyDown);
            TelaColeta.Botao(this.btnEnviar, "btnEnviar", "Enviar contagem", Color.FromArgb(167, 28, 33), 45, this.btnEnviar_Click);
            this.pnlFechar.Controls.Add(this.btnFechar);
            this.pnlFechar.Dock = DockStyle.Top;
            this.pnlFechar.Name = "pnlFechar";
            this.pnlFechar.Size = new Size(240, 38);
            TelaColeta.Botao(this.btnFechar, "btnFechar", "Fechar", Color.FromArgb(81, 81, 83), 3, this.btnFechar_Click);
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(240, 320);
            this.ControlBox = false;
            this.AutoScroll = true;
            this.Controls.Add(this.pnlFechar);
            this.Controls.Add(this.pnlDados);
            this.Controls.Add(this.pnlConsulta);
            this.Controls.Add(this.pnlBarra);
            this.Location = new Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "frmInventario";
            this.Text = "Inventário";
            this.WindowState = FormWindowState.Maximized;
            this.Load += new EventHandler(this.frmInventario_Load);
            this.pnlBarra.ResumeLayout(false);
            this.pnlConsulta.ResumeLayout(false);
            this.pnlDados.ResumeLayout(false);
            this.pnlFechar.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public frmInventario()
        {
            InitializeComponent();
        }

        private void frmInventario_Load(object sender, EventArgs e)
        {
            Limpar();
        }

        /// <summary>
        /// Back to the first step: product and quantity hidden, barcode selected for the next scan.
        /// </summary>
        private void Limpar()
        {
            this.pnlConsulta.Visible = this.pnlDados.Visible = false;
            this.txtQtd.Text = string.Empty;
            this.txtBarra.Focus();
            this.txtBarra.SelectAll();
        }

        private void EnableCampos(bool enable)
        {
            // Only barcode entry, Consultar and Fechar are toggled; the product panels are already
            // hidden by Limpar during a lookup.
            this.txtBarra.Enabled = this.btnConsultar.Enabled = this.btnFechar.Enabled = enable;
        }

        private void btnConsultar_Click(object sender, EventArgs e)
        {
            // Limpar runs first, so a product from an earlier lookup is not left on screen while
            // the new one is fetched.
            Limpar();
            // The barcode is read here because the worker thread must not touch controls.
            string barra = Formatar.SomenteNumeros(this.txtBarra.Text);
            // An empty result stops here, before any thread or server call is made.
            if (string.IsNullOrEmpty(barra))
            {
                MessageBox.Show("Tamanho do código de barras inválido");
                return;
            }
            EnableCampos(false);
            this.btnConsultar.Text = "Consultando..";
            new Thread(() =>
            {
                bool achou = Servicos.ObterDadosProduto(barra);
                // Invoke runs this on the UI thread, where the buttons can be enabled again and
                // panels shown.
                Invoke(new EventHandler(delegate
                {
                    EnableCampos(true);
                    this.btnConsultar.Text = "Consultar";
                    // A failed lookup returns to the barcode with its text selected, ready for a
                    // rescan.
                    if (achou) MostrarProduto();
                    else Limpar();
                }));
            }).Start();
        }

        private void MostrarProduto()
        {
            this.lblDescricao.Text = Consultas.produto.Descricao;
            this.lblUnidade.Text = Consultas.produto.Unidade;
            this.lblEstoque.Text = Formatar.Dinheiro(Tratar.String(Consultas.produto.EstoqueTotal), 3, false);
            this.pnlConsulta.Visible = this.pnlDados.Visible = true;
            this.txtQtd.Focus();
        }

        /// <summary>
        /// The counted quantity is an en-US number (dot for decimals), as in the receipt screen.
        /// </summary>
        private void btnEnviar_Click(object sender, EventArgs e)
        {
            double qtd;
            if (!TelaColeta.LerNumero(this.txtQtd, "Valor de Quantidade Inválido.", out qtd)) return;
            // A new BalancoInventario is built on every send, from Consultas.produto, which still
            // holds the product shown by the last successful lookup.
            Consultas.inventario = new BalancoInventario() { codProd = Consultas.produto.CodProd, barra = Consultas.produto.Barra, quantidade = qtd };
            frmAguarde frm = new frmAguarde();
            // Hiding rather than closing keeps the handle that the worker's Invoke needs and lets
            // Show bring the form back.
            this.Hide();
            frm.Mostrar("Enviando Inventário", "Enviando a contagem do produto..\nNão desconecte o acesso à internet ou feche a aplicação.");
            new Thread(() =>
            {
                Servicos.EnviarInventario();
                Invoke(new EventHandler(delegate
                {
                    this.Show();
                    frm.Fechar();
                    // After the send the screen is reset, and the barcode text stays selected so
                    // the next scan replaces it.
                    Limpar();
                }));
            }).Start();
        }

        private void txtBarra_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter submits the lookup; btnConsultar_Click does not use its arguments, so nulls
            // are passed.
            if (e.KeyCode == Keys.Enter) btnConsultar_Click(null, null);
        }

        private void txtBarra_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits and backspace are taken.
            if (!(Char.IsNumber(e.KeyChar) || e.KeyChar == (char)Keys.Back)) e.Handled = true;
        }

        private void txtQtd_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter sends the count, going through the same validation as the button.
            if (e.KeyCode == Keys.Enter) btnEnviar_Click(null, null);
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
