/*
 * Records a goods receipt offline in the local SQLite database and exports it as a comma-separated
 * text file. btnNovo_Click starts a receipt and gets codReceb. Enter-key handlers then move focus
 * through note number, CNPJ, date and order number. On the order number, SalvarCapaLocal inserts
 * or reuses the header row and sets codNF, and the item panel opens. Each barcode, quantity and
 * package count is then saved under codNF by SalvarItemLocal. btnEncerrar_Click writes the file
 * through SalvarTXT and resets the form, so items can only be saved after a header has set codNF.
 */
using System;
using System.Windows.Forms;
using EldaRa.Classes;
using System.Globalization;
using Valdenor.Dados.SQLite.Compact;
using Valdenor.Uteis.Compact;
using System.Data;
using System.IO;
using System.Reflection;

namespace EldaRa.Forms
{
    public partial class frmRecebMercOffline : Form
    {
        public frmRecebMercOffline()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static, so it is shared by every instance of the form and keeps its value after the form
        /// closes. It is set in btnNovo_Click and written into each header row; btnEncerrar_Click
        /// and SalvarTXT filter by it to find this receipt's rows.
        /// </summary>
        private static int codReceb;
        /// <summary>
        /// Key of the current header row, set by SalvarCapaLocal and used as the foreign key of
        /// every item that SalvarItemLocal inserts. Until a header is saved it holds whatever value
        /// it last had, starting at 0.
        /// </summary>
        private static int codNF;

        #region Botões

        private void btnFechar_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region   Campos Capas

        private void txtNumNota_KeyDown(object sender, KeyEventArgs e)
        {
            // In WinForms, Keys.Enter and Keys.Return have the same value, so either test matches
            // the same key press.
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                try
                {
                    CultureInfo enUS = new CultureInfo("en-US");
                    // The parsed value is discarded; the call only checks that the text is
                    // numeric. For example, "12A" throws, and the catch clears the box.
                    Convert.ToDouble(txtNumNota.Text, enUS);

                    if (txtNumNota.Text == string.Empty)
                    {
                        MessageBox.Show("Digite o número da Nota.", " ALERTA !", MessageBoxButtons.OK,
                            MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        txtNumNota.Focus();
                        txtNumNota.SelectAll();
                    }
                    else
                    {
                        // The CNPJ box is enabled only once a note number passes the check, so the
                        // header is filled in order.
                        txtCNPJ.Enabled = true;
                        txtCNPJ.Focus();
                        txtCNPJ.SelectAll();
                    }
                }
                catch
                {
                    MessageBox.Show("Numero da nota Inválido.", " ERRO !", MessageBoxButtons.OK,
                        MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    txtNumNota.Text = string.Empty;
                    txtNumNota.Focus();
                }
            }
        }

        private void txtCNPJ_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                // Only the length is checked. Eleven or fourteen characters pass, so a punctuated
                // entry such as "12.345.678/0001-90" (18 characters) is rejected and only bare
                // digits fit.
                if (txtCNPJ.Text.Length != 11 && txtCNPJ.Text.Length != 14)
                {
                    MessageBox.Show("CNPJ ou CPF do fornecedor inválido.",
                        "ERRO !", MessageBoxButtons.OK,
                        MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    txtCNPJ.Focus();
                    txtCNPJ.SelectAll();
                }
                else
                {
                    if (txtCNPJ.Text == string.Empty)
                    {
                        MessageBox.Show("Digite o CNPJ do Fornecedor.", " ALERTA !", MessageBoxButtons.OK,
                            MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        txtCNPJ.Focus();
                        txtCNPJ.SelectAll();
                    }
                    else
                    {
                        // Moving to the date picker; its own Enter handler unlocks the order
                        // number.
                        txtData.Focus();
                    }
                }
            }
        }

        private void txtData_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                // The order number box is enabled here rather than at start, following the same
                // step-by-step order as the other header fields.
                txtNumPedido.Enabled = true;
                txtNumPedido.Focus();
                txtNumPedido.SelectAll();
            }
        }

        private void txtNumPedido_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                if (txtNumPedido.Text == string.Empty)
                {
                    MessageBox.Show("Digite o número do Pedido.", " ALERTA !", MessageBoxButtons.OK,
                        MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    txtNumPedido.Focus();
                    txtNumPedido.SelectAll();
                }
                else
                {
                    try
                    {
                        // The header must be saved before the item panel opens. If the save
                        // throws, the panel stays hidden and the header fields stay editable.
                        SalvarCapaLocal();

                        pnlItem.Visible = true;
                        // Locking the header fields keeps the screen matching the header row that
                        // codNF now points to.
                        txtNumNota.Enabled = txtCNPJ.Enabled = txtData.Enabled = txtNumPedido.Enabled = false;

                        txtBarra.Focus();
                        txtBarra.SelectAll();
                    }
                    catch (Exception x)
                    {
                        MessageBox.Show("Ouve um erro inesperado, verifique os detalhes para resolução do problema." + "\n" + x.Message);
                    }
                }
            }
        }

        #endregion

        #region Campos Itens

        private void txtBarra_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                string barcode = txtBarra.Text;
                // Over 20 characters is rejected. Otherwise a non-empty code moves on to quantity.
                if (barcode.Length > 20)
                {
                    MessageBox.Show("Tamanho do Código de barras inválido", "Atenção", MessageBoxButtons.OK,
                                    MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

                    txtBarra.SelectAll();
                    txtBarra.Focus();
                }
                else if (txtBarra.Text == string.Empty)
                {
                    MessageBox.Show("Digite o código de barras.", " ALERTA !", MessageBoxButtons.OK,
                        MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    txtBarra.Focus();
                    txtBarra.SelectAll();
                }
                else
                {
                    txtQtd.Enabled = true;
                    // Presetting "1" means a single unit needs only Enter to accept it.
                    txtQtd.Text = "1";
                    txtQtd.Focus();
                    txtQtd.SelectAll();
                }
            }
        }

        private void txtQtd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                try
                {
                    CultureInfo enUS = new CultureInfo("en-US");
                    // Same numeric check as the note number: the value is thrown away, and any
                    // text that cannot be parsed reaches the catch.
                    Convert.ToDouble(txtQtd.Text, enUS);

                    txtQtdEmb.Enabled = true;
                    // The package count is also preset to "1", so scanning one unit and pressing
                    // Enter twice saves the item.
                    txtQtdEmb.Text = "1";
                    txtQtdEmb.Focus();
                    txtQtdEmb.SelectAll();
                }
                catch
                {
                    MessageBox.Show("Valor de Quantidade Inválido.", " ERRO !", MessageBoxButtons.OK,
                        MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    txtQtd.Text = string.Empty;
                    txtQtd.Focus();
                }
            }
        }

        private void txtQtdEmb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                try
                {
                    CultureInfo enUS = new CultureInfo("en-US");
                    Convert.ToDouble(txtQtdEmb.Text, enUS);

                    // An exception from the save is shown as it is.
                    SalvarItemLocal();
                }
                catch (Exception ex) when (!(ex is FormatException || ex is OverflowException))
                {
                    MessageBox.Show(ex.Message);
                }
                catch
                {
                    // Reached only by FormatException or OverflowException from the parse, because
                    // the filtered catch above takes all other exceptions.
                    MessageBox.Show("Quantidade de embalagens inválido.", "ERRO", MessageBoxButtons.OK,
                        MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    txtQtdEmb.Text = string.Empty;
                    txtQtdEmb.Focus();
                }
            }
        }

        #endregion
        #region Rotinas

        /// <summary>
        /// The header is looked up by note number only. When that number already exists, its CODNF
        /// is reused and new items join that header, even if the CNPJ, date or order number now
        /// differ.
        /// </summary>
        private void SalvarCapaLocal()
        {
            using (var sqlLocal = new Manipulador(Classes.SQLite.banco))
            {

                sqlLocal.Consultar("SELECT CODNF FROM RECEBEMERC_CAPA WHERE NUMNF = " + Tratar.Sql.Varchar(txtNumNota.Text));

                if (sqlLocal.ExistemRegistros() == false)
                {
                    sqlLocal.Sql.Limpar();
                    // The INSERT has no column list, so the values are positional and must keep
                    // the table's column order. NULL is the first column.
                    sqlLocal.Sql.Add("INSERT INTO RECEBEMERC_CAPA VALUES (NULL");
                    sqlLocal.Sql.Add(", " + Tratar.Sql.Numeric(codReceb));
                    sqlLocal.Sql.Add(", " + Tratar.Sql.Varchar(txtNumNota.Text));
                    sqlLocal.Sql.Add(", " + Tratar.Sql.Varchar(txtCNPJ.Text));
                    // The picker's Text is stored, which follows its custom "dd/MM/yyyy" format;
                    // SalvarTXT later reshapes the date text it reads back.
                    sqlLocal.Sql.Add(", " + Tratar.Sql.Varchar(txtData.Text));
                    sqlLocal.Sql.Add(", " + Tratar.Sql.Varchar(txtNumPedido.Text));
                    sqlLocal.Sql.Add(", " + Tratar.Sql.Varchar(DateTime.Now));
                    sqlLocal.Sql.Add(")");
                    sqlLocal.Executar();

                    sqlLocal.Sql.Limpar();
                    // The largest CODNF is taken as the row just inserted, which holds only while
                    // keys grow and nothing else inserts between the two statements.
                    sqlLocal.Sql.Add("SELECT MAX(CODNF) CODNF FROM RECEBEMERC_CAPA");
                    DataTable dtbRec = sqlLocal.DataTable();
                    if (dtbRec != null && dtbRec.Rows.Count > 0)
                    {
                        codNF = Tratar.Int(dtbRec.Rows[0]["CODNF"].ToString());
                    }
                }
                else
                {
                    // LerInt reads from the result of the lookup above, i.e. the existing header
                    // with this note number.
                    codNF = sqlLocal.LerInt("CODNF");
                }
            }
        }

        /// <summary>
        /// Called from the package-count Enter handler and from btnSalvarLocal_Click. It inserts
        /// one item row under codNF, then resets the item fields for the next scan.
        /// </summary>
        private void SalvarItemLocal()
        {
            using (var sqlLocal = new Manipulador(Classes.SQLite.banco))
            {
                sqlLocal.Sql.Limpar();
                // The comma after NULL is inside this string because the next Add has no leading
                // comma.
                sqlLocal.Sql.Add("INSERT INTO RECEBEMERC_ITENS VALUES (NULL,");
                sqlLocal.Sql.Add(Tratar.Sql.Numeric(codNF));
                sqlLocal.Sql.Add(", " + Tratar.Sql.Varchar(txtBarra.Text));
                sqlLocal.Sql.Add(", " + Tratar.Sql.Numeric(txtQtd.Text));
                sqlLocal.Sql.Add(", " + Tratar.Sql.Numeric(txtQtdEmb.Text));
                sqlLocal.Sql.Add(")");
                sqlLocal.Executar();
            }

            // Finishing becomes possible only after at least one item has been saved in this
            // session.
            btnEncerrar.Enabled = true;
            txtBarra.Text = string.Empty;
            txtQtd.Text = string.Empty;
            txtQtdEmb.Text = string.Empty;
            txtBarra.Focus();
            txtBarra.SelectAll();
        }

        #endregion

        #region Novo ou Encerrar

        /// <summary>
        /// Order matters: the clear comes first, then a new codReceb is fetched, and the date is
        /// set after LimparCampos so the picker ends on the current date. Novo stays disabled until
        /// btnEncerrar_Click re-enables it.
        /// </summary>
        private void btnNovo_Click(object sender, EventArgs e)
        {
            //Apaga histórico de operações antigas
            Classes.SQLite.ApagarBaseRecebMercLocal();
            LimparCampos();
            codReceb = EldaRa.Classes.SQLite.ObterCodRecebMerc();
            txtData.Value = DateTime.Now;
            pnlCapa.Visible = true;
            txtNumNota.Enabled = txtCNPJ.Enabled = txtData.Enabled = txtNumPedido.Enabled = true;
            btnNovo.Enabled = false;
        }

        private void LimparCampos()
        {
            txtCNPJ.Text = string.Empty;
            txtNumNota.Text = string.Empty;
            txtNumPedido.Text = string.Empty;
            // Clearing the picker's Text here is followed in btnNovo_Click by setting Value to the
            // current date.
            txtData.Text = string.Empty;
            txtBarra.Text = string.Empty;
            txtQtd.Text = string.Empty;
            txtQtdEmb.Text = string.Empty;
        }

        private void btnSalvarLocal_Click(object sender, EventArgs e)
        {
            // Non-short-circuit & evaluates all three tests, with the same result as &&. This path
            // saves without the numeric parse that the Enter handlers run.
            if (!string.IsNullOrEmpty(txtBarra.Text) & !string.IsNullOrEmpty(txtQtd.Text) &
                !string.IsNullOrEmpty(txtQtdEmb.Text))
            {
                SalvarItemLocal();
            }
            else
            {
                MessageBox.Show("Preencha todos os campos.");
            }
        }

        private void btnEncerrar_Click(object sender, EventArgs e)
        {
            DialogResult resp;
            
            // Button2 makes "No" the default, so a stray Enter does not finish the receipt.
            resp = MessageBox.Show("Deseja gerar o arquivo texto e finalizar o Recebimento de Mercadorias?", "Confirmação", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

            if (resp == DialogResult.Yes)
            {
                using (var sqlLocal = new Manipulador(Classes.SQLite.banco))
                {
                    sqlLocal.Sql.Limpar();
                    // The inner joins keep only headers of this receipt that have at least one
                    // item. An empty result means nothing was scanned, and no file is written.
                    sqlLocal.Sql.Add(" SELECT RC.*, RI.* FROM RECEBEMERC R");
                    sqlLocal.Sql.Add(" INNER JOIN RECEBEMERC_CAPA RC ON RC.CODRECEBEMERC = R.CODRECEBEMERC");
                    sqlLocal.Sql.Add(" INNER JOIN RECEBEMERC_ITENS RI ON RI.CODNF = RC.CODNF");
                    sqlLocal.Sql.Add(" WHERE R.CODRECEBEMERC = " + Tratar.Sql.Numeric(codReceb));
                    sqlLocal.Sql.Add(" ORDER BY RC.CODNF");

                    DataTable dtbReceb = sqlLocal.DataTable();

                    if (dtbReceb != null && dtbReceb.Rows.Count > 0)
                    {
                        SalvarTXT();
                    }
                    else
                    {
                        MessageBox.Show("Recebimento de Mercadorias finalizado, nenhum produto cadastrado.");
                    }
                }

                // Runs on every confirmed finish, whether or not a file was written, and then the
                // form returns to the state where only Novo is usable.
                EldaRa.Classes.SQLite.ApagarBaseRecebMercLocal();

                pnlCapa.Visible = false;
                pnlItem.Visible = false;
                btnNovo.Enabled = true;
                btnEncerrar.Enabled = false;
            }
        }

        /// <summary>
        /// Builds the lines in a one-column DataTable and then writes them to disk. Each header
        /// gives a line "NUMNF,CNPJ,compact date,PEDIDO,dd/MM/yyyy,HH:mm:ss" taken from its DTNF
        /// and DTCOLETA. That line is followed by one "BARRA,QTD,QTD_EMB" line per item.
        /// </summary>
        private void SalvarTXT()
        {
            var dtb = new DataTable();
            dtb.Columns.Add("linha");

            using (var sqlLocal = new Manipulador(Classes.SQLite.banco))
            {
                // Unlike the join in btnEncerrar_Click, this selects every header of the receipt,
                // so a header with no items still gets its own line.
                DataTable dtbReceb = sqlLocal.DataTable(" SELECT * FROM RECEBEMERC_CAPA WHERE CODRECEBEMERC = " +
                                                        Tratar.Sql.Numeric(codReceb));

                if (dtbReceb != null && dtbReceb.Rows.Count > 0)
                {
                    foreach (DataRow row in dtbReceb.Rows)
                    {
                        #region Capa

                        var numeroNota = Tratar.String(row["NUMNF"]);
                        var numCNPJ = Tratar.String(row["CNPJ"]);
                        // DTNF is read back as text; Remove(Length - 4, 2) drops two characters
                        // counted back from the end and the slashes are then stripped, so
                        // "15/06/2018" becomes "150618", the third field of the header line.
                        var dataNota = Tratar.String(((row["DTNF"]).ToString().Remove(((row["DTNF"]).ToString().Length - 4),2)).Replace("/", ""));
                        var numPedido = Tratar.String(row["PEDIDO"]);
                        // DTCOLETA, the save moment recorded by SalvarCapaLocal, is split into a
                        // date field and a time field.
                        var dtColeta = Tratar.String(Tratar.Date(row["DTCOLETA"]).ToString("dd/MM/yyyy"));
                        var hrColeta = Tratar.String(Tratar.DateTime(row["DTCOLETA"]).ToString("HH:mm:ss"));

                        dtb.Rows.Add(
                            numeroNota + "," + numCNPJ + "," + dataNota + "," + numPedido + "," + dtColeta + "," + hrColeta);
                                
                        #endregion

                        #region Itens
                        // Items are fetched per header so that each one's lines follow its header
                        // line directly.
                        DataTable dtbItens =
                            sqlLocal.DataTable(" SELECT * FROM RECEBEMERC_ITENS WHERE CODNF = " +
                                               Tratar.Sql.Numeric(row["CODNF"]));

                        foreach (DataRow row2 in dtbItens.Rows)
                        {
                            var barra =  Tratar.String(row2["BARRA"]);
                            var qtd = Tratar.String(row2["QTD"]);
                            var qtd_emb = Tratar.String(row2["QTD_EMB"]);

                            dtb.Rows.Add(barra + "," + qtd + "," + qtd_emb);
                        }
                        #endregion

                    }

                    // Location is the assembly's own path, so the Coletas folder sits beside
                    // the executable rather than in a user or temp folder.
                    var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Coletas";

                    //create directory if it doesnt exists
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    // The file name uses hyphens in the time because Windows file names cannot
                    // contain colons. Names are unique only to the second, and File.CreateText
                    // overwrites an existing file with the same name.
                    path = Path.Combine(path, string.Format("{0:yyyy-MM-dd HH-mm-ss} Recebimento de Mercadorias.txt", DateTime.Now));

                    //write to file
                    using (StreamWriter outputFile = File.CreateText(path))
                    {
                        // Lines go out in insertion order: each header, then its items.
                        foreach (DataRow row in dtb.Rows)
                        {
                            outputFile.WriteLine(row["linha"].ToString());
                        }
                    }
                }


            }
        }

        private void frmRecebMercOffline_Load(object sender, EventArgs e)
        {
            // Replaces the designer's fixed initial Value so the picker opens on the current date.
            txtData.Value = DateTime.Now;
        }
        #endregion
    }
}
