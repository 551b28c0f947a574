/*
 * A Windows Forms screen records one internal product movement: the user picks a date, cost center
 * and reason, types a barcode, looks the product up, enters a quantity and observation, and sends
 * a single Scrap wrapped in a ColetaScrap. Each network call (loading cost centers, product
 * lookup, sending) runs on a new background thread, and every control change it makes goes through
 * Invoke. The form shares state with other code through static Consultas fields: centroCusto is
 * bound to the cost-center combo, produto is read after a lookup, and scrap and coletaScrap hold
 * what is sent. Sending depends on a prior successful lookup, because it reads Consultas.produto.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EldaRa.Models;
using EldaRa.Classes;
using System.Threading;
using Valdenor.Uteis.Compact;
using System.Globalization;

namespace EldaRa.Forms {
/// <summary> 
/// Movimentação Interna de Produtos - MIP
/// </summary> 
    public class frmMIP:Form {
        private IContainer components;
        private Panel panel1;
        private Label label3;
        private TextBox txtObservacao;
        private Label label7;
        private TextBox txtQtdFormaVenda;
        private System.Windows.Forms.Button btnFechar;
        private Panel pnlConsulta;
        private Panel panel;
        private Panel pnlDados;
        private Label label6;
        private System.Windows.Forms.Button btnEnviarSamba;
        private TextBox txtQtd;
        private Label lblUnidade;
        private Label lblDescricao;
        private Label lblEstoqueTotal;
        private Panel panel2;
        private Button btnConsultar;
        private Label label4;
        private ComboBox cbCCusto;
        private Label label1;
        private ComboBox cbMotivo;
        private Label label2;
        private TextBox txtBarra;
        private Label label5;
        private System.Windows.Forms.Label label9;
        private Label lblEstoqueDeposito;
        private Label lblEstoqueGondola;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label8;
        private DateTimePicker txtData;

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null))
                this.components.Dispose();

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// The four inner panels all dock Top, and WinForms stacks docked controls in reverse order
        /// of addition, so panel2 (filters) is on top, followed by pnlConsulta, pnlDados and the
        /// close-button panel; their Location values 0, 202, 359 and 518 match that stacking.
        /// </summary>
        private void InitializeComponent() {
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel = new System.Windows.Forms.Panel();
            this.btnFechar = new System.Windows.Forms.Button();
            this.pnlDados = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.btnEnviarSamba = new System.Windows.Forms.Button();
            this.txtQtdFormaVenda = new System.Windows.Forms.TextBox();
            this.txtQtd = new System.Windows.Forms.TextBox();
            this.txtObservacao = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.pnlConsulta = new System.Windows.Forms.Panel();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.lblEstoqueDeposito = new System.Windows.Forms.Label();
            this.lblEstoqueGondola = new System.Windows.Forms.Label();
            this.lblUnidade = new System.Windows.Forms.Label();
            this.lblDescricao = new System.Windows.Forms.Label();
            this.lblEstoqueTotal = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.txtData = new System.Windows.Forms.DateTimePicker();
            this.btnConsultar = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.cbCCusto = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbMotivo = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtBarra = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();

            this.panel1.SuspendLayout();
            this.panel.SuspendLayout();
            this.pnlDados.SuspendLayout();
            this.pnlConsulta.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.panel);
            this.panel1.Controls.Add(this.pnlDados);
            this.panel1.Controls.Add(this.pnlConsulta);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(236, 559);
            // 
            // panel
            // 
            this.panel.Controls.Add(this.btnFechar);
            this.panel.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel.Location = new System.Drawing.Point(0, 518);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(223, 47);
            // 
            // btnFechar
            // 
            this.btnFechar.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(81)), ((System.Byte)(81)), ((System.Byte)(83)));
            this.btnFechar.ForeColor = System.Drawing.Color.White;
            this.btnFechar.Location = new System.Drawing.Point(17, 4);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new System.Drawing.Size(190, 31);
            this.btnFechar.TabIndex = 84;
            this.btnFechar.Text = "Fechar";
            this.btnFechar.Click += new System.EventHandler(this.btnFechar_Click);
            // 
            // pnlDados
            // 
            this.pnlDados.Controls.Add(this.label6);
            this.pnlDados.Controls.Add(this.btnEnviarSamba);
            this.pnlDados.Controls.Add(this.txtQtdFormaVenda);
            this.pnlDados.Controls.Add(this.txtQtd);
            this.pnlDados.Controls.Add(this.txtObservacao);
            this.pnlDados.Controls.Add(this.label3);
            this.pnlDados.Controls.Add(this.label7);
            this.pnlDados.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlDados.Location = new System.Drawing.Point(0, 359);
            this.pnlDados.Name = "pnlDados";
            this.pnlDados.Size = new System.Drawing.Size(223, 159);
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label6.Location = new System.Drawing.Point(17, 3);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(190, 12);
            this.label6.Text = "Quantidade:";
            // 
            // btnEnviarSamba
            // 
            this.btnEnviarSamba.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(167)), ((System.Byte)(28)), ((System.Byte)(33)));
            this.btnEnviarSamba.ForeColor = System.Drawing.Color.White;
            this.btnEnviarSamba.Location = new System.Drawing.Point(17, 123);
            this.btnEnviarSamba.Name = "btnEnviarSamba";
            this.btnEnviarSamba.Size = new System.Drawing.Size(190, 31);
            this.btnEnviarSamba.TabIndex = 30;
            this.btnEnviarSamba.TabStop = false;
            this.btnEnviarSamba.Text = "Enviar para o Samb@Net";
            this.btnEnviarSamba.Click += new System.EventHandler(this.btnEnviarSamba_Click);
            // 
            // txtQtdFormaVenda
            // 
            this.txtQtdFormaVenda.BackColor = System.Drawing.Color.BlanchedAlmond;
            this.txtQtdFormaVenda.Location = new System.Drawing.Point(17, 57);
            this.txtQtdFormaVenda.Name = "txtQtdFormaVenda";
            this.txtQtdFormaVenda.ReadOnly = true;
            this.txtQtdFormaVenda.Size = new System.Drawing.Size(190, 21);
            this.txtQtdFormaVenda.TabIndex = 77;
            this.txtQtdFormaVenda.TabStop = false;
            // 
            // txtQtd
            // 
            this.txtQtd.Location = new System.Drawing.Point(17, 18);
            this.txtQtd.Name = "txtQtd";
            this.txtQtd.Size = new System.Drawing.Size(190, 21);
            this.txtQtd.TabIndex = 5;
            this.txtQtd.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtQtd_KeyDown);
            // 
            // txtObservacao
            // 
            this.txtObservacao.Location = new System.Drawing.Point(17, 96);
            this.txtObservacao.Name = "txtObservacao";
            this.txtObservacao.Size = new System.Drawing.Size(190, 21);
            this.txtObservacao.TabIndex = 81;
            this.txtObservacao.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtObservacao_KeyDown);
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label3.Location = new System.Drawing.Point(17, 81);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(190, 12);
            this.label3.Text = "Observação:";
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label7.Location = new System.Drawing.Point(17, 42);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(190, 12);
            this.label7.Text = "Quantidade da forma de venda:";
            // 
            // pnlConsulta
            // 
            this.pnlConsulta.Controls.Add(this.label11);
            this.pnlConsulta.Controls.Add(this.label10);
            this.pnlConsulta.Controls.Add(this.label13);
            this.pnlConsulta.Controls.Add(this.label8);
            this.pnlConsulta.Controls.Add(this.label9);
            this.pnlConsulta.Controls.Add(this.lblEstoqueDeposito);
            this.pnlConsulta.Controls.Add(this.lblEstoqueGondola);
            this.pnlConsulta.Controls.Add(this.lblUnidade);
            this.pnlConsulta.Controls.Add(this.lblDescricao);
            this.pnlConsulta.Controls.Add(this.lblEstoqueTotal);
            this.pnlConsulta.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlConsulta.Location = new System.Drawing.Point(0, 202);
            this.pnlConsulta.Name = "pnlConsulta";
            this.pnlConsulta.Size = new System.Drawing.Size(223, 157);
            // 
            // label11
            // 
            this.label11.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label11.Location = new System.Drawing.Point(17, 125);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(190, 12);
            this.label11.Text = "Unidade:";
            // 
            // label10
            // 
            this.label10.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label10.Location = new System.Drawing.Point(17, 97);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(190, 12);
            this.label10.Text = "Estoque total:";
            // 
            // label13
            // 
            this.label13.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label13.Location = new System.Drawing.Point(17, 69);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(190, 12);
            this.label13.Text = "Estoque do depósito:";
            // 
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label8.Location = new System.Drawing.Point(17, 41);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(190, 12);
            this.label8.Text = "Estoque da gôndola:";
            // 
            // label9
            // 
            this.label9.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label9.Location = new System.Drawing.Point(17, 3);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(190, 12);
            this.label9.Text = "Descrição:";
            // 
            // lblEstoqueDeposito
            // 
            this.lblEstoqueDeposito.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblEstoqueDeposito.Location = new System.Drawing.Point(17, 81);
            this.lblEstoqueDeposito.Name = "lblEstoqueDeposito";
            this.lblEstoqueDeposito.Size = new System.Drawing.Size(190, 16);
            this.lblEstoqueDeposito.Text = "//estoque do produto";
            // 
            // lblEstoqueGondola
            // 
            this.lblEstoqueGondola.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblEstoqueGondola.Location = new System.Drawing.Point(17, 53);
            this.lblEstoqueGondola.Name = "lblEstoqueGondola";
            this.lblEstoqueGondola.Size = new System.Drawing.Size(190, 16);
            this.lblEstoqueGondola.Text = "//estoque do produto";
            // 
            // lblUnidade
            // 
            this.lblUnidade.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblUnidade.Location = new System.Drawing.Point(17, 137);
            this.lblUnidade.Name = "lblUnidade";
            this.lblUnidade.Size = new System.Drawing.Size(190, 16);
            this.lblUnidade.Text = "//unidade do produto";
            // 
            // lblDescricao
            // 
            this.lblDescricao.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblDescricao.Location = new System.Drawing.Point(17, 15);
            this.lblDescricao.Name = "lblDescricao";
            this.lblDescricao.Size = new System.Drawing.Size(190, 26);
            this.lblDescricao.Text = "//descrição do produto com duas linhas para preenchimento";
            // 
            // lblEstoqueTotal
            // 
            this.lblEstoqueTotal.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblEstoqueTotal.Location = new System.Drawing.Point(17, 109);
            this.lblEstoqueTotal.Name = "lblEstoqueTotal";
            this.lblEstoqueTotal.Size = new System.Drawing.Size(190, 16);
            this.lblEstoqueTotal.Text = "//estoque do produto";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.txtData);
            this.panel2.Controls.Add(this.btnConsultar);
            this.panel2.Controls.Add(this.label4);
            this.panel2.Controls.Add(this.cbCCusto);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.cbMotivo);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.txtBarra);
            this.panel2.Controls.Add(this.label5);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(223, 202);
            // 
            // txtData
            // 
            this.txtData.CustomFormat = "dd/MM/yyyy";
            this.txtData.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.txtData.Location = new System.Drawing.Point(17, 20);
            this.txtData.Name = "txtData";
            this.txtData.Size = new System.Drawing.Size(190, 22);
            this.txtData.TabIndex = 88;
            // 
            // btnConsultar
            // 
            this.btnConsultar.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(37)), ((System.Byte)(65)), ((System.Byte)(133)));
            this.btnConsultar.ForeColor = System.Drawing.Color.White;
            this.btnConsultar.Location = new System.Drawing.Point(17, 167);
            this.btnConsultar.Name = "btnConsultar";
            this.btnConsultar.Size = new System.Drawing.Size(190, 31);
            this.btnConsultar.TabIndex = 83;
            this.btnConsultar.TabStop = false;
            this.btnConsultar.Text = "Consultar";
            this.btnConsultar.Click += new System.EventHandler(this.btnConsultar_Click);
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label4.Location = new System.Drawing.Point(17, 5);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(190, 12);
            this.label4.Text = "Data:";
            // 
            // cbCCusto
            // 
            this.cbCCusto.Location = new System.Drawing.Point(17, 60);
            this.cbCCusto.Name = "cbCCusto";
            this.cbCCusto.Size = new System.Drawing.Size(190, 22);
            this.cbCCusto.TabIndex = 65;
            this.cbCCusto.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cbCCusto_KeyDown);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(17, 45);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(190, 12);
            this.label1.Text = "Centro de custo:";
            // 
            // cbMotivo
            // 
            this.cbMotivo.Items.Add("1 - Lixo / Perda");
            this.cbMotivo.Items.Add("2 - Uso Interno");
            this.cbMotivo.Items.Add("3 - Produção Interna");
            this.cbMotivo.Items.Add("4 - Lanches / Refeição");
            this.cbMotivo.Items.Add("5 - Doações / Brinde");
            this.cbMotivo.Items.Add("6 - Degustação");
            this.cbMotivo.Items.Add("7 - Roubo");
            this.cbMotivo.Location = new System.Drawing.Point(17, 100);
            this.cbMotivo.Name = "cbMotivo";
            this.cbMotivo.Size = new System.Drawing.Size(190, 22);
            this.cbMotivo.TabIndex = 69;
            this.cbMotivo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cbMotivo_KeyDown);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(16, 85);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(191, 12);
            this.label2.Text = "Motivo:";
            // 
            // txtBarra
            // 
            this.txtBarra.Location = new System.Drawing.Point(17, 140);
            this.txtBarra.Name = "txtBarra";
            this.txtBarra.Size = new System.Drawing.Size(190, 21);
            this.txtBarra.TabIndex = 72;
            this.txtBarra.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtBarra_KeyDown);
            this.txtBarra.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtBarra_KeyPress);
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label5.Location = new System.Drawing.Point(17, 125);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(190, 12);
            this.label5.Text = "Código de barras:";
            // 
            // frmMIP
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(236, 559);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "frmMIP";
            this.Text = "Movimentação Interna de Produtos - MIP";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frmMIP_Load);


            this.panel1.ResumeLayout(false);
            this.panel.ResumeLayout(false);
            this.pnlDados.ResumeLayout(false);
            this.pnlConsulta.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
        #region Métodos de eventos
        public frmMIP() {

            InitializeComponent();
        }

        /// <summary>
        /// Both result panels stay hidden until a lookup succeeds, so only the filter fields are
        /// visible at first.
        /// </summary>
        private void frmMIP_Load(object sender, EventArgs e) {
            this.txtData.Value = DateTime.Now;
            this.pnlConsulta.Visible = this.pnlDados.Visible = false;
            ObterCentroCusto();
        }

        private void btnFechar_Click(object sender, EventArgs e) {
            this.Close();
        }

        /// <summary>
        /// The try/catch only covers creating and starting the thread; an exception thrown inside
        /// the lambda is raised on the worker thread and is not caught here.
        /// </summary>
        private void ObterCentroCusto() {
            try {
                frmAguarde frm = new frmAguarde();
                Thread t = new Thread(() => {
                    SetLoadingCCusto(true, frm);
                    Servicos.ObterCentroCusto();
                    SetLoadingCCusto(false, frm);
                });
                t.Start();
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Runs on the worker thread, so each branch marshals to the UI thread with Invoke. The
        /// form is hidden while the wait form is shown, and the combo is bound to
        /// Consultas.centroCusto only after the service call returns, with descricao shown and
        /// codCCusto used as SelectedValue.
        /// </summary>
        private void SetLoadingCCusto(bool displayLoader, frmAguarde frm) {
            if (displayLoader) {
                this.Invoke(new EventHandler(delegate {
                    this.Hide();
                    frm.Mostrar("Obtendo Centros de Custo",
                                "Obtendo centros de custo..\n" +
                                "Não desconecte o acesso à internet ou feche a aplicação.");
                }));
            } else {
                this.Invoke(new EventHandler(delegate {
                    this.Show();
                    frm.Fechar();
                    this.cbCCusto.DataSource = Consultas.centroCusto;
                    this.cbCCusto.DisplayMember = "descricao";
                    this.cbCCusto.ValueMember = "codCCusto";
                }));
            }
        }

        private void txtData_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter) {
                cbCCusto.Focus();
                cbCCusto.SelectAll();
            }
        }
        /// <summary>
        /// Enter moves focus forward through the filters: cost center to reason to barcode; Enter
        /// in the barcode then runs the lookup.
        /// </summary>
        private void cbCCusto_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter) {
                cbMotivo.Focus();
                cbMotivo.SelectAll();
            }
        }
        private void cbMotivo_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter) {
                txtBarra.Focus();
                txtBarra.SelectAll();
            }
        }

        private void txtBarra_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter) {
                this.btnConsultar_Click(null, null);
            }
        }

        /// <summary>
        /// Only digit characters and Backspace reach the barcode box; every other key press is
        /// marked handled and dropped.
        /// </summary>
        private void txtBarra_KeyPress(object sender, KeyPressEventArgs e) {
            // Ignora tudo que não seja numérico
            e.Handled = !(char.IsNumber(e.KeyChar)
                   | e.KeyChar == (char)System.Windows.Forms.Keys.Back);
        }

        /// <summary>
        /// The previous result is cleared before validation, so an invalid barcode also leaves both
        /// panels hidden. The barcode text is copied into a local before the thread starts, so the
        /// worker never reads the TextBox.
        /// </summary>
        private void btnConsultar_Click(object sender, EventArgs e) {
            LimparConsulta();
            LimparDados();
            if (EncontrarErrosBarra() == false) {
                string barra = txtBarra.Text;
                // The order matters: SetLoadingConsulta(false) calls EnableCampos(true), which
                // re-enables txtBarra and btnConsultar, so MostrarDados must run after it to lock
                // them again. A product found with CodProd 0 shows its stock panel but not the
                // quantity panel.
                ThreadStart t = delegate {
                    SetLoadingConsulta(true);
                    bool encontrado = Servicos.ObterDadosProduto(Formatar.SomenteNumeros(barra));
                    if (encontrado)
                        MostrarConsulta();
                    SetLoadingConsulta(false);
                    if (encontrado && Consultas.produto.CodProd > 0)
                        MostrarDados();
                };
                try {
                    new Thread(t).Start();
                } catch (Exception ex) {
                    MessageBox.Show(ex.Message);
                }
            }
        }


        #endregion

        #region Métodos para consulta de dados

        /// <summary>
        /// Limpa os dados populados no frame na consulta de MIP.
        /// </summary>
        private void LimparConsulta() {
            // Invoke is used even though this also runs on the UI thread; there it executes the
            // delegate synchronously.
            this.Invoke(new EventHandler(delegate {
                this.pnlConsulta.Visible = false;
                this.lblDescricao.Text = string.Empty;
                this.lblEstoqueGondola.Text = string.Empty;
                this.lblEstoqueDeposito.Text = string.Empty;
                this.lblEstoqueTotal.Text = string.Empty;
                this.lblUnidade.Text = string.Empty;
            }));
        }

        /// <summary>
        /// Limpa os dados populados no frame relacionados a coleta antes da MIP.
        /// </summary>
        private void LimparDados() {
            // Besides clearing the entry fields, re-enables the barcode box and puts the cursor
            // there, undoing the lock that MostrarDados applies.
            this.Invoke(new EventHandler(delegate {
                this.pnlDados.Visible = false;
                this.txtQtd.Text = string.Empty;
                this.txtQtdFormaVenda.Text = string.Empty;
                this.txtObservacao.Text = string.Empty;
                this.txtBarra.Enabled = true;
                this.txtBarra.SelectAll();
                this.txtBarra.Focus();
            }));
        }

        /// <summary>
        /// Localiza erros no campo da barra.
        /// </summary>
        private bool EncontrarErrosBarra() {
            // The check fails when Formatar.SomenteNumeros returns null or empty for the barcode
            // text, for example on an empty field. The box is reset to the normal window color
            // first, so a previous highlight disappears once the input is accepted.
            bool erro = false;
            this.txtBarra.BackColor = System.Drawing.SystemColors.Window;

            if (string.IsNullOrEmpty(Formatar.SomenteNumeros(txtBarra.Text))) {
                this.txtBarra.BackColor = System.Drawing.Color.BlanchedAlmond;
                erro = true;
                MessageBox.Show("Tamanho do código de barras inválido");
            }

            return erro;
        }
        /// <summary>
        /// Called from the worker thread around the product lookup; while the lookup runs, every
        /// input and button is disabled and the button caption changes.
        /// </summary>
        private void SetLoadingConsulta(bool displayLoader) {
            if (displayLoader) {
                this.Invoke(new EventHandler(delegate {
                    this.EnableCampos(false);
                    this.btnConsultar.Text = "Consultando..";
                }));
            } else {
                this.Invoke(new EventHandler(delegate {
                    this.EnableCampos(true);
                    this.btnConsultar.Text = "Consultar";
                }));
            }

        }
        /// <summary>
        /// One switch for all buttons and inputs, including Fechar, so the form cannot be closed or
        /// edited during a lookup.
        /// </summary>
        private void EnableCampos(bool enable) {
            btnConsultar.Enabled =
            btnEnviarSamba.Enabled =
            btnFechar.Enabled = enable;

            txtData.Enabled =
            cbCCusto.Enabled =
            cbMotivo.Enabled =
            txtBarra.Enabled =
            txtQtd.Enabled =
            txtObservacao.Enabled = enable;
        }
        /// <summary>
        /// Fills the stock labels through Formatar.Dinheiro. It also sets txtQtdFormaVenda even
        /// though pnlDados stays hidden until MostrarDados runs.
        /// </summary>
        private void MostrarConsulta() {
            this.Invoke(new EventHandler(delegate {
                this.pnlConsulta.Visible = true;
                this.lblDescricao.Text = Consultas.produto.Descricao;
                this.lblEstoqueGondola.Text = Formatar.Dinheiro(Tratar.String(Consultas.produto.EstoqueGondola), 3, false);
                this.lblEstoqueDeposito.Text = Formatar.Dinheiro(Tratar.String(Consultas.produto.EstoqueDeposito), 3, false);
                this.lblEstoqueTotal.Text = Formatar.Dinheiro(Tratar.String(Consultas.produto.EstoqueTotal), 3, false);
                this.lblUnidade.Text = Consultas.produto.Unidade;
                this.txtQtdFormaVenda.Text = Tratar.String(Consultas.produto.QtdFormaVenda);
            }));
        }
        /// <summary>
        /// Disables the barcode and lookup button so the looked-up product cannot change before
        /// sending; they are enabled again by LimparDados or after a send.
        /// </summary>
        private void MostrarDados() {
            this.Invoke(new EventHandler(delegate {
                this.pnlDados.Visible = true;
                this.txtBarra.Enabled = false;
                this.btnConsultar.Enabled = false;
                this.txtQtd.Text = "";

                // Places the caret at the end of the empty quantity box before giving it focus.
                txtQtd.Select(txtQtd.TextLength + 1, 0);
                txtQtd.SelectedText = "";
                txtQtd.ScrollToCaret();
                txtQtd.Focus();
            }));
        }

        private void txtQtd_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter) {
                this.txtObservacao.Focus();
                this.txtObservacao.SelectAll();
            }
        }

        /// <summary>
        /// Enter in the observation box sends directly, the same as clicking the send button.
        /// </summary>
        private void txtObservacao_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter) {
                this.btnEnviarSamba_Click(null, null);
            }
        }
        #endregion

        #region Métodos de controle --> Envio dos dados p/ web Service
        /// <summary>
        /// Every missing field is reported with a single generic warning; the specific fields are
        /// marked by EncontrarErrosEnvioCampos.
        /// </summary>
        private void btnEnviarSamba_Click(object sender, EventArgs e) {
            if (EncontrarErrosEnvioCampos()) {
                MessageBox.Show("Todos os campos devem ser preenchidos corretamente." +
                                "\nTente novamente.", "ALERTA !",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                MessageBoxDefaultButton.Button1);
            } else {
                try {
                    CultureInfo ci = new CultureInfo("pt-BR");
                    // codMotivo is derived from the combo position: index 0, "1 - Lixo / Perda",
                    // gives 1, and index 6, "7 - Roubo", gives 7, so the item order must match the
                    // codes. The date is parsed with pt-BR from the picker text, which uses the
                    // dd/MM/yyyy format. Product prices and sale-unit quantity come from
                    // Consultas.produto and are converted with pt-BR and a default of 0.
                    Consultas.scrap = new Scrap() {
                        barra = this.txtBarra.Text,
                        codCCusto = this.cbCCusto.SelectedValue.ToString(),
                        codFormaVenda = Consultas.produto.CodFormaVenda,
                        codMotivo = cbMotivo.SelectedIndex + 1,
                        codProd = Consultas.produto.CodProd,
                        dtScrap = DateTime.Parse(this.txtData.Text, ci),
                        observacao = this.txtObservacao.Text,
                        precoCust = Tratar.Double(Consultas.produto.PrecoCusto, 0, ci),
                        precoUnit = Tratar.Double(Consultas.produto.PrecoVenda, 0, ci),
                        qtd = Tratar.Double(this.txtQtd.Text),
                        qtdFormaVenda = Tratar.Double(Consultas.produto.QtdFormaVenda, 0, ci)
                    };
                    // The collection always holds exactly this one record.
                    List<Scrap> l = new List<Scrap>();
                    l.Add(Consultas.scrap);
                    Consultas.coletaScrap = new ColetaScrap() {
                        scrap = l
                    };
                    // The send runs on its own thread; SetLoadingEnvio shows the wait form before
                    // the service call and restores the form after it.
                    frmAguarde frm = new frmAguarde();
                    Thread t = new Thread(() => {
                        SetLoadingEnvio(true, frm);
                        Servicos.EnviarScrap();
                        SetLoadingEnvio(false, frm);
                    });
                    t.Start();
                } catch (Exception ex) {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Localiza erros de preenchimento dos campos antes do envio dos dados.
        /// </summary>
        private bool EncontrarErrosEnvioCampos() {
            // All highlights are reset first, then every field is checked without stopping at the
            // first failure, so all missing fields are marked in one pass. The observation field
            // is optional.
            this.cbCCusto.BackColor = this.cbMotivo.BackColor =
            this.txtBarra.BackColor = this.txtQtd.BackColor = System.Drawing.SystemColors.Window;

            bool erro = false;

            if (this.cbCCusto.SelectedIndex < 0) {
                this.cbCCusto.BackColor = System.Drawing.Color.LightSalmon;
                erro = true;
            }
            if (this.cbMotivo.SelectedIndex < 0) {
                this.cbMotivo.BackColor = System.Drawing.Color.LightSalmon;
                erro = true;
            }
            if (string.IsNullOrEmpty(this.txtBarra.Text)) {
                this.txtBarra.BackColor = System.Drawing.Color.LightSalmon;
                erro = true;
            }
            if (string.IsNullOrEmpty(this.txtQtd.Text)) {
                this.txtQtd.BackColor = System.Drawing.Color.LightSalmon;
                erro = true;
            }
            return erro;
        }

        /// <summary>
        /// After sending, both panels are hidden and the send button stays disabled until the next
        /// lookup's EnableCampos(true). The quantity and observation texts are not cleared here;
        /// LimparDados clears them at the next lookup.
        /// </summary>
        private void SetLoadingEnvio(bool displayLoader, frmAguarde frm) {
            if (displayLoader) {
                this.Invoke(new EventHandler(delegate {
                    this.Hide();
                    frm.Mostrar("Enviando MIP",
                                "Enviando a coleta de Movimentação Interna de Produto..\n" +
                                "Não desconecte o acesso à internet ou feche a aplicação.");
                }));
            } else {
                this.Invoke(new EventHandler(delegate {
                    this.Show();
                    frm.Fechar();
                    //Limpar os campos do frame de consulta
                    this.pnlConsulta.Visible = false;
                    this.pnlDados.Visible = false;
                    this.btnEnviarSamba.Enabled = false;
                    this.txtBarra.Enabled = true;
                    this.btnConsultar.Enabled = true;
                }));
            }
        }
        #endregion


    }
}
