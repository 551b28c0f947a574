using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace EldaRa.Forms
{
    /// <summary>
    /// Shared by the Inventário, Cotação and Preço de Concorrentes screens: bold field labels and
    /// full-width buttons in the same column, and the reading of typed numbers.
    /// </summary>
    internal static class TelaColeta
    {
        internal static void Rotulo(Label rotulo, string nome, string texto, int y)
        {
            rotulo.Font = new Font("Tahoma", 7F, FontStyle.Bold);
            rotulo.Location = new Point(17, y);
            rotulo.Name = nome;
            rotulo.Size = new Size(192, 12);
            rotulo.Text = texto;
        }

        internal static void Botao(Button botao, string nome, string texto, Color cor, int y, EventHandler clique)
        {
            botao.BackColor = cor;
            botao.ForeColor = Color.White;
            botao.Location = new Point(17, y);
            botao.Name = nome;
            botao.Size = new Size(192, 26);
            botao.TabStop = false;
            botao.Text = texto;
            botao.Click += clique;
        }

        /// <summary>
        /// Reads an en-US number (dot for decimals), as the receipt screen does; on failure the
        /// message is shown and the field is selected again.
        /// </summary>
        internal static bool LerNumero(TextBox txt, string erro, out double valor)
        {
            if (double.TryParse(txt.Text, NumberStyles.Float, new CultureInfo("en-US"), out valor)) return true;
            MessageBox.Show(erro, " ERRO !", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            txt.Focus();
            txt.SelectAll();
            return false;
        }
    }
}
