namespace EldaRa.Forms
{
    partial class frmRecebMercOffline
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.btnEncerrar = new System.Windows.Forms.Button();
            this.btnFechar = new System.Windows.Forms.Button();
            this.pnlItem = new System.Windows.Forms.Panel();
            this.btnSalvarLocal = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.txtQtdEmb = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtQtd = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtBarra = new System.Windows.Forms.TextBox();
            this.pnlCapa = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.txtNumPedido = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtData = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.txtCNPJ = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtNumNota = new System.Windows.Forms.TextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnNovo = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.pnlItem.SuspendLayout();
            this.pnlCapa.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.pnlItem);
            this.panel1.Controls.Add(this.pnlCapa);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 418);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.btnEncerrar);
            this.panel3.Controls.Add(this.btnFechar);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(0, 347);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(240, 68);
            // 
            // btnEncerrar
            // 
            this.btnEncerrar.BackColor = System.Drawing.Color.FromArgb(167, 28, 33);
            this.btnEncerrar.Enabled = false;
            this.btnEncerrar.ForeColor = System.Drawing.Color.White;
            this.btnEncerrar.Location = new System.Drawing.Point(18, 3);
            this.btnEncerrar.Name = "btnEncerrar";
            this.btnEncerrar.Size = new System.Drawing.Size(190, 26);
            this.btnEncerrar.TabIndex = 27;
            this.btnEncerrar.Text = "Encerrar Lançamento";
            this.btnEncerrar.Click += new System.EventHandler(this.btnEncerrar_Click);
            // 
            // btnFechar
            // 
            this.btnFechar.BackColor = System.Drawing.Color.FromArgb(81, 81, 83);
            this.btnFechar.ForeColor = System.Drawing.Color.White;
            this.btnFechar.Location = new System.Drawing.Point(18, 35);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new System.Drawing.Size(190, 26);
            this.btnFechar.TabIndex = 26;
            this.btnFechar.Text = "Fechar";
            this.btnFechar.Click += new System.EventHandler(this.btnFechar_Click);
            // 
            // pnlItem
            // 
            this.pnlItem.Controls.Add(this.btnSalvarLocal);
            this.pnlItem.Controls.Add(this.label7);
            this.pnlItem.Controls.Add(this.txtQtdEmb);
            this.pnlItem.Controls.Add(this.label6);
            this.pnlItem.Controls.Add(this.txtQtd);
            this.pnlItem.Controls.Add(this.label5);
            this.pnlItem.Controls.Add(this.txtBarra);
            this.pnlItem.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlItem.Location = new System.Drawing.Point(0, 194);
            this.pnlItem.Name = "pnlItem";
            this.pnlItem.Size = new System.Drawing.Size(240, 153);
            this.pnlItem.Visible = false;
            // 
            // btnSalvarLocal
            // 
            this.btnSalvarLocal.BackColor = System.Drawing.Color.FromArgb(243, 202, 49);
            this.btnSalvarLocal.ForeColor = System.Drawing.Color.Black;
            this.btnSalvarLocal.Location = new System.Drawing.Point(18, 123);
            this.btnSalvarLocal.Name = "btnSalvarLocal";
            this.btnSalvarLocal.Size = new System.Drawing.Size(190, 26);
            this.btnSalvarLocal.TabIndex = 28;
            this.btnSalvarLocal.Text = "Salvar";
            this.btnSalvarLocal.Click += new System.EventHandler(this.btnSalvarLocal_Click);
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label7.Location = new System.Drawing.Point(18, 81);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(190, 12);
            this.label7.Text = "Quantidade de Embalagens:";
            // 
            // txtQtdEmb
            // 
            this.txtQtdEmb.Location = new System.Drawing.Point(18, 96);
            this.txtQtdEmb.Name = "txtQtdEmb";
            this.txtQtdEmb.Size = new System.Drawing.Size(190, 21);
            this.txtQtdEmb.TabIndex = 21;
            this.txtQtdEmb.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtQtdEmb_KeyDown);
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label6.Location = new System.Drawing.Point(18, 42);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(190, 12);
            this.label6.Text = "Quantidade:";
            // 
            // txtQtd
            // 
            this.txtQtd.Location = new System.Drawing.Point(18, 57);
            this.txtQtd.Name = "txtQtd";
            this.txtQtd.Size = new System.Drawing.Size(190, 21);
            this.txtQtd.TabIndex = 18;
            this.txtQtd.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtQtd_KeyDown);
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label5.Location = new System.Drawing.Point(18, 3);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(190, 12);
            this.label5.Text = "Código de barras:";
            // 
            // txtBarra
            // 
            this.txtBarra.Location = new System.Drawing.Point(18, 18);
            this.txtBarra.Name = "txtBarra";
            this.txtBarra.Size = new System.Drawing.Size(190, 21);
            this.txtBarra.TabIndex = 16;
            this.txtBarra.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtBarra_KeyDown);
            // 
            // pnlCapa
            // 
            this.pnlCapa.Controls.Add(this.label3);
            this.pnlCapa.Controls.Add(this.txtNumPedido);
            this.pnlCapa.Controls.Add(this.label4);
            this.pnlCapa.Controls.Add(this.txtData);
            this.pnlCapa.Controls.Add(this.label2);
            this.pnlCapa.Controls.Add(this.txtCNPJ);
            this.pnlCapa.Controls.Add(this.label1);
            this.pnlCapa.Controls.Add(this.txtNumNota);
            this.pnlCapa.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlCapa.Location = new System.Drawing.Point(0, 33);
            this.pnlCapa.Name = "pnlCapa";
            this.pnlCapa.Size = new System.Drawing.Size(240, 161);
            this.pnlCapa.Visible = false;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label3.Location = new System.Drawing.Point(18, 121);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(190, 12);
            this.label3.Text = "Número do pedido:";
            // 
            // txtNumPedido
            // 
            this.txtNumPedido.Location = new System.Drawing.Point(18, 136);
            this.txtNumPedido.Name = "txtNumPedido";
            this.txtNumPedido.Size = new System.Drawing.Size(190, 21);
            this.txtNumPedido.TabIndex = 25;
            this.txtNumPedido.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtNumPedido_KeyDown);
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label4.Location = new System.Drawing.Point(18, 81);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(190, 12);
            this.label4.Text = "Data da Nota Fiscal:";
            // 
            // txtData
            // 
            this.txtData.CustomFormat = "dd/MM/yyyy";
            this.txtData.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.txtData.Location = new System.Drawing.Point(18, 96);
            this.txtData.MinDate = new System.DateTime(2018, 6, 15, 0, 0, 0, 0);
            this.txtData.Name = "txtData";
            this.txtData.Size = new System.Drawing.Size(190, 22);
            this.txtData.TabIndex = 21;
            this.txtData.TabStop = false;
            this.txtData.Value = new System.DateTime(2018, 6, 15, 0, 0, 0, 0);
            this.txtData.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtData_KeyDown);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(18, 42);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(190, 12);
            this.label2.Text = "CNPJ do fornecedor:";
            // 
            // txtCNPJ
            // 
            this.txtCNPJ.Location = new System.Drawing.Point(18, 57);
            this.txtCNPJ.Name = "txtCNPJ";
            this.txtCNPJ.Size = new System.Drawing.Size(190, 21);
            this.txtCNPJ.TabIndex = 16;
            this.txtCNPJ.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtCNPJ_KeyDown);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(18, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(190, 12);
            this.label1.Text = "Número da Nota Fiscal:";
            // 
            // txtNumNota
            // 
            this.txtNumNota.Location = new System.Drawing.Point(18, 18);
            this.txtNumNota.Name = "txtNumNota";
            this.txtNumNota.Size = new System.Drawing.Size(190, 21);
            this.txtNumNota.TabIndex = 14;
            this.txtNumNota.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtNumNota_KeyDown);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btnNovo);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(240, 33);
            // 
            // btnNovo
            // 
            this.btnNovo.BackColor = System.Drawing.Color.FromArgb(37, 65, 133);
            this.btnNovo.ForeColor = System.Drawing.Color.White;
            this.btnNovo.Location = new System.Drawing.Point(18, 3);
            this.btnNovo.Name = "btnNovo";
            this.btnNovo.Size = new System.Drawing.Size(190, 26);
            this.btnNovo.TabIndex = 24;
            this.btnNovo.TabStop = false;
            this.btnNovo.Text = "Novo Recebimento";
            this.btnNovo.Click += new System.EventHandler(this.btnNovo_Click);
            // 
            // frmRecebMercOffline
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 418);
            this.Controls.Add(this.panel1);
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "frmRecebMercOffline";
            this.Text = "Recebimento de Mercadorias - Offline";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frmRecebMercOffline_Load);
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.pnlItem.ResumeLayout(false);
            this.pnlCapa.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnNovo;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel pnlCapa;
        private System.Windows.Forms.Panel pnlItem;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Button btnFechar;
        private System.Windows.Forms.Button btnEncerrar;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtQtdEmb;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtQtd;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtBarra;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtNumPedido;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.DateTimePicker txtData;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtCNPJ;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtNumNota;
        private System.Windows.Forms.Button btnSalvarLocal;
    }
}
