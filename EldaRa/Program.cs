using System;
using System.Windows.Forms;
using EldaRa.Forms;
using EldaRa.Classes;

namespace EldaRa
{
    internal static class Program
    {
        /// <summary>
        /// Ponto de entrada principal para o aplicativo.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            // Runs before login data is read and before any form opens.
            SQLite.GerarDatabase();

            SQLite.ObterDadosLogin();

            // Blocks until the login form closes.
            Application.Run(new frmLogin());
            Application.Exit();
        }
    }
}
