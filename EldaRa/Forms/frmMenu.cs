/*
 * Builds the main menu: a header with the store and the user taken from Conectividade.token when
 * the form loads, and a scrolling panel of nine buttons stacked by MontarBotao. Every button
 * except Sair creates a new screen each time it is clicked, so a second click opens a second
 * instance of the same screen. Sair is restyled in grey after MontarBotao, because MontarBotao
 * would overwrite any earlier color.
 */
namespace EldaRa.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using EldaRa.Models;

    /// <summary>
    /// Menu opened after the login. Each screen is opened with Show(), since the screens hide
    /// themselves while the wait screen is up; Sair closes the menu and so the program.
    /// </summary>
    public class frmMenu : Form
    {
        private IContainer components;
        private Label lblLoja;
        private Label lblUsuario;
        private Panel pnlBotoes;
        private Button btnConsultaProduto;
        private Button btnEtiquetas;
        private Button btnMIP;
        private Button btnRecebMerc;
        private Button btnRecebMercOffline;
        private Button btnInventario;
        private Button btnCotacao;
        private Button btnPrecoConcorrente;
        private Button btnSair;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblLoja = new Label();
            this.lblUsuario = new Label();
            this.pnlBotoes = new Panel();
            this.btnConsultaProduto = new Button();
            this.btnEtiquetas = new Button();
            this.btnMIP = new Button();
            this.btnRecebMerc = new Button();
            this.btnRecebMercOffline = new Button();
            this.btnInventario = new Button();
            this.btnCotacao = new Button();
            this.btnPrecoConcorrente = new Button();
            this.btnSair = new Button();
            this.pnlBotoes.SuspendLayout();
            base.SuspendLayout();
            this.lblLoja.Font = new Font("Tahoma", 9f, FontStyle.Bold);
            this.lblLoja.Location = new Point(15, 6);
            this.lblLoja.Name = "lblLoja";
            this.lblLoja.Size = new Size(0xc0, 16);
            this.lblUsuario.Location = new Point(15, 24);
            this.lblUsuario.Name = "lblUsuario";
            this.lblUsuario.Size = new Size(0xc0, 16);
            this.pnlBotoes.AutoScroll = true;
            this.pnlBotoes.Controls.Add(this.btnConsultaProduto);
            this.pnlBotoes.Controls.Add(this.btnEtiquetas);
            this.pnlBotoes.Controls.Add(this.btnMIP);
            this.pnlBotoes.Controls.Add(this.btnRecebMerc);
            this.pnlBotoes.Controls.Add(this.btnRecebMercOffline);
            this.pnlBotoes.Controls.Add(this.btnInventario);
            this.pnlBotoes.Controls.Add(this.btnCotacao);
            this.pnlBotoes.Controls.Add(this.btnPrecoConcorrente);
            this.pnlBotoes.Controls.Add(this.btnSair);
            this.pnlBotoes.Location = new Point(0, 44);
            this.pnlBotoes.Name = "pnlBotoes";
            this.pnlBotoes.Size = new Size(240, 300);
            this.MontarBotao(this.btnConsultaProduto, "btnConsultaProduto", "Consulta de Produto", 0, this.btnConsultaProduto_Click);
            this.MontarBotao(this.btnEtiquetas, "btnEtiquetas", "Impressão de Etiquetas", 1, this.btnEtiquetas_Click);
            this.MontarBotao(this.btnMIP, "btnMIP", "MIP", 2, this.btnMIP_Click);
            this.MontarBotao(this.btnRecebMerc, "btnRecebMerc", "Recebimento de Mercadorias", 3, this.btnRecebMerc_Click);
            this.MontarBotao(this.btnRecebMercOffline, "btnRecebMercOffline", "Recebimento Offline", 4, this.btnRecebMercOffline_Click);
            this.MontarBotao(this.btnInventario, "btnInventario", "Inventário", 5, this.btnInventario_Click);
            this.MontarBotao(this.btnCotacao, "btnCotacao", "Cotação", 6, this.btnCotacao_Click);
            this.MontarBotao(this.btnPrecoConcorrente, "btnPrecoConcorrente", "Preço de Concorrentes", 7, this.btnPrecoConcorrente_Click);
            this.MontarBotao(this.btnSair, "btnSair", "Sair", 8, this.btnSair_Click);
            this.btnSair.BackColor = Color.FromArgb(0x51, 0x51, 0x53);
            base.AutoScaleDimensions = new SizeF(96f, 96f);
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.ClientSize = new Size(240, 344);
            base.ControlBox = false;
            base.Controls.Add(this.lblLoja);
            base.Controls.Add(this.lblUsuario);
            base.Controls.Add(this.pnlBotoes);
            base.Location = new Point(0, 0);
            base.Name = "frmMenu";
            this.Text = "EldaRa - Menu";
            base.WindowState = FormWindowState.Maximized;
            base.Load += new EventHandler(this.frmMenu_Load);
            this.pnlBotoes.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Gives a menu button the shared colors and size, places it by its slot and wires its
        /// click, so the menu's order is set by the posicao values alone.
        /// </summary>
        private void MontarBotao(Button botao, string nome, string texto, int posicao, EventHandler clique)
        {
            botao.BackColor = Color.FromArgb(0x25, 0x41, 0x85);
            botao.ForeColor = Color.White;
            // Buttons are 26 high and placed 32 apart: slot 0 sits at 4 and Sair, slot 8, at 260,
            // so its bottom at 286 still fits the 300-high panel.
            botao.Location = new Point(15, 4 + (posicao * 32));
            botao.Name = nome;
            botao.Size = new Size(0xc0, 0x1a);
            botao.TabIndex = posicao;
            botao.Text = texto;
            // The handler is added rather than replaced, so calling this twice on one button would
            // run its screen twice per click.
            botao.Click += clique;
        }

        public frmMenu()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Conectividade.token must already be set when the menu loads, since both labels
        /// dereference it.
        /// </summary>
        private void frmMenu_Load(object sender, EventArgs e)
        {
            this.lblLoja.Text = Conectividade.token.nomeLoja;
            this.lblUsuario.Text = Conectividade.token.usuarioLogado;
        }

        private void btnConsultaProduto_Click(object sender, EventArgs e)
        {
            new frmConsultaProduto().Show();
        }

        private void btnEtiquetas_Click(object sender, EventArgs e)
        {
            new frmEtiquetas().Show();
        }

        private void btnMIP_Click(object sender, EventArgs e)
        {
            new frmMIP().Show();
        }

        private void btnRecebMerc_Click(object sender, EventArgs e)
        {
            new frmRecebMerc().Show();
        }

        private void btnRecebMercOffline_Click(object sender, EventArgs e)
        {
            new frmRecebMercOffline().Show();
        }

        private void btnInventario_Click(object sender, EventArgs e)
        {
            new frmInventario().Show();
        }

        private void btnCotacao_Click(object sender, EventArgs e)
        {
            new frmCotacao().Show();
        }

        private void btnPrecoConcorrente_Click(object sender, EventArgs e)
        {
            new frmPrecoConcorrente().Show();
        }

        private void btnSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
