/*
 * Walks the user through three stacked panels: the date panel is always shown, the group panel
 * only after a search succeeds, and the collection panel only after a group is stored. The search
 * and the send call Servicos on worker threads. Consultas.coletaPrecoConcorrentes carries the
 * fetched groups into cbGrupo, and later carries the stored collection out to the send. The field
 * data keeps the date of the last successful search, so that the store step records the date the
 * groups belong to, even if the picker was changed since.
 */
using EldaRa.Classes;
using EldaRa.Models;
using Valdenor.Dados.SQLite.Compact;
using Valdenor.Uteis.Compact;
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace EldaRa.Forms
{
    /// <summary>
    /// Competitor prices: the groups of a date are fetched, the chosen one is stored locally, its
    /// prices are edited by barcode and the stored group is sent. Worker threads touch controls
    /// only through Invoke.
    /// </summary>
    public class frmPrecoConcorrente : Form
    {
        private Panel pnlData;
        private Label label1;
        private DateTimePicker txtData;
        private Button btnBuscar;
        private Panel pnlGrupo;
        private Label label2;
        private ComboBox cbGrupo;
        private Button btnColetar;
        private Panel pnlColeta;
        private Label label3;
        private TextBox txtBarra;
        private Label label5;
        private ComboBox cbItem;
        private Label label4;
        private TextBox txtPreco;
        private Button btnEnviar;
        private Button btnFechar;
        /// <summary>The date whose groups are in Consultas.coletaPrecoConcorrentes.</summary>
        private DateTime data;

        private void InitializeComponent()
        {
            this.pnlData = new Panel();
            this.label1 = new Label();
            this.txtData = new DateTimePicker();
            this.btnBuscar = new Button();
            this.pnlGrupo = new Panel();
            this.label2 = new Label();
            this.cbGrupo = new ComboBox();
            this.btnColetar = new Button();
            this.pnlColeta = new Panel();
            this.label3 = new Label();
            this.txtBarra = new TextBox();
            this.label5 = new Label();
            this.cbItem = new ComboBox();
            this.label4 = new Label();
            this.txtPreco = new TextBox();
            this.btnEnviar = new Button();
            this.btnFechar = new Button();
            this.pnlData.SuspendLayout();
            this.pnlGrupo.SuspendLayout();
            this.pnlColeta.SuspendLayout();
            this.SuspendLayout();
            this.pnlData.Controls.Add(this.label1);
            this.pnlData.Controls.Add(this.txtData);
            this.pnlData.Controls.Add(this.btnBuscar);
            this.pnlData.Controls.Add(this.btnFechar);
            this.pnlData.Dock = DockStyle.Top;
            this.pnlData.Name = "pnlData";
            this.pnlData.Size = new Size(240, 108);
            TelaColeta.Rotulo(this.label1, "label1", "Data da pesquisa:", 5);
            this.txtData.CustomFormat = "dd/MM/yyyy";
            this.txtData.Format = DateTimePickerFormat.Custom;
            this.txtData.Location = new Point(17, 20);
            this.txtData.Name = "txtData";
            this.txtData.Size = new Size(192, 22);
            this.txtData.TabIndex = 0;
            this.txtData.KeyDown += new KeyEventHandler(this.txtData_KeyDown);
            TelaColeta.Botao(this.btnBuscar, "btnBuscar", "Buscar grupos", Color.FromArgb(37, 65, 133), 47, this.btnBuscar_Click);
            TelaColeta.Botao(this.btnFechar, "btnFechar", "Fechar", Color.FromArgb(81, 81, 83), 78, this.btnFechar_Click);
            this.pnlGrupo.Controls.Add(this.label2);
            this.pnlGrupo.Controls.Add(this.cbGrupo);
            this.pnlGrupo.Controls.Add(this.btnColetar);
            this.pnlGrupo.Dock = DockStyle.Top;
            this.pnlGrupo.Name = "pnlGrupo";
            this.pnlGrupo.Size = new Size(240, 78);
            TelaColeta.Rotulo(this.label2, "label2", "Grupo:", 3);
            this.cbGrupo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbGrupo.Location = new Point(17, 18);
            this.cbGrupo.Name = "cbGrupo";
            this.cbGrupo.Size = new Size(192, 22);
            this.cbGrupo.TabIndex = 1;
            this.cbGrupo.KeyDown += new KeyEventHandler(this.cbGrupo_KeyDown);
            TelaColeta.Botao(this.btnColetar, "btnColetar", "Coletar grupo", Color.FromArgb(37, 65, 133), 46, this.btnColetar_Click);
            this.pnlColeta.Controls.Add(this.label3);
            this.pnlColeta.Controls.Add(this.txtBarra);
            this.pnlColeta.Controls.Add(this.label5);
            this.pnlColeta.Controls.Add(this.cbItem);
            this.pnlColeta.Controls.Add(this.label4);
            this.pnlColeta.Controls.Add(this.txtPreco);
            this.pnlColeta.Controls.Add(this.btnEnviar);
            this.pnlColeta.Dock = DockStyle.Top;
            this.pnlColeta.Name = "pnlColeta";
            this.pnlColeta.Size = new Size(240, 162);
            TelaColeta.Rotulo(this.label3, "label3", "Código de barras:", 3);
            this.txtBarra.Location = new Point(17, 18);
            this.txtBarra.Name = "txtBarra";
            this.txtBarra.Size = new Size(192, 21);
            this.txtBarra.TabIndex = 2;
            this.txtBarra.KeyDown += new KeyEventHandler(this.txtBarra_KeyDown);
            TelaColeta.Rotulo(this.label5, "label5", "Concorrente:", 44);
            this.cbItem.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbItem.Location = new Point(17, 58);
            this.cbItem.Name = "cbItem";
            this.cbItem.Size = new Size(192, 22);
            this.cbItem.TabStop = false;
            TelaColeta.Rotulo(this.label4, "label4", "Novo preço:", 86);
            this.txtPreco.Location = new Point(17, 101);
            this.txtPreco.Name = "txtPreco";
            this.txtPreco.Size = new Size(192, 21);
            this.txtPreco.TabIndex = 3;
            this.txtPreco.KeyDown += new KeyEventHandler(this.txtPreco_KeyDown);
            TelaColeta.Botao(this.btnEnviar, "btnEnviar", "Enviar preços", Color.FromArgb(167, 28, 33), 130, this.btnEnviar_Click);
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(240, 380);
            this.ControlBox = false;
            this.AutoScroll = true;
            this.Controls.Add(this.pnlColeta);
            this.Controls.Add(this.pnlGrupo);
            this.Controls.Add(this.pnlData);
            this.Location = new Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "frmPrecoConcorrente";
            this.Text = "Preço de Concorrentes";
            this.WindowState = FormWindowState.Maximized;
            this.Load += new EventHandler(this.frmPrecoConcorrente_Load);
            this.pnlData.ResumeLayout(false);
            this.pnlGrupo.ResumeLayout(false);
            this.pnlColeta.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public frmPrecoConcorrente()
        {
            InitializeComponent();
        }

        private void frmPrecoConcorrente_Load(object sender, EventArgs e)
        {
            this.txtData.Value = DateTime.Today;
            // Only the date panel is usable until a search returns groups.
            this.pnlGrupo.Visible = this.pnlColeta.Visible = false;
        }

        private void btnBuscar_Click(object sender, EventArgs e)
        {
            // Both buttons stay disabled until the thread's Invoke runs, so no second search
            // starts and the form cannot be closed before the Invoke reaches it.
            this.pnlGrupo.Visible = this.pnlColeta.Visible = false;
            this.btnBuscar.Enabled = this.btnFechar.Enabled = false;
            this.btnBuscar.Text = "Buscando grupos..";
            // The date is read here on the UI thread, because the worker thread must not touch
            // txtData.
            DateTime dia = this.txtData.Value.Date;
            new Thread(() =>
            {
                // The route takes the date as yyyy-MM-dd.
                bool achou = Servicos.ObterPrecoConcorrentes(dia.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                Invoke(new EventHandler(delegate
                {
                    this.btnBuscar.Enabled = this.btnFechar.Enabled = true;
                    this.btnBuscar.Text = "Buscar grupos";
                    // On failure the buttons are restored but data and cbGrupo keep their earlier
                    // values, and the group panel stays hidden.
                    if (!achou) return;
                    this.data = dia;
                    // codConcorrentePrecos becomes SelectedValue, which btnColetar_Click casts to
                    // int.
                    this.cbGrupo.DataSource = Consultas.coletaPrecoConcorrentes.precosConcorrentes;
                    this.cbGrupo.DisplayMember = "descricao";
                    this.cbGrupo.ValueMember = "codConcorrentePrecos";
                    this.pnlGrupo.Visible = true;
                    this.cbGrupo.Focus();
                }));
            }).Start();
        }

        /// <summary>
        /// Stores the chosen group locally, replacing any group stored before.
        /// </summary>
        private void btnColetar_Click(object sender, EventArgs e)
        {
            // A group must be selected, since the cast to int needs a SelectedValue. The date is
            // stored as dd/MM/yyyy, unlike the yyyy-MM-dd used for the search.
            SQLite.GravarDadosConcorrentes((int)this.cbGrupo.SelectedValue, this.data.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
            // Dropping the old item list keeps a price from being written to an item of a group
            // that was replaced.
            this.cbItem.DataSource = null;
            this.txtBarra.Text = this.txtPreco.Text = string.Empty;
            this.pnlColeta.Visible = true;
            this.txtBarra.Focus();
        }

        /// <summary>
        /// Lists the stored items of the barcode as "competitor - price".
        /// </summary>
        private void MostrarItens(string barra)
        {
            using (Manipulador mpr = new Manipulador(SQLite.banco))
            {
                // printf('%.2f') always shows two decimals with a point, so a PRECO_VENDA of 4.5
                // is listed as the competitor name followed by " - R$ 4.50".
                mpr.Sql.Add("SELECT ID, NOMECONCORRENTE || ' - R$ ' || printf('%.2f', PRECO_VENDA) AS TEXTO FROM PRECO_CONCORRENTE_ITM WHERE BARRA = @barra");
                mpr.Sql.AddVarchar("@barra", barra);
                this.cbItem.DataSource = mpr.DataTable();
            }
            // ID is the key that txtPreco_KeyDown updates.
            this.cbItem.DisplayMember = "TEXTO";
            this.cbItem.ValueMember = "ID";
        }

        private void txtBarra_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter) return;
            // Only the digits are looked up, so a scan read as "789-1234" searches for "7891234".
            MostrarItens(Formatar.SomenteNumeros(this.txtBarra.Text));
            if (this.cbItem.Items.Count == 0)
            {
                MessageBox.Show("Produto não encontrado no grupo coletado.");
                // The text is selected, so the next scan replaces it.
                this.txtBarra.SelectAll();
                return;
            }
            this.txtPreco.Text = string.Empty;
            this.txtPreco.Focus();
        }

        /// <summary>
        /// Saves the new price (an en-US number) of the chosen item, shows it and goes back to the
        /// barcode.
        /// </summary>
        private void txtPreco_KeyDown(object sender, KeyEventArgs e)
        {
            // Without a listed item there is no row to update.
            if (e.KeyCode != Keys.Enter || this.cbItem.SelectedValue == null) return;
            double preco;
            if (!TelaColeta.LerNumero(this.txtPreco, "Preço inválido.", out preco)) return;
            using (Manipulador mpr = new Manipulador(SQLite.banco))
            {
                // Only the local row changes; nothing reaches the server until Enviar.
                mpr.Sql.Add("UPDATE PRECO_CONCORRENTE_ITM SET PRECO_VENDA = @preco WHERE ID = @id");
                mpr.Sql.AddNumeric("@preco", preco);
                mpr.Sql.AddNumeric("@id", this.cbItem.SelectedValue);
                mpr.Executar();
            }
            // The item list is queried again, so the combo shows the new price.
            MostrarItens(Formatar.SomenteNumeros(this.txtBarra.Text));
            this.txtPreco.Text = string.Empty;
            this.txtBarra.Focus();
            this.txtBarra.SelectAll();
        }

        private void btnEnviar_Click(object sender, EventArgs e)
        {
            // This reads back the stored group together with every price edited in it.
            ColetaPrecoConcorrentes coleta = SQLite.ObterColetaPrecoConcorrente();
            // Without a stored group SQLite has already shown why.
            if (coleta == null) return;
            // The send call takes no arguments, so the collection travels through this shared
            // field, which also replaces the groups cbGrupo was bound to.
            Consultas.coletaPrecoConcorrentes = coleta;
            frmAguarde frm = new frmAguarde();
            // The form is hidden until the thread's Invoke shows it again, so none of its buttons
            // can be used during the send.
            this.Hide();
            frm.Mostrar("Enviando Preços", "Enviando os preços de concorrentes..\nNão desconecte o acesso à internet ou feche a aplicação.");
            new Thread(() =>
            {
                Servicos.EditarPrecoConcorrente();
                Invoke(new EventHandler(delegate
                {
                    this.Show();
                    frm.Fechar();
                    // The reply replaced the fetched groups, so a group is chosen again only
                    // after a new search.
                    this.pnlGrupo.Visible = false;
                }));
            }).Start();
        }

        private void cbGrupo_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter on the combo stores the selected group, the same as the button; the handler
            // ignores sender and e, so nulls are passed.
            if (e.KeyCode == Keys.Enter) btnColetar_Click(null, null);
        }

        private void txtData_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter on the date starts the same search as Buscar grupos.
            if (e.KeyCode == Keys.Enter) btnBuscar_Click(null, null);
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
