/*
 * Shows a maximized window with no control box, a bold title and a message, so the user waits
 * while work runs elsewhere. Mostrar sets the caption and both texts, then shows it; Fechar closes
 * it; FecharThread routes that close onto the form's own thread.
 */
namespace EldaRa.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Wait screen shown while a worker thread talks to the server. Mostrar and Fechar run on the
    /// UI thread; FecharThread may be called from the worker. Closing twice does nothing.
    /// </summary>
    public class frmAguarde : Form
    {
        private IContainer components;
        private Label lblTitulo;
        private Label lblMensagem;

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
            this.lblTitulo = new Label();
            this.lblMensagem = new Label();
            base.SuspendLayout();
            this.lblTitulo.Font = new Font("Tahoma", 9f, FontStyle.Bold);
            this.lblTitulo.ForeColor = Color.FromArgb(0x25, 0x41, 0x85);
            this.lblTitulo.Location = new Point(15, 40);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Size = new Size(210, 20);
            this.lblTitulo.TextAlign = ContentAlignment.TopCenter;
            this.lblMensagem.Location = new Point(15, 70);
            this.lblMensagem.Name = "lblMensagem";
            this.lblMensagem.Size = new Size(210, 90);
            this.lblMensagem.TextAlign = ContentAlignment.TopCenter;
            base.AutoScaleDimensions = new SizeF(96f, 96f);
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.ClientSize = new Size(240, 266);
            base.ControlBox = false;
            base.Controls.Add(this.lblTitulo);
            base.Controls.Add(this.lblMensagem);
            base.Location = new Point(0, 0);
            base.Name = "frmAguarde";
            this.Text = "Aguarde";
            base.WindowState = FormWindowState.Maximized;
            base.ResumeLayout(false);
        }

        public frmAguarde()
        {
            this.InitializeComponent();
        }

        public void Mostrar(string titulo, string mensagem)
        {
            this.Text = titulo;
            this.lblTitulo.Text = titulo;
            this.lblMensagem.Text = mensagem;
            base.Show();
            // Refresh repaints at once, so the texts appear even before control returns to the
            // message loop.
            this.Refresh();
        }

        public void Fechar()
        {
            if (!base.IsDisposed)
            {
                base.Close();
            }
        }

        public void FecharThread()
        {
            // Invoke needs a created handle, so a call before Show or after disposal is skipped
            // instead of throwing.
            if (base.IsHandleCreated && !base.IsDisposed)
            {
                base.Invoke(new EventHandler(delegate { this.Fechar(); }));
            }
        }
    }
}
