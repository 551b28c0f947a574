/*
 * A barcode product lookup screen. The typed code is checked on the UI thread, then a worker
 * thread calls Classes.Servicos.ObterDadosProduto. The worker then copies the product held in
 * Models.Consultas.produto into the labels through Invoke. While a query runs, SetLoading locks
 * the inputs and changes the button caption, and it restores them when the query ends.
 * RemoverConsulta clears the previous result before every new query.
 */
namespace EldaRa.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    public class frmConsultaProduto : Form
    {
        private IContainer components;
        private Panel panel1;
        private Label label1;
        private TextBox txtBarra;
        private Button btnConsultar;
        private Label lblDescricao;
        private Label label2;
        private Label lblPromocao;
        private Label lblPreco;
        private Label label5;
        private Label lblEstoque;
        private Label label4;
        private Panel pnlConsulta;
        private Button btnFechar;
        private Panel pnlPromocao;
        private Panel panel3;
        private Panel panel4;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// All three Top-docked panels stack from the last one added upward, so panel3 sits first
        /// at y 0. pnlPromocao starts at 0x4d (77), and pnlConsulta starts at 77 + 0x16 = 99
        /// (0x63).
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.panel4 = new Panel();
            this.btnFechar = new Button();
            this.pnlConsulta = new Panel();
            this.lblPreco = new Label();
            this.label2 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.lblEstoque = new Label();
            this.lblDescricao = new Label();
            this.pnlPromocao = new Panel();
            this.lblPromocao = new Label();
            this.panel3 = new Panel();
            this.label1 = new Label();
            this.txtBarra = new TextBox();
            this.btnConsultar = new Button();
            this.panel1.SuspendLayout();
            this.panel4.SuspendLayout();
            this.pnlConsulta.SuspendLayout();
            this.pnlPromocao.SuspendLayout();
            this.panel3.SuspendLayout();
            base.SuspendLayout();
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.panel4);
            this.panel1.Controls.Add(this.pnlConsulta);
            this.panel1.Controls.Add(this.pnlPromocao);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(0xec, 0x10a);
            this.panel4.Controls.Add(this.btnFechar);
            this.panel4.Dock = DockStyle.Bottom;
            this.panel4.Location = new Point(0, 0xde);
            this.panel4.Name = "panel4";
            this.panel4.Size = new Size(0xec, 0x27);
            this.btnFechar.BackColor = Color.FromArgb(0x51, 0x51, 0x53);
            this.btnFechar.ForeColor = Color.White;
            this.btnFechar.Location = new Point(15, 3);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new Size(0xc0, 0x1a);
            this.btnFechar.TabIndex = 0x1a;
            this.btnFechar.Text = "Fechar";
            this.btnFechar.Click += new EventHandler(this.btnFechar_Click);
            this.pnlConsulta.Controls.Add(this.lblPreco);
            this.pnlConsulta.Controls.Add(this.label2);
            this.pnlConsulta.Controls.Add(this.label4);
            this.pnlConsulta.Controls.Add(this.label5);
            this.pnlConsulta.Controls.Add(this.lblEstoque);
            this.pnlConsulta.Controls.Add(this.lblDescricao);
            this.pnlConsulta.Dock = DockStyle.Top;
            this.pnlConsulta.Location = new Point(0, 0x63);
            this.pnlConsulta.Name = "pnlConsulta";
            this.pnlConsulta.Size = new Size(0xec, 0x7b);
            this.lblPreco.Location = new Point(15, 0x63);
            this.lblPreco.Name = "lblPreco";
            this.lblPreco.Size = new Size(0xc0, 20);
            this.lblPreco.Text = "//preço do produto";
            this.label2.Font = new Font("Tahoma", 7f, FontStyle.Bold);
            this.label2.Location = new Point(15, 3);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0xc0, 12);
            this.label2.Text = "Descrição:";
            this.label4.Font = new Font("Tahoma", 7f, FontStyle.Bold);
            this.label4.Location = new Point(15, 0x37);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0xc0, 12);
            this.label4.Text = "Estoque total:";
            this.label5.Font = new Font("Tahoma", 7f, FontStyle.Bold);
            this.label5.Location = new Point(15, 0x57);
            this.label5.Name = "label5";
            this.label5.Size = new Size(0xc0, 12);
            this.label5.Text = "Preço:";
            this.lblEstoque.Location = new Point(15, 0x43);
            this.lblEstoque.Name = "lblEstoque";
            this.lblEstoque.Size = new Size(0xc0, 20);
            this.lblEstoque.Text = "//estoque do produto";
            this.lblDescricao.Location = new Point(15, 15);
            this.lblDescricao.Name = "lblDescricao";
            this.lblDescricao.Size = new Size(0xc0, 40);
            this.lblDescricao.Text = "//descrição do produto";
            this.pnlPromocao.Controls.Add(this.lblPromocao);
            this.pnlPromocao.Dock = DockStyle.Top;
            this.pnlPromocao.Location = new Point(0, 0x4d);
            this.pnlPromocao.Name = "pnlPromocao";
            this.pnlPromocao.Size = new Size(0xec, 0x16);
            this.lblPromocao.BackColor = Color.Transparent;
            this.lblPromocao.Font = new Font("Tahoma", 9f, FontStyle.Bold);
            this.lblPromocao.ForeColor = Color.FromArgb(0xa7, 0x1c, 0x21);
            this.lblPromocao.Location = new Point(15, 3);
            this.lblPromocao.Name = "lblPromocao";
            this.lblPromocao.Size = new Size(0xc0, 15);
            this.lblPromocao.Text = "Produto em Promoção";
            this.lblPromocao.TextAlign = ContentAlignment.TopCenter;
            this.lblPromocao.Visible = false;
            this.panel3.Controls.Add(this.label1);
            this.panel3.Controls.Add(this.txtBarra);
            this.panel3.Controls.Add(this.btnConsultar);
            this.panel3.Dock = DockStyle.Top;
            this.panel3.Location = new Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(0xec, 0x4d);
            this.label1.Font = new Font("Tahoma", 7f, FontStyle.Bold);
            this.label1.Location = new Point(15, 5);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0xc0, 12);
            this.label1.Text = "Código de Barras:";
            this.txtBarra.Location = new Point(15, 20);
            this.txtBarra.Name = "txtBarra";
            this.txtBarra.Size = new Size(0xc0, 0x15);
            this.txtBarra.TabIndex = 13;
            this.txtBarra.KeyDown += new KeyEventHandler(this.txtBarra_KeyDown);
            this.txtBarra.KeyPress += new KeyPressEventHandler(this.txtBarra_KeyPress);
            this.btnConsultar.BackColor = Color.FromArgb(0x25, 0x41, 0x85);
            this.btnConsultar.ForeColor = Color.White;
            this.btnConsultar.Location = new Point(15, 0x2f);
            this.btnConsultar.Name = "btnConsultar";
            this.btnConsultar.Size = new Size(0xc0, 0x1a);
            this.btnConsultar.TabIndex = 0x12;
            this.btnConsultar.Text = "Consultar";
            this.btnConsultar.Click += new EventHandler(this.btnConsultar_Click);
            base.AutoScaleDimensions = new SizeF(96f, 96f);
            base.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            base.ClientSize = new Size(0xec, 0x10a);
            base.ControlBox = false;
            base.Controls.Add(this.panel1);
            base.Location = new Point(0, 0);
            base.MinimizeBox = false;
            base.Name = "frmConsultaProduto";
            this.Text = "Consulta de Produto";
            base.WindowState = FormWindowState.Maximized;
            base.Load += new EventHandler(this.frmConsultaProduto_Load);
            this.panel1.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.pnlConsulta.ResumeLayout(false);
            this.pnlPromocao.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        public frmConsultaProduto()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Has the EventHandler signature so SetLoading can pass it to Invoke and run it on the UI
        /// thread.
        /// </summary>
        private void IniciarCarregamento(object sender, EventArgs e)
        {
            this.EnableCampos(false);
            this.btnConsultar.Text = "Consultando..";
        }

        private void FinalizarCarregamento(object sender, EventArgs e)
        {
            this.EnableCampos(true);
            this.btnConsultar.Text = "Consultar";
            // Focusing and selecting the code means the next scan or typed code replaces the old
            // one.
            this.txtBarra.Focus();
            this.txtBarra.SelectAll();
        }

        private void btnConsultar_Click(object sender, EventArgs e)
        {
            // Hides the previous result first, so a failed or invalid lookup never leaves old data
            // on screen.
            this.RemoverConsulta();
            if (!this.EncontrarErros())
            {
                // The text is read here on the UI thread, because the worker thread below must not
                // touch the TextBox.
                string barra = this.txtBarra.Text;
                try
                {
                    // Runs off the UI thread so the form stays responsive. The result is shown
                    // only when the service returns true, and the controls are unlocked either
                    // way.
                    ThreadStart start = delegate {
                        this.SetLoading(true);
                        if (Classes.Servicos.ObterDadosProduto(Valdenor.Uteis.Compact.Formatar.SomenteNumeros(barra)))
                        {
                            this.MostrarConsulta();
                        }
                        this.SetLoading(false);
                    };
                    new Thread(start).Start();
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                }
            }
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        private void EnableCampos(bool enable)
        {
            this.btnConsultar.Enabled = enable;
            this.txtBarra.Enabled = enable;
            this.btnFechar.Enabled = enable;
        }

        /// <summary>
        /// Returns true when the code, after Formatar.SomenteNumeros, is empty. In that case the
        /// box is tinted and a message is shown. Earlier highlighting is cleared first.
        /// </summary>
        private bool EncontrarErros()
        {
            bool erro = false;
            this.RemoverErros();
            if (string.IsNullOrEmpty(Valdenor.Uteis.Compact.Formatar.SomenteNumeros(this.txtBarra.Text)))
            {
                this.txtBarra.BackColor = Color.BlanchedAlmond;
                erro = true;
                MessageBox.Show("Tamanho do código de barras inválido");
            }
            return erro;
        }

        private void frmConsultaProduto_Load(object sender, EventArgs e)
        {
            this.RemoverConsulta();
        }

        /// <summary>
        /// Called from the worker thread, so every control update is sent to the UI thread through
        /// Invoke. The Promocao flag sets both the panel and its label. It also chooses
        /// PrecoVendaPromo over PrecoVenda for the price.
        /// </summary>
        private void MostrarConsulta()
        {
            if (this.pnlPromocao.InvokeRequired)
            {
                this.pnlPromocao.Invoke(new Action(() => this.pnlPromocao.Visible = this.lblPromocao.Visible = Models.Consultas.produto.Promocao));
            }
            if (this.lblDescricao.InvokeRequired)
            {
                this.lblDescricao.Invoke(new Action(delegate {
                    this.lblDescricao.Text = Models.Consultas.produto.Descricao;
                }));
            }
            if (this.lblEstoque.InvokeRequired)
            {
                this.lblEstoque.Invoke(new Action(delegate {
                    this.lblEstoque.Text = Valdenor.Uteis.Compact.Formatar.Dinheiro(Valdenor.Uteis.Compact.Tratar.String(Models.Consultas.produto.EstoqueTotal), 3, false);
                }));
            }
            if (this.lblPreco.InvokeRequired)
            {
                this.lblPreco.Invoke(new Action(delegate {
                    this.lblPreco.Text = "R" + (Models.Consultas.produto.Promocao ? Valdenor.Uteis.Compact.Formatar.Dinheiro(Models.Consultas.produto.PrecoVendaPromo, 2, true) : Valdenor.Uteis.Compact.Formatar.Dinheiro(Models.Consultas.produto.PrecoVenda, 2, true));
                }));
            }
            if (this.pnlConsulta.InvokeRequired)
            {
                this.pnlConsulta.Invoke(new Action(() => this.pnlConsulta.Visible = true));
            }
        }

        /// <summary>
        /// Resets every result field and hides both result panels. Used on load and before each
        /// query.
        /// </summary>
        private void RemoverConsulta()
        {
            this.pnlPromocao.Visible = false;
            this.pnlConsulta.Visible = false;
            this.lblDescricao.Text = string.Empty;
            this.lblEstoque.Text = string.Empty;
            this.lblPreco.Text = string.Empty;
            this.lblPromocao.Visible = false;
        }

        private void RemoverErros()
        {
            this.txtBarra.BackColor = SystemColors.Window;
        }

        /// <summary>
        /// Control.Invoke blocks the worker until the UI handler finishes. The controls are
        /// therefore locked before the service call starts.
        /// </summary>
        private void SetLoading(bool displayLoader)
        {
            if (displayLoader)
            {
                base.Invoke(new EventHandler(this.IniciarCarregamento));
            }
            else
            {
                base.Invoke(new EventHandler(this.FinalizarCarregamento));
            }
        }

        /// <summary>
        /// Enter runs the same path as clicking Consultar.
        /// </summary>
        private void txtBarra_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Enter) || (e.KeyCode == Keys.Return))
            {
                this.btnConsultar_Click(null, null);
            }
        }

        /// <summary>
        /// Drops any keystroke that is not a digit or backspace, so only numbers can be typed.
        /// </summary>
        private void txtBarra_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsNumber(e.KeyChar) & (e.KeyChar != '\b'))
            {
                e.Handled = true;
            }
        }
    }
}
