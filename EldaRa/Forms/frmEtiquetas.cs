/*
 * Runs a two-step label screen: a barcode is looked up, the product's description, stock and unit
 * are shown, and the user then enters product and gondola quantities and sends them. Each lookup
 * and each send runs on a new background thread. Every change to controls goes back through
 * Invoke, and all buttons and text boxes are disabled while a call is in flight. Results and the
 * outgoing request pass through the shared static Consultas.produto and Consultas.coletaImpressao
 * rather than through parameters. After a send, both result panels are cleared and hidden, so the
 * screen returns to barcode entry.
 */
using EldaRa.Classes;
using EldaRa.Models;
using Valdenor.Uteis.Compact;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace EldaRa.Forms
{
    public class frmEtiquetas : Form
    {
        #region Atributos

        private IContainer components;

        #endregion

        #region Metodos
        /// <summary>
        /// Releases the designer container only on an explicit dispose and only if it exists, then
        /// lets the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null)) this.components.Dispose();

            base.Dispose(disposing);
        }

        #region CODIGO GERADO PELO FORM DESIGNER

        /// <summary>
        /// The four sections are docked Top inside the scrolling panel1, and the last one added
        /// docks highest: panel2 sits at 0, pnlConsulta at 78, pnlDados at 191 and panel5 at 301.
        /// Reordering the Controls.Add calls reorders the stack, and a hidden docked panel takes no
        /// space, so Fechar moves up while results are hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.label3 = new Label();
            this.btnEnviarSamba = new Button();
            this.txtQtdProduto = new TextBox();
            this.label4 = new Label();
            this.panel2 = new Panel();
            this.btnConsultar = new Button();
            this.txtBarra = new TextBox();
            this.label2 = new Label();
            this.label5 = new Label();
            this.lblEstoque = new Label();
            this.lblDescricao = new Label();
            this.panel5 = new Panel();
            this.btnFechar = new Button();
            this.lblUnidade = new Label();
            this.pnlDados = new Panel();
            this.txtQtdGondola = new TextBox();
            this.label1 = new Label();
            this.label6 = new Label();
            this.pnlConsulta = new Panel();
            this.panel1 = new Panel();
            this.panel2.SuspendLayout();
            this.panel5.SuspendLayout();
            this.pnlDados.SuspendLayout();
            this.pnlConsulta.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label3.Location = new System.Drawing.Point(17, 3);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(192, 12);
            this.label3.Text = "Descrição:";
            // 
            // btnEnviarSamba
            // 
            this.btnEnviarSamba.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(167)))), ((int)(((byte)(28)))), ((int)(((byte)(33)))));
            this.btnEnviarSamba.ForeColor = System.Drawing.Color.White;
            this.btnEnviarSamba.Location = new System.Drawing.Point(17, 82);
            this.btnEnviarSamba.Name = "btnEnviarSamba";
            this.btnEnviarSamba.Size = new System.Drawing.Size(192, 26);
            this.btnEnviarSamba.TabIndex = 30;
            this.btnEnviarSamba.TabStop = false;
            this.btnEnviarSamba.Text = "Enviar para o Samb@Net";
            this.btnEnviarSamba.Click += new System.EventHandler(this.btnEnviarSamba_Click);
            // 
            // txtQtdProduto
            // 
            this.txtQtdProduto.Location = new System.Drawing.Point(17, 16);
            this.txtQtdProduto.Name = "txtQtdProduto";
            this.txtQtdProduto.Size = new System.Drawing.Size(192, 21);
            this.txtQtdProduto.TabIndex = 5;
            this.txtQtdProduto.KeyDown += new KeyEventHandler(this.txtQtd_KeyDown);
            this.txtQtdProduto.KeyPress += new KeyPressEventHandler(this.txtQtd_KeyPress);
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label4.Location = new System.Drawing.Point(17, 45);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(192, 12);
            this.label4.Text = "Estoque total:";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btnConsultar);
            this.panel2.Controls.Add(this.txtBarra);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Dock = DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(240, 78);
            // 
            // btnConsultar
            // 
            this.btnConsultar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(37)))), ((int)(((byte)(65)))), ((int)(((byte)(133)))));
            this.btnConsultar.ForeColor = System.Drawing.Color.White;
            this.btnConsultar.Location = new System.Drawing.Point(17, 47);
            this.btnConsultar.Name = "btnConsultar";
            this.btnConsultar.Size = new System.Drawing.Size(192, 26);
            this.btnConsultar.TabIndex = 23;
            this.btnConsultar.TabStop = false;
            this.btnConsultar.Text = "Consultar";
            this.btnConsultar.Click += new System.EventHandler(this.btnConsultar_Click);
            // 
            // txtBarra
            // 
            this.txtBarra.Location = new System.Drawing.Point(17, 20);
            this.txtBarra.Name = "txtBarra";
            this.txtBarra.Size = new System.Drawing.Size(192, 21);
            this.txtBarra.TabIndex = 22;
            this.txtBarra.KeyDown += new KeyEventHandler(this.txtBarra_KeyDown);
            this.txtBarra.KeyPress += new KeyPressEventHandler(this.txtBarra_KeyPress);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(17, 5);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(192, 12);
            this.label2.Text = "Código de barras:";
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label5.Location = new System.Drawing.Point(17, 77);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(192, 12);
            this.label5.Text = "Unidade:";
            // 
            // lblEstoque
            // 
            this.lblEstoque.Location = new System.Drawing.Point(17, 57);
            this.lblEstoque.Name = "lblEstoque";
            this.lblEstoque.Size = new System.Drawing.Size(192, 20);
            this.lblEstoque.Text = "//estoque do produto";
            // 
            // lblDescricao
            // 
            this.lblDescricao.Location = new System.Drawing.Point(17, 15);
            this.lblDescricao.Name = "lblDescricao";
            this.lblDescricao.Size = new System.Drawing.Size(192, 30);
            this.lblDescricao.Text = "//descrição do produto com duas linhas para preenchimento";
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.btnFechar);
            this.panel5.Dock = DockStyle.Top;
            this.panel5.Location = new System.Drawing.Point(0, 301);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(240, 38);
            // 
            // btnFechar
            // 
            this.btnFechar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(81)))), ((int)(((byte)(83)))));
            this.btnFechar.ForeColor = System.Drawing.Color.White;
            this.btnFechar.Location = new System.Drawing.Point(17, 3);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new System.Drawing.Size(192, 26);
            this.btnFechar.TabIndex = 26;
            this.btnFechar.TabStop = false;
            this.btnFechar.Text = "Fechar";
            this.btnFechar.Click += new System.EventHandler(this.btnFechar_Click);
            // 
            // lblUnidade
            // 
            this.lblUnidade.Location = new System.Drawing.Point(17, 89);
            this.lblUnidade.Name = "lblUnidade";
            this.lblUnidade.Size = new System.Drawing.Size(192, 20);
            this.lblUnidade.Text = "//unidade do produto";
            // 
            // pnlDados
            // 
            this.pnlDados.Controls.Add(this.txtQtdGondola);
            this.pnlDados.Controls.Add(this.label1);
            this.pnlDados.Controls.Add(this.btnEnviarSamba);
            this.pnlDados.Controls.Add(this.txtQtdProduto);
            this.pnlDados.Controls.Add(this.label6);
            this.pnlDados.Dock = DockStyle.Top;
            this.pnlDados.Location = new System.Drawing.Point(0, 191);
            this.pnlDados.Name = "pnlDados";
            this.pnlDados.Size = new System.Drawing.Size(240, 110);
            // 
            // txtQtdGondola
            // 
            this.txtQtdGondola.Location = new System.Drawing.Point(17, 55);
            this.txtQtdGondola.Name = "txtQtdGondola";
            this.txtQtdGondola.Size = new System.Drawing.Size(192, 21);
            this.txtQtdGondola.TabIndex = 33;
            this.txtQtdGondola.KeyDown += new KeyEventHandler(this.txtQtdGondola_KeyDown);
            this.txtQtdGondola.KeyPress += new KeyPressEventHandler(this.txtQtdGondola_KeyPress);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(17, 40);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(192, 12);
            this.label1.Text = "Quantidade gondola:";
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label6.Location = new System.Drawing.Point(17, 1);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(192, 12);
            this.label6.Text = "Quantidade produto:";
            // 
            // pnlConsulta
            // 
            this.pnlConsulta.Controls.Add(this.lblUnidade);
            this.pnlConsulta.Controls.Add(this.label3);
            this.pnlConsulta.Controls.Add(this.label4);
            this.pnlConsulta.Controls.Add(this.label5);
            this.pnlConsulta.Controls.Add(this.lblEstoque);
            this.pnlConsulta.Controls.Add(this.lblDescricao);
            this.pnlConsulta.Dock = DockStyle.Top;
            this.pnlConsulta.Location = new System.Drawing.Point(0, 78);
            this.pnlConsulta.Name = "pnlConsulta";
            this.pnlConsulta.Size = new System.Drawing.Size(240, 113);
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.panel5);
            this.panel1.Controls.Add(this.pnlDados);
            this.panel1.Controls.Add(this.pnlConsulta);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 341);
            // 
            // frmEtiquetas
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 341);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "frmEtiquetas";
            this.Text = "Impressão de Etiquetas";
            this.WindowState = FormWindowState.Maximized;
            this.Load += new EventHandler(this.frmEtiquetas_Load);
            this.panel2.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.pnlDados.ResumeLayout(false);
            this.pnlConsulta.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region CONSTRUTOR

        public frmEtiquetas()
        {
            InitializeComponent();
        }

        #endregion CONSTRUTOR

        #region METODOS PADRAO

        /// <summary>
        /// Starts with both result panels hidden and focus in the barcode field, so only the lookup
        /// section is usable.
        /// </summary>
        private void frmEtiquetas_Load(object sender, System.EventArgs e)
        {
            LimparConsulta();
            LimparDados();
        }

        private void LimparConsulta()
        {
            // Invoke runs the delegate on the UI thread and blocks until it finishes, so this is
            // callable both from Load and from the worker threads.
            Invoke(new EventHandler(delegate (object sender, System.EventArgs e)
            {
                this.pnlConsulta.Visible = false;
                this.lblDescricao.Text = string.Empty;
                this.lblEstoque.Text = string.Empty;
                this.lblUnidade.Text = string.Empty;
            }));
        }

        private void LimparDados()
        {
            Invoke(new EventHandler(delegate (object sender, System.EventArgs e)
            {
                this.pnlDados.Visible = false;
                this.txtQtdProduto.Text = string.Empty;
                this.txtQtdGondola.Text = string.Empty;
                this.txtBarra.Enabled = true;
                // Selecting the old barcode lets the next scan or typed code replace it outright.
                this.txtBarra.SelectAll();
                this.txtBarra.Focus();
            }));
        }

        #endregion METODOS PADRAO

        #region EVENTOS TELA

        /// <summary>
        /// Also reached from Enter in the barcode field with null arguments, which are unused. The
        /// panels are cleared before validation, so a rejected barcode still hides the previous
        /// result.
        /// </summary>
        private void btnConsultar_Click(object sender, System.EventArgs e)
        {
            LimparConsulta();
            LimparDados();
            if (!EncontrarErrosBarra())
            {
                // The text is read here on the UI thread, because the worker only uses this copy
                // and never touches the control directly.
                string barra = this.txtBarra.Text;
                try
                {
                    ThreadStart t = delegate ()
                    {
                        SetLoadingConsulta(true);

                        // A false result leaves both panels hidden. On true, MostrarConsulta reads
                        // the product from Consultas.produto.
                        bool encontrado = Servicos.ObterDadosProduto(Formatar.SomenteNumeros(barra));
                        if (encontrado)
                            MostrarConsulta();

                        // This re-enables every field and button. MostrarDados then disables
                        // the barcode field and Consultar again, so the two calls must stay in
                        // this order; the quantities open only for a product found.
                        SetLoadingConsulta(false);

                        if (encontrado)
                            MostrarDados();
                    };
                    new Thread(t).Start();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns true, tints the field and shows a message when Formatar.SomenteNumeros yields
        /// null or empty for the barcode text, for example text with no digits. The tint is reset
        /// on every call, so a corrected code clears it.
        /// </summary>
        private bool EncontrarErrosBarra()
        {
            bool isError = false;
            RemoverErrosBarra();
            if (String.IsNullOrEmpty(Formatar.SomenteNumeros(this.txtBarra.Text)))
            {
                this.txtBarra.BackColor = System.Drawing.Color.BlanchedAlmond;
                isError = true;
                MessageBox.Show("Tamanho do código de barras inválido");
            }

            return isError;
        }

        private void RemoverErrosBarra()
        {
            this.txtBarra.BackColor = System.Drawing.SystemColors.Window;
        }

        /// <summary>
        /// Both states switch the same three buttons and three text boxes together. Only the
        /// Consultar caption changes, so the button doubles as the progress indicator.
        /// </summary>
        private void SetLoadingConsulta(bool displayLoader)
        {
            if (displayLoader)
            {
                Invoke(new EventHandler(delegate (object sender, System.EventArgs e)
                {
                    EnableCampos(false);
                    EnableCamposDados(false);
                    this.btnConsultar.Text = "Consultando..";
                }));
            }
            else
            {
                Invoke(new EventHandler(delegate (object sender, System.EventArgs e)
                {
                    EnableCampos(true);
                    EnableCamposDados(true);
                    this.btnConsultar.Text = "Consultar";
                }));
            }
        }

        /// <summary>
        /// Same toggling as SetLoadingConsulta, but the progress caption is shown on the send
        /// button.
        /// </summary>
        private void SetLoadingEnvio(bool displayLoader)
        {
            if (displayLoader)
            {
                Invoke(new EventHandler(delegate (object sender, System.EventArgs e)
                {
                    EnableCampos(false);
                    EnableCamposDados(false);
                    this.btnEnviarSamba.Text = "Enviando dados..";
                }));
            }
            else
            {
                Invoke(new EventHandler(delegate (object sender, System.EventArgs e)
                {
                    EnableCampos(true);
                    EnableCamposDados(true);
                    this.btnEnviarSamba.Text = "Enviar para o Samb@Net";
                }));
            }
        }

        /// <summary>
        /// Chained assignment sets Consultar, Enviar and Fechar to the same value, so Fechar cannot
        /// close the form while a call is running.
        /// </summary>
        private void EnableCampos(bool enable)
        {
            this.btnConsultar.Enabled = this.btnEnviarSamba.Enabled = this.btnFechar.Enabled = enable;
        }

        /// <summary>
        /// Covers the barcode and both quantity fields.
        /// </summary>
        private void EnableCamposDados(bool enable)
        {
            this.txtBarra.Enabled = this.txtQtdProduto.Enabled = this.txtQtdGondola.Enabled = enable;
        }

        /// <summary>
        /// Enter starts the lookup, which also revalidates the barcode.
        /// </summary>
        private void txtBarra_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                btnConsultar_Click(null, null);
        }

        private void txtBarra_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits and backspace are accepted as typed keys.
            if (!(Char.IsNumber(e.KeyChar) || e.KeyChar == (char)Keys.Back))
                e.Handled = true;
        }

        private void btnFechar_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Must run only after a successful lookup, since it dereferences Consultas.produto without
        /// a null check.
        /// </summary>
        private void MostrarConsulta()
        {
            Invoke(new EventHandler(delegate (object sender, System.EventArgs e)
            {
                this.pnlConsulta.Visible = true;
                this.lblDescricao.Text = Consultas.produto.Descricao;
                this.lblEstoque.Text = Formatar.Dinheiro(Tratar.String(Consultas.produto.EstoqueTotal), 3, false);
                this.lblUnidade.Text = Consultas.produto.Unidade;
            }));
        }

        /// <summary>
        /// Locks the barcode and Consultar so the shown product cannot change under the quantities.
        /// The text is cleared and the caret is moved to the end before focus, which makes typing
        /// start in an empty field.
        /// </summary>
        private void MostrarDados()
        {
            Invoke(new EventHandler(delegate (object sender, System.EventArgs e)
            {
                this.pnlDados.Visible = true;
                this.txtBarra.Enabled = false;
                this.btnConsultar.Enabled = false;

                this.txtQtdProduto.Text = "";
                this.txtQtdProduto.Select(this.txtQtdProduto.TextLength + 1, 0);
                this.txtQtdProduto.SelectedText = "";
                this.txtQtdProduto.ScrollToCaret();
                this.txtQtdProduto.Focus();
            }));
        }

        /// <summary>
        /// Also reached from Enter in the gondola field. The quantities are read into the request
        /// on the UI thread, before the worker starts.
        /// </summary>
        private void btnEnviarSamba_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The request is stored in the shared Consultas.coletaImpressao because
                // Servicos.EnviarEtiquetas takes no arguments. Its sale form code comes from the
                // product found by the last lookup.
                Consultas.coletaImpressao = new ColetaImpressao(){
                    codFormaVenda = Consultas.produto.CodFormaVenda,
                    qtdGondola = Tratar.Int(this.txtQtdGondola.Text),
                    qtdProduto =  Tratar.Int(this.txtQtdProduto.Text)
                };

                ThreadStart t = delegate ()
                {
                    SetLoadingEnvio(true);

                    Servicos.EnviarEtiquetas();

                    SetLoadingEnvio(false);

                    // Clearing after the send re-enables the barcode field, hides both panels and
                    // returns focus for the next scan.
                    LimparConsulta();
                    LimparDados();
                };
                new Thread(t).Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Enter in the product quantity moves on to the gondola quantity instead of sending.
        /// </summary>
        private void txtQtd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                txtQtdGondola.ScrollToCaret();
                txtQtdGondola.Focus();
            }
        }

        /// <summary>
        /// Same digit-and-backspace filter as the barcode field.
        /// </summary>
        private void txtQtd_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(Char.IsNumber(e.KeyChar) || e.KeyChar == (char)Keys.Back))
                e.Handled = true;
        }

        /// <summary>
        /// Enter in the last field sends the labels, completing the keyboard path barcode,
        /// quantity, gondola.
        /// </summary>
        private void txtQtdGondola_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                btnEnviarSamba_Click(null, null);
            }
        }

        private void txtQtdGondola_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(Char.IsNumber(e.KeyChar) || e.KeyChar == (char)Keys.Back))
                e.Handled = true;
        }
        #endregion EVENTOS TELA

        /// <summary>
        /// Controls created in InitializeComponent. The panels named pnlConsulta and pnlDados are
        /// the ones shown and hidden at runtime.
        /// </summary>
        private Label label3;
        private Button btnEnviarSamba;
        private TextBox txtQtdProduto;
        private Label label4;
        private Panel panel2;
        private Button btnConsultar;
        private TextBox txtBarra;
        private Label label2;
        private Label label5;
        private Label lblEstoque;
        private Label lblDescricao;
        private Panel panel5;
        private Button btnFechar;
        private Label lblUnidade;
        private Panel pnlDados;
        private TextBox txtQtdGondola;
        private Label label1;
        private Label label6;
        private Panel pnlConsulta;
        private Panel panel1;

        #endregion Metodos
    }
}
