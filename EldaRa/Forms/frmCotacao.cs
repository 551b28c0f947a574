/*
 * Handles one quotation at a time. Limpar hides the quotation panels, and "Nova cotação" asks
 * Servicos on a worker thread for the next quotation, which lands in the shared Consultas.cotacao.
 * MostrarCotacao then copies that data into labels and prefills the package quantity. Sending
 * reads both typed numbers and writes them, with their product, back into Consultas.cotacao. It
 * hides this form behind a wait screen while Servicos.EnviarCotacao runs on a worker, then shows
 * the form again cleared.
 */
using EldaRa.Classes;
using EldaRa.Models;
using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace EldaRa.Forms
{
    /// <summary>
    /// Quotation screen: "Nova cotação" fetches the next open quotation, the quantity and the
    /// package quantity are typed and the answer is sent. Worker threads touch controls only
    /// through Invoke.
    /// </summary>
    public class frmCotacao : Form
    {
        private Panel pnlNova;
        private Button btnNovaCotacao;
        private Panel pnlCotacao;
        private Label label1;
        private Label lblNumero;
        private Label label2;
        private Label lblData;
        private Label label3;
        private Label lblBarra;
        private Panel pnlDados;
        private Label label4;
        private TextBox txtQtd;
        private Label label5;
        private TextBox txtQtdEmb;
        private Button btnEnviar;
        private Panel pnlFechar;
        private Button btnFechar;

        private void InitializeComponent()
        {
            this.pnlNova = new Panel();
            this.btnNovaCotacao = new Button();
            this.pnlCotacao = new Panel();
            this.label1 = new Label();
            this.lblNumero = new Label();
            this.label2 = new Label();
            this.lblData = new Label();
            this.label3 = new Label();
            this.lblBarra = new Label();
            this.pnlDados = new Panel();
            this.label4 = new Label();
            this.txtQtd = new TextBox();
            this.label5 = new Label();
            this.txtQtdEmb = new TextBox();
            this.btnEnviar = new Button();
            this.pnlFechar = new Panel();
            this.btnFechar = new Button();
            this.pnlNova.SuspendLayout();
            this.pnlCotacao.SuspendLayout();
            this.pnlDados.SuspendLayout();
            this.pnlFechar.SuspendLayout();
            this.SuspendLayout();
            this.pnlNova.Controls.Add(this.btnNovaCotacao);
            this.pnlNova.Dock = DockStyle.Top;
            this.pnlNova.Name = "pnlNova";
            this.pnlNova.Size = new Size(240, 38);
            TelaColeta.Botao(this.btnNovaCotacao, "btnNovaCotacao", "Nova cotação", Color.FromArgb(37, 65, 133), 8, this.btnNovaCotacao_Click);
            this.btnNovaCotacao.TabStop = true;
            this.btnNovaCotacao.TabIndex = 0;
            this.pnlCotacao.Controls.Add(this.label1);
            this.pnlCotacao.Controls.Add(this.lblNumero);
            this.pnlCotacao.Controls.Add(this.label2);
            this.pnlCotacao.Controls.Add(this.lblData);
            this.pnlCotacao.Controls.Add(this.label3);
            this.pnlCotacao.Controls.Add(this.lblBarra);
            this.pnlCotacao.Dock = DockStyle.Top;
            this.pnlCotacao.Name = "pnlCotacao";
            this.pnlCotacao.Size = new Size(240, 96);
            TelaColeta.Rotulo(this.label1, "label1", "Cotação:", 3);
            this.lblNumero.Location = new Point(17, 15);
            this.lblNumero.Name = "lblNumero";
            this.lblNumero.Size = new Size(192, 16);
            TelaColeta.Rotulo(this.label2, "label2", "Data:", 33);
            this.lblData.Location = new Point(17, 45);
            this.lblData.Name = "lblData";
            this.lblData.Size = new Size(192, 16);
            TelaColeta.Rotulo(this.label3, "label3", "Código de barras:", 63);
            this.lblBarra.Location = new Point(17, 75);
            this.lblBarra.Name = "lblBarra";
            this.lblBarra.Size = new Size(192, 16);
            this.pnlDados.Controls.Add(this.label4);
            this.pnlDados.Controls.Add(this.txtQtd);
            this.pnlDados.Controls.Add(this.label5);
            this.pnlDados.Controls.Add(this.txtQtdEmb);
            this.pnlDados.Controls.Add(this.btnEnviar);
            this.pnlDados.Dock = DockStyle.Top;
            this.pnlDados.Name = "pnlDados";
            this.pnlDados.Size = new Size(240, 116);
            TelaColeta.Rotulo(this.label4, "label4", "Quantidade:", 1);
            this.txtQtd.Location = new Point(17, 16);
            this.txtQtd.Name = "txtQtd";
            this.txtQtd.Size = new Size(192, 21);
            this.txtQtd.TabIndex = 1;
            this.txtQtd.KeyDown += new KeyEventHandler(this.txtQtd_KeyDown);
            TelaColeta.Rotulo(this.label5, "label5", "Quantidade por embalagem:", 42);
            this.txtQtdEmb.Location = new Point(17, 57);
            this.txtQtdEmb.Name = "txtQtdEmb";
            this.txtQtdEmb.Size = new Size(192, 21);
            this.txtQtdEmb.TabIndex = 2;
            this.txtQtdEmb.KeyDown += new KeyEventHandler(this.txtQtdEmb_KeyDown);
            TelaColeta.Botao(this.btnEnviar, "btnEnviar", "Enviar cotação", Color.FromArgb(167, 28, 33), 85, this.btnEnviar_Click);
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
            this.Controls.Add(this.pnlCotacao);
            this.Controls.Add(this.pnlNova);
            this.Location = new Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "frmCotacao";
            this.Text = "Cotação";
            this.WindowState = FormWindowState.Maximized;
            this.Load += new EventHandler(this.frmCotacao_Load);
            this.pnlNova.ResumeLayout(false);
            this.pnlCotacao.ResumeLayout(false);
            this.pnlDados.ResumeLayout(false);
            this.pnlFechar.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public frmCotacao()
        {
            InitializeComponent();
        }

        private void frmCotacao_Load(object sender, EventArgs e)
        {
            Limpar();
        }

        /// <summary>
        /// Ready for the next quotation: its data hidden, "Nova cotação" focused.
        /// </summary>
        private void Limpar()
        {
            this.pnlCotacao.Visible = this.pnlDados.Visible = false;
            this.txtQtd.Text = this.txtQtdEmb.Text = string.Empty;
            this.btnNovaCotacao.Focus();
        }

        private void btnNovaCotacao_Click(object sender, EventArgs e)
        {
            Limpar();
            // With both buttons off, neither a second fetch nor Fechar can be clicked while the
            // worker still needs this form for Invoke.
            this.btnNovaCotacao.Enabled = this.btnFechar.Enabled = false;
            this.btnNovaCotacao.Text = "Buscando cotação..";
            new Thread(() =>
            {
                bool achou = Servicos.ObterNovaCotacao();
                // Invoke runs the block on the UI thread and the worker waits until it has
                // finished.
                Invoke(new EventHandler(delegate
                {
                    this.btnNovaCotacao.Enabled = this.btnFechar.Enabled = true;
                    this.btnNovaCotacao.Text = "Nova cotação";
                    // When nothing is found, the panels stay hidden and focus returns to the
                    // button.
                    if (achou) MostrarCotacao();
                    else Limpar();
                }));
            }).Start();
        }

        private void MostrarCotacao()
        {
            this.lblNumero.Text = Consultas.cotacao.numeroCotacao.ToString();
            // The fixed pattern with invariant culture keeps the day/month order independent of
            // the device's culture.
            this.lblData.Text = Consultas.cotacao.dtCotacao.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            this.lblBarra.Text = Consultas.cotacao.barra;
            // The server's package quantity is offered, the way the receipt screen offers "1".
            this.txtQtdEmb.Text = Consultas.cotacao.qtdEmb.ToString(new CultureInfo("en-US"));
            this.pnlCotacao.Visible = this.pnlDados.Visible = true;
            this.txtQtd.Focus();
        }

        private void btnEnviar_Click(object sender, EventArgs e)
        {
            double qtd, qtdEmb;
            // The check short-circuits: a bad quantity stops before the package field is read, so
            // only one message shows and focus lands on the first bad field.
            if (!TelaColeta.LerNumero(this.txtQtd, "Valor de Quantidade Inválido.", out qtd)
                || !TelaColeta.LerNumero(this.txtQtdEmb, "Quantidade de embalagens inválido.", out qtdEmb)) return;
            Consultas.cotacao.qtd = qtd;
            Consultas.cotacao.qtdEmb = qtdEmb;
            // For example, qtd 3 and qtdEmb 12 give qtdTot 36.
            Consultas.cotacao.qtdTot = qtd * qtdEmb;
            frmAguarde frm = new frmAguarde();
            // The form is hidden rather than closed, so the worker's Invoke still has a handle and
            // Show can bring it back.
            this.Hide();
            frm.Mostrar("Enviando Cotação", "Enviando a resposta da cotação..\nNão desconecte o acesso à internet ou feche a aplicação.");
            new Thread(() =>
            {
                Servicos.EnviarCotacao();
                Invoke(new EventHandler(delegate
                {
                    this.Show();
                    frm.Fechar();
                    Limpar();
                }));
            }).Start();
        }

        private void txtQtd_KeyDown(object sender, KeyEventArgs e)
        {
            double qtd;
            // Enter moves on only when the quantity parses; otherwise LerNumero has already shown
            // the message and kept focus here.
            if (e.KeyCode == Keys.Enter && TelaColeta.LerNumero(this.txtQtd, "Valor de Quantidade Inválido.", out qtd))
            {
                this.txtQtdEmb.Focus();
                this.txtQtdEmb.SelectAll();
            }
        }

        private void txtQtdEmb_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the last field sends at once; btnEnviar_Click does not use its arguments,
            // so passing nulls is fine.
            if (e.KeyCode == Keys.Enter) btnEnviar_Click(null, null);
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
