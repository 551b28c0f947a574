/*
 * Runs a goods-receiving screen in a fixed order. btnNovo starts a receipt, and can first reload
 * the product catalogue. The invoice header is filled field by field with Enter and checked
 * through Servicos. It is then saved to the local SQLite base, items are scanned against it, and
 * btnEncerrar sends the collection. The three service calls each run on a worker thread: the form
 * is hidden behind a frmAguarde wait form, and the thread returns to the UI through Invoke in the
 * matching SetLoading method. State is shared through codReceb, codNF and the static Consultas
 * properties.
 */
using System;
using System.Windows.Forms;
using EldaRa.Models;
using EldaRa.Classes;
using System.Threading;

namespace EldaRa.Forms
{
    public partial class frmRecebMerc : Form
    {
        /// <summary>
        /// Holds the answer to the catalogue-load prompt in btnNovo_Click; EnviarDados likewise
        /// holds the answer to the send prompt in btnEncerrar_Click.
        /// </summary>
        private bool CargaProdutos { get; set; }
        private bool EnviarDados { get; set; }
        /// <summary>
        /// Receipt code taken from SQLite.ObterCodRecebMerc each time a receipt starts; it is
        /// written into every header row and later used to read back the collection for sending.
        /// </summary>
        private int codReceb { get; set; }
        /// <summary>
        /// Key of the current header row, set by SalvarCapaLocal and written into each item row, so
        /// it must be set before any item is saved.
        /// </summary>
        private int codNF { get; set; }

        public frmRecebMerc()
        {
            // The designer starts pnlCapa and pnlItem hidden and btnEncerrar disabled; the
            // handlers below reveal them one step at a time.
            InitializeComponent();
        }

        private void frmRecebMerc_Load(object sender, EventArgs e)
        {
            CargaProdutos = EnviarDados = false;
        }

        private void btnNovo_Click(object sender, EventArgs e)
        {
            // The local receiving base is erased only here, so rows from a previous receipt stay
            // until the next receipt is started.
            LimparCampos();
            SQLite.ApagarBaseRecebMercLocal();

            // Button2 (No) is the default, so pressing Enter skips the slow catalogue reload.
            CargaProdutos = (MessageBox.Show("Deseja realizar uma nova carga de Produtos do ZallaVik? \nEsta carga poderá levar alguns segundos para finalizar.", "ATENÇÃO!", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes);

            if (CargaProdutos)
            {
                try
                {
                    // The wait form is created here on the UI thread and handed to the worker,
                    // which reaches it through SetLoadingCarga and FecharThread.
                    frmAguarde frm = new frmAguarde();
                    // The worker thread runs the long catalogue load off the UI thread; every
                    // control change it needs goes through SetLoadingCarga, which marshals onto
                    // the UI thread with Invoke. A failure of the load is shown and the screen
                    // comes back with the pages already saved.
                    Thread t = new Thread(() =>
                    {
                        SetLoadingCarga(true, frm);
                        try
                        {
                            Servicos.ObterCargaProdutos();
                        }
                        catch (Exception ex)
                        {
                            this.Invoke(new EventHandler(delegate { MessageBox.Show(ex.Message); }));
                        }
                        frm.FecharThread();
                        SetLoadingCarga(false, frm);
                    });
                    // Start returns at once, so this handler ends while the load is still running.
                    t.Start();
                }
                catch (Exception ex)
                {
                    // Covers only creating and starting the thread; errors inside the worker are
                    // caught by its own handler.
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                // Without a reload, the header is opened at once against the catalogue already in
                // the local base.
                codReceb = SQLite.ObterCodRecebMerc();

                txtData.Value = DateTime.Now;
                pnlCapa.Visible = true;
                btnNovo.Enabled = false;

                txtNumNota.Enabled = txtCNPJ.Enabled = txtData.Enabled = txtNumPedido.Enabled = true;
            }
        }

        /// <summary>
        /// Invoke blocks the worker until the delegate has run on the UI thread, so the form is
        /// hidden before the load begins. The false branch performs the same header setup as the
        /// no-reload path of btnNovo_Click, plus focusing the first field.
        /// </summary>
        private void SetLoadingCarga(bool displayLoader, frmAguarde frm)
        {
            if (displayLoader)
            {
                this.Invoke(new EventHandler(delegate (object sender, EventArgs e)
                {
                    this.Hide();
                    frm.Mostrar("Carga de Produtos", "Realizando a carga de produtos..\nNão desconecte o acesso à internet ou feche a aplicação.");
                }));
            }
            else
            {
                this.Invoke(new EventHandler(delegate (object sender, EventArgs e)
                {
                    this.Show();
                    frm.Fechar();

                    codReceb = SQLite.ObterCodRecebMerc();

                    txtData.Value = DateTime.Now;
                    pnlCapa.Visible = true;
                    btnNovo.Enabled = false;

                    txtNumNota.Enabled = txtCNPJ.Enabled = txtData.Enabled = txtNumPedido.Enabled = true;
                    txtNumNota.Focus();

                }));
            }
        }

        /// <summary>
        /// The false branch puts the screen back to its starting state: both panels hidden, btnNovo
        /// enabled and btnEncerrar disabled again.
        /// </summary>
        private void SetLoadingEnvio(bool displayLoader, frmAguarde frm)
        {
            if (displayLoader)
            {
                this.Invoke(new EventHandler(delegate (object sender, EventArgs e)
                {
                    this.Hide();
                    frm.Mostrar("Enviando Recebimento de Mercadorias", "Enviando a coleta do Recebimento de Mercadorias..\nNão desconecte o acesso à internet ou feche a aplicação.");
                }));
            }
            else
            {
                this.Invoke(new EventHandler(delegate (object sender, EventArgs e)
                {
                    this.Show();
                    frm.Fechar();

                    pnlCapa.Visible = false;
                    pnlItem.Visible = false;
                    btnNovo.Enabled = true;

                    btnEncerrar.Enabled = false;

                }));
            }
        }

        /// <summary>
        /// The false branch decides between staying on the header and opening item entry, based on
        /// the Existe flag of the query object set in VerificarRecebimento.
        /// </summary>
        private void SetLoadingVerificar(bool displayLoader, frmAguarde frm)
        {
            if (displayLoader)
            {
                this.Invoke(new EventHandler(delegate (object sender, EventArgs e)
                {
                    this.Hide();
                    frm.Mostrar("Verificação de Romaneio", "Realizando a verificação de liberação para romaneio..\nNão desconecte o acesso à internet ou feche a aplicação.");
                }));
            }
            else
            {
                this.Invoke(new EventHandler(delegate (object sender, EventArgs e)
                {
                    this.Show();
                    frm.Fechar();

                    // On a miss the header fields stay enabled, so the user can correct them and
                    // press Enter on the order number to check again.
                    if (!Consultas.recebimentoMercadoria.Existe)
                    {
                        MessageBox.Show("Nenhum recebimento foi encontrado com os dados fornecidos.\nVerifique as informações e tente novamente.", " ALERTA !", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        return;
                    }

                    // The header is saved before pnlItem appears, so codNF already points to this
                    // header when the first item is written.
                    SalvarCapaLocal();

                    txtNumNota.Enabled = txtCNPJ.Enabled = txtData.Enabled = txtNumPedido.Enabled = false;

                    pnlItem.Visible = true;

                    txtBarra.Focus();
                    txtBarra.SelectAll();

                }));
            }
        }

        private void txtNumNota_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                try
                {
                    // The parsed value is discarded; the call only rejects non-numeric text such
                    // as 12A, which throws and lands in the catch below.
                    System.Globalization.CultureInfo enUS = new System.Globalization.CultureInfo("en-US");
                    Convert.ToDouble(txtNumNota.Text, enUS);

                    if (txtNumNota.Text == string.Empty)
                    {
                        MessageBox.Show("Digite o número da Nota.", " ALERTA !", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

                        txtNumNota.Focus();
                        txtNumNota.SelectAll();
                        return;
                    }

                    txtCNPJ.Enabled = true;
                    txtCNPJ.Focus();
                    txtCNPJ.SelectAll();
                }
                catch
                {
                    MessageBox.Show("Numero da nota Inválido.", " ERRO !", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);

                    txtNumNota.Text = String.Empty;
                    txtNumNota.Focus();
                }
            }
        }

        private void txtCNPJ_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Only the length is checked: 11 characters for a CPF or 14 for a CNPJ. Digits
                // must be typed without punctuation, because a formatted CNPJ with dots, slash and
                // dash has 18 characters and is refused.
                if (txtCNPJ.Text.Length != 11 && txtCNPJ.Text.Length != 14)
                {
                    MessageBox.Show("CNPJ ou CPF do fornecedor inválido.", "ERRO !", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);

                    txtCNPJ.Focus();
                    txtCNPJ.SelectAll();
                    return;
                }

                if (txtCNPJ.Text == string.Empty)
                {
                    MessageBox.Show("Digite o CNPJ do Fornecedor.", " ALERTA !", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

                    txtCNPJ.Focus();
                    txtCNPJ.SelectAll();
                    return;
                }

                // The date picker has TabStop off in the designer, so focus is moved to it
                // explicitly.
                txtData.Focus();
            }
        }

        private void txtData_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // The order number is the last header field; pressing Enter on it starts the
                // remote check.
                txtNumPedido.Enabled = true;
                txtNumPedido.Focus();
                txtNumPedido.SelectAll();
            }
        }

        private void txtNumPedido_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                try
                {
                    VerificarRecebimento();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Ouve um erro inesperado, verifique os detalhes para resolução do problema.\n"+ex.Message);
                }
            }
        }

        private void SalvarCapaLocal()
        {
            // The lookup keys on the note number alone, so capturing the same number again reuses
            // that row's CODNF instead of inserting a second header.
            using (var cdm = new Valdenor.Dados.SQLite.Compact.Manipulador(SQLite.banco))
            {
                cdm.Consultar("SELECT CODNF FROM RECEBEMERC_CAPA WHERE NUMNF = " + Valdenor.Uteis.Compact.Tratar.Sql.Varchar(txtNumNota.Text));
                if (!cdm.ExistemRegistros())
                {
                    cdm.Sql.Limpar();
                    // The NULL fills the first column. The remaining values follow the table's
                    // column order: receipt code, note number, CNPJ, the picker's dd/MM/yyyy text,
                    // order number and the current time.
                    cdm.Sql.Add("INSERT INTO RECEBEMERC_CAPA VALUES (NULL");
                    cdm.Sql.Add(", " + Valdenor.Uteis.Compact.Tratar.Sql.Numeric(codReceb));
                    cdm.Sql.Add(", " + Valdenor.Uteis.Compact.Tratar.Sql.Varchar(txtNumNota.Text));
                    cdm.Sql.Add(", " + Valdenor.Uteis.Compact.Tratar.Sql.Varchar(txtCNPJ.Text));
                    cdm.Sql.Add(", " + Valdenor.Uteis.Compact.Tratar.Sql.Varchar(txtData.Text));
                    cdm.Sql.Add(", " + Valdenor.Uteis.Compact.Tratar.Sql.Varchar(txtNumPedido.Text));
                    cdm.Sql.Add(", " + Valdenor.Uteis.Compact.Tratar.Sql.Varchar(DateTime.Now));
                    cdm.Sql.Add(")");
                    cdm.Executar();

                    cdm.Sql.Limpar();
                    // The new header's key is read back as the largest CODNF; if no row comes
                    // back, codNF keeps its previous value.
                    cdm.Sql.Add("SELECT MAX(CODNF) CODNF FROM RECEBEMERC_CAPA");
                    var data = cdm.DataTable();
                    if (data != null && data.Rows.Count > 0)
                    {
                        codNF = Valdenor.Uteis.Compact.Tratar.Int(data.Rows[0]["CODNF"].ToString());
                    }
                    else
                        return;
                }
                else
                    codNF = cdm.LerInt("CODNF");
            }
        }

        /// <summary>
        /// The query object carries the CNPJ, note number and date only; the order number is stored
        /// locally by SalvarCapaLocal after a successful check.
        /// </summary>
        private void VerificarRecebimento()
        {
            try
            {
                // The picker shows dd/MM/yyyy, so the text is parsed with pt-BR to read the day
                // first (05/03 is the fifth of March) and is then rewritten in the yyyy-MM-dd
                // pattern.
                System.Globalization.CultureInfo cultureinfo = new System.Globalization.CultureInfo("pt-BR");
                // This static object is set before the worker starts and read back for Existe in
                // SetLoadingVerificar once the worker finishes.
                Consultas.recebimentoMercadoria = new RecebimentoMercadoria()
                {
                    cnpj = txtCNPJ.Text,
                    data = Valdenor.Uteis.Compact.Formatar.Data(DateTime.Parse(txtData.Text, cultureinfo), "yyyy-MM-dd"),
                    numNota = txtNumNota.Text,
                };

                frmAguarde frm = new frmAguarde();
                Thread t = new Thread(() =>
                {
                    SetLoadingVerificar(true, frm);
                    try
                    {
                        Servicos.VerificarRecebimento();
                    }
                    catch (Exception ex)
                    {
                        this.Invoke(new EventHandler(delegate { MessageBox.Show(ex.Message); }));
                    }
                    frm.FecharThread();
                    SetLoadingVerificar(false, frm);
                });
                t.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        private void txtBarra_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Codes of 5 to 20 characters pass; a 13-digit EAN is accepted, while a
                // 4-character code is refused.
                if (txtBarra.Text.Length > 20 || txtBarra.Text.Length < 5)
                {
                    MessageBox.Show("Tamanho do Código de barras inválido", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);

                    txtBarra.SelectAll();
                    txtBarra.Focus();
                    return;
                }

                if (!String.IsNullOrEmpty(txtBarra.Text))
                {
                    // Items can be entered only for barcodes that SQLite.ExisteBarra finds, which
                    // is why btnNovo_Click offers the catalogue reload first.
                    if (SQLite.ExisteBarra(txtBarra.Text))
                    {
                        txtQtd.Enabled = true;
                        // The quantity defaults to 1, so a single Enter accepts one unit.
                        txtQtd.Text = "1";
                        txtQtd.Focus();
                        txtQtd.SelectAll();
                        return;
                    }
                    else
                    {
                        MessageBox.Show("Código de Barras não cadastrado na Carga de Produtos.\nVerifique novamente o produto consultado." ,
                                  " ALERTA !", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    }
                }
                else
                {
                    MessageBox.Show("Digite o código de barras.", " ALERTA !", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }

                txtBarra.Focus();
                txtBarra.SelectAll();
            }
        }

        private void txtQtd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                try
                {
                    System.Globalization.CultureInfo enUS = new System.Globalization.CultureInfo("en-US");
                    Convert.ToDouble(txtQtd.Text, enUS);

                    txtQtdEmb.Enabled = true;
                    txtQtdEmb.Text = "1";
                    txtQtdEmb.Focus();
                    txtQtdEmb.SelectAll();
                }
                catch
                {
                    MessageBox.Show("Valor de Quantidade Inválido.", " ERRO !", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);

                    txtQtd.Text = String.Empty;
                    txtQtd.Focus();
                }
            }
        }

        private void txtQtdEmb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                try
                {
                    System.Globalization.CultureInfo enUS = new System.Globalization.CultureInfo("en-US");
                    // The item is saved only if the package count parses; a failure inside
                    // SalvarItemLocal is shown as it is.
                    Convert.ToDouble(txtQtdEmb.Text, enUS);
                    SalvarItemLocal();
                }
                catch (Exception ex) when (!(ex is FormatException || ex is OverflowException))
                {
                    MessageBox.Show(ex.Message);
                }
                catch
                {
                    // A package count that does not parse clears the field and saves no item.
                    MessageBox.Show("Quantidade de embalagens inválido.", "ERRO", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    txtQtdEmb.Text = String.Empty;
                    txtQtdEmb.Focus();
                }
            }
        }

        /// <summary>
        /// Writes one item row linked to the current header through codNF, then clears the item
        /// fields for the next scan.
        /// </summary>
        private void SalvarItemLocal()
        {
            using (var cdm = new Valdenor.Dados.SQLite.Compact.Manipulador(SQLite.banco))
            {
                    cdm.Sql.Limpar();
                    cdm.Sql.Add("INSERT INTO RECEBEMERC_ITENS VALUES (NULL,");
                    // codNF must already be set by SalvarCapaLocal; the item panel only becomes
                    // visible after that call.
                    cdm.Sql.Add(Valdenor.Uteis.Compact.Tratar.Sql.Numeric(codNF));
                    cdm.Sql.Add(", " + Valdenor.Uteis.Compact.Tratar.Sql.Varchar(txtBarra.Text));
                    cdm.Sql.Add(", " + Valdenor.Uteis.Compact.Tratar.Sql.Numeric(txtQtd.Text));
                    cdm.Sql.Add(", " + Valdenor.Uteis.Compact.Tratar.Sql.Numeric(txtQtdEmb.Text));
                    cdm.Sql.Add(")");
                    cdm.Executar();
            }

            // Sending becomes possible only after at least one item has been saved on this screen.
            btnEncerrar.Enabled = true;
            txtBarra.Text = string.Empty;
            txtQtd.Text = string.Empty;
            txtQtdEmb.Text = string.Empty;
            txtBarra.Focus();
            txtBarra.SelectAll();
        }

        private void btnEncerrar_Click(object sender, EventArgs e)
        {
            EnviarDados = (MessageBox.Show("Deseja enviar o recebimento de mercadorias atual para o ZallaVik? \nEsta operação poderá levar alguns segundos para finalizar.", "ATENÇÃO!", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes);

            if (EnviarDados)
            {
                try
                {
                    // The collection for codReceb is read from the local base on the UI thread
                    // before the worker starts sending.
                    Consultas.coletaRecebimentoMercadorias = SQLite.ObterColetaRecebimentoMercadorias(codReceb);

                    frmAguarde frm = new frmAguarde();
                    Thread t = new Thread(() =>
                    {
                        SetLoadingEnvio(true, frm);
                        try
                        {
                            Servicos.EnviarRecebimentoMercadorias();
                        }
                        catch (Exception ex)
                        {
                            this.Invoke(new EventHandler(delegate { MessageBox.Show(ex.Message); }));
                        }
                        // Runs even when sending threw, so the screen returns to its starting
                        // state either way.
                        SetLoadingEnvio(false, frm);
                    });
                    t.Start();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void LimparCampos()
        {
            // Clears every input. The date picker's value is then set to the current time on both
            // btnNovo_Click paths.
            txtCNPJ.Text = string.Empty;
            txtNumNota.Text = string.Empty;
            txtNumPedido.Text = string.Empty;
            txtData.Text = string.Empty;
            txtBarra.Text = string.Empty;
            txtQtd.Text = string.Empty;
            txtQtdEmb.Text = string.Empty;
        }

        private void btnEnviarSamba_Click(object sender, EventArgs e)
        {
            
        }
    }
}
