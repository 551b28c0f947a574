/*
 * Collects code, store, user and password, prefilled from Conectividade.login when it is set.
 * Entrar stores them in a new Conectividade.login, then runs Servicos.RealizarLoginREST on a
 * worker thread. The worker calls SetLoadingLogin before and after the request, and each call is
 * marshaled to the UI thread. The first hides this form behind a wait screen. The second closes
 * that screen and then either shows the login again or saves the login data and opens the menu.
 * Enter moves from field to field and submits from the password field.
 */
namespace EldaRa.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using EldaRa.Classes;
    using EldaRa.Models;
    using Valdenor.Uteis.Compact;

    /// <summary>
    /// Login screen; the login remembered by Program fills it. Entrar logs in on a worker thread
    /// and opens the menu; Offline opens the offline receipt, which needs no server.
    /// </summary>
    public class frmLogin : Form
    {
        private IContainer components;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private TextBox txtCodigo;
        private TextBox txtLoja;
        private TextBox txtUsuario;
        private TextBox txtSenha;
        private CheckBox chkLembrar;
        private Button btnEntrar;
        private Button btnOffline;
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
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.txtCodigo = new TextBox();
            this.txtLoja = new TextBox();
            this.txtUsuario = new TextBox();
            this.txtSenha = new TextBox();
            this.chkLembrar = new CheckBox();
            this.btnEntrar = new Button();
            this.btnOffline = new Button();
            this.btnSair = new Button();
            base.SuspendLayout();
            this.label1.Font = new Font("Tahoma", 7f, FontStyle.Bold);
            this.label1.Location = new Point(15, 10);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0xc0, 12);
            this.label1.Text = "Código:";
            this.txtCodigo.Location = new Point(15, 24);
            this.txtCodigo.Name = "txtCodigo";
            this.txtCodigo.Size = new Size(0xc0, 0x15);
            this.txtCodigo.TabIndex = 0;
            this.txtCodigo.KeyDown += new KeyEventHandler(this.txtCampo_KeyDown);
            this.label2.Font = new Font("Tahoma", 7f, FontStyle.Bold);
            this.label2.Location = new Point(15, 50);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0xc0, 12);
            this.label2.Text = "Loja:";
            this.txtLoja.Location = new Point(15, 64);
            this.txtLoja.Name = "txtLoja";
            this.txtLoja.Size = new Size(0xc0, 0x15);
            this.txtLoja.TabIndex = 1;
            this.txtLoja.KeyDown += new KeyEventHandler(this.txtCampo_KeyDown);
            this.txtLoja.KeyPress += new KeyPressEventHandler(this.txtLoja_KeyPress);
            this.label3.Font = new Font("Tahoma", 7f, FontStyle.Bold);
            this.label3.Location = new Point(15, 90);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0xc0, 12);
            this.label3.Text = "Usuário:";
            this.txtUsuario.Location = new Point(15, 104);
            this.txtUsuario.Name = "txtUsuario";
            this.txtUsuario.Size = new Size(0xc0, 0x15);
            this.txtUsuario.TabIndex = 2;
            this.txtUsuario.KeyDown += new KeyEventHandler(this.txtCampo_KeyDown);
            this.label4.Font = new Font("Tahoma", 7f, FontStyle.Bold);
            this.label4.Location = new Point(15, 130);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0xc0, 12);
            this.label4.Text = "Senha:";
            this.txtSenha.Location = new Point(15, 144);
            this.txtSenha.Name = "txtSenha";
            this.txtSenha.PasswordChar = '*';
            this.txtSenha.Size = new Size(0xc0, 0x15);
            this.txtSenha.TabIndex = 3;
            this.txtSenha.KeyDown += new KeyEventHandler(this.txtSenha_KeyDown);
            this.chkLembrar.Location = new Point(15, 170);
            this.chkLembrar.Name = "chkLembrar";
            this.chkLembrar.Size = new Size(0xc0, 20);
            this.chkLembrar.TabIndex = 4;
            this.chkLembrar.Text = "Lembrar";
            this.btnEntrar.BackColor = Color.FromArgb(0x25, 0x41, 0x85);
            this.btnEntrar.ForeColor = Color.White;
            this.btnEntrar.Location = new Point(15, 196);
            this.btnEntrar.Name = "btnEntrar";
            this.btnEntrar.Size = new Size(0xc0, 0x1a);
            this.btnEntrar.TabIndex = 5;
            this.btnEntrar.Text = "Entrar";
            this.btnEntrar.Click += new EventHandler(this.btnEntrar_Click);
            this.btnOffline.BackColor = Color.FromArgb(0x25, 0x41, 0x85);
            this.btnOffline.ForeColor = Color.White;
            this.btnOffline.Location = new Point(15, 228);
            this.btnOffline.Name = "btnOffline";
            this.btnOffline.Size = new Size(0xc0, 0x1a);
            this.btnOffline.TabIndex = 6;
            this.btnOffline.Text = "Recebimento Offline";
            this.btnOffline.Click += new EventHandler(this.btnOffline_Click);
            this.btnSair.BackColor = Color.FromArgb(0x51, 0x51, 0x53);
            this.btnSair.ForeColor = Color.White;
            this.btnSair.Location = new Point(15, 260);
            this.btnSair.Name = "btnSair";
            this.btnSair.Size = new Size(0xc0, 0x1a);
            this.btnSair.TabIndex = 7;
            this.btnSair.Text = "Sair";
            this.btnSair.Click += new EventHandler(this.btnSair_Click);
            base.AutoScaleDimensions = new SizeF(96f, 96f);
            base.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            base.ClientSize = new Size(240, 300);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.txtCodigo);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.txtLoja);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.txtUsuario);
            base.Controls.Add(this.label4);
            base.Controls.Add(this.txtSenha);
            base.Controls.Add(this.chkLembrar);
            base.Controls.Add(this.btnEntrar);
            base.Controls.Add(this.btnOffline);
            base.Controls.Add(this.btnSair);
            base.Location = new Point(0, 0);
            base.MinimizeBox = false;
            base.Name = "frmLogin";
            this.Text = "EldaRa - Login";
            base.WindowState = FormWindowState.Maximized;
            base.Load += new EventHandler(this.frmLogin_Load);
            base.ResumeLayout(false);
        }

        public frmLogin()
        {
            this.InitializeComponent();
        }

        private void frmLogin_Load(object sender, EventArgs e)
        {
            Login login = Conectividade.login;
            if (login != null)
            {
                this.txtCodigo.Text = login.codigo;
                this.txtLoja.Text = Tratar.String(login.codLoja);
                this.txtUsuario.Text = login.usuario;
                this.txtSenha.Text = login.senha;
                // The remember flag is kept as the text "1" or "0", matching what btnEntrar_Click
                // writes.
                this.chkLembrar.Checked = login.lembrar == "1";
            }
        }

        private void btnEntrar_Click(object sender, EventArgs e)
        {
            // Only empty fields are refused here; txtLoja_KeyPress limits typing in the store
            // field to digits.
            if (string.IsNullOrEmpty(this.txtCodigo.Text) || string.IsNullOrEmpty(this.txtLoja.Text) ||
                string.IsNullOrEmpty(this.txtUsuario.Text) || string.IsNullOrEmpty(this.txtSenha.Text))
            {
                MessageBox.Show("Preencha todos os campos.", " ALERTA !", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return;
            }

            // The typed values replace Conectividade.login before the worker starts, whether or
            // not the login then succeeds.
            Conectividade.login = new Login()
            {
                codigo = this.txtCodigo.Text,
                codLoja = Tratar.Int(this.txtLoja.Text),
                usuario = this.txtUsuario.Text,
                senha = this.txtSenha.Text,
                lembrar = this.chkLembrar.Checked ? "1" : "0"
            };

            // The try covers creating the wait screen and starting the thread; code that runs
            // inside the worker lies outside it.
            try
            {
                frmAguarde frm = new frmAguarde();
                Thread t = new Thread(() =>
                {
                    // The first call returns only after the wait screen is up, because Invoke
                    // blocks the worker; only then does the request start.
                    SetLoadingLogin(true, frm, false);
                    bool logado = Servicos.RealizarLoginREST();
                    SetLoadingLogin(false, frm, logado);
                });
                t.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Called from the worker thread; on a successful login the data is stored and the menu
        /// opens, and closing the menu ends the program.
        /// </summary>
        private void SetLoadingLogin(bool displayLoader, frmAguarde frm, bool logado)
        {
            if (displayLoader)
            {
                this.Invoke(new EventHandler(delegate
                {
                    this.Hide();
                    frm.Mostrar("Login", "Realizando o login..\nNão desconecte o acesso à internet ou feche a aplicação.");
                }));
            }
            else
            {
                this.Invoke(new EventHandler(delegate
                {
                    frm.Fechar();
                    // On failure the form reappears with the typed values still in the fields.
                    if (!logado)
                    {
                        this.Show();
                        return;
                    }

                    // Login data is saved only after a successful login, and before the menu
                    // opens.
                    SQLite.GravarDadosLogin();
                    frmMenu menu = new frmMenu();
                    // The login form stays hidden, not closed, while the menu is open.
                    menu.FormClosed += delegate { this.Close(); };
                    menu.Show();
                }));
            }
        }

        private void btnOffline_Click(object sender, EventArgs e)
        {
            // The offline receipt opens on top without hiding or closing the login form.
            new frmRecebMercOffline().Show();
        }

        private void btnSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void txtCampo_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // The arguments mean forward, tab stops only, no nesting and wrap, so focus
                // follows TabIndex, for example from Código (0) to Loja (1).
                this.SelectNextControl((Control)sender, true, true, false, true);
            }
        }

        private void txtSenha_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                this.btnEntrar_Click(null, null);
            }
        }

        private void txtLoja_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Both sides are plain comparisons, so the single | gives the same result as ||; '\b'
            // is backspace, and for example "x" is dropped while "5" gets through.
            e.Handled = !(char.IsNumber(e.KeyChar) | e.KeyChar == '\b');
        }
    }
}
