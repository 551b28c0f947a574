/*
 * Exercises the goods-receipt screens, online (frmRecebMerc) and offline (frmRecebMercOffline),
 * typing one field at a time and pressing Enter as a user would. Abrir clears the shared
 * Tela.Mensagens list and sets Tela.Resposta before each screen opens, and Avisos reads those
 * messages back. The online tests check the JSON in Servidores.Registros(). The offline test
 * compares the Coletas folder before and after the run to find the one file written. The SQLite
 * product load decides which barcodes the item step accepts, and GerarDatabase,
 * GravarCargaProdutos or ObterCargaProdutos fill it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EldaRa.Classes;
using EldaRa.Forms;
using Valdenor.Dados.SQLite.Compact;
using Xunit;

namespace EldaRa.Tests
{
    public class RecebimentoTestes
    {
        /// <summary>
        /// The folder lies beside the assembly that holds frmRecebMercOffline, and the offline test
        /// looks for its output file there.
        /// </summary>
        private static readonly string Coletas = Path.Combine(Path.GetDirectoryName(typeof(frmRecebMercOffline).Assembly.Location), "Coletas");

        private static Form Abrir(Type tipo)
        {
            // The message list is shared and static, so it is cleared under its lock. That way
            // Avisos and EsperarMensagem see only what this screen shows.
            lock (Tela.Mensagens) Tela.Mensagens.Clear();
            // Resposta is static as well, so it is set back to Yes on every open, whatever an
            // earlier test left in it.
            Tela.Resposta = DialogResult.Yes;
            return Tela.Na(() => { var f = (Form)Activator.CreateInstance(tipo); f.Show(); return f; });
        }

        /// <summary>
        /// Each value is followed by the field's own KeyDown handler, named by the convention
        /// control name plus _KeyDown.
        /// </summary>
        private static void Digitar(Form tela, string campo, string texto)
        {
            Tela.Na(() => Tela.Campo<TextBox>(tela, campo).Text = texto);
            Tela.Enter(tela, campo + "_KeyDown");
        }

        /// <summary>Types a header, Enter on each field, as the user does.</summary>
        private static void Capa(Form tela, string nota, string cnpj, int dia, string pedido)
        {
            Digitar(tela, "txtNumNota", nota);
            Digitar(tela, "txtCNPJ", cnpj);
            // The day goes into December 2026. Day 10 is written to the offline file as 101226,
            // and the online JSON shows it as 10/12/2026.
            Tela.Na(() => Tela.Campo<DateTimePicker>(tela, "txtData").Value = new DateTime(2026, 12, dia));
            Tela.Enter(tela, "txtData_KeyDown");
            Digitar(tela, "txtNumPedido", pedido);
        }

        private static void Item(Form tela, string barra, string qtd, string qtdEmb)
        {
            Digitar(tela, "txtBarra", barra);
            Digitar(tela, "txtQtd", qtd);
            Digitar(tela, "txtQtdEmb", qtdEmb);
        }

        private static bool Pronta(Form tela, string painel)
        {
            // Both the panel and the form must be visible. Tests use this while a message or
            // another window may hide the form.
            return Tela.Na(() => Tela.Campo<Panel>(tela, painel).Visible && tela.Visible);
        }

        /// <summary>The first lines of the messages shown, each once.</summary>
        private static string[] Avisos()
        {
            // Only the first line of each message is kept, and repeats count once. A warning
            // raised twice still matches a one-element array.
            lock (Tela.Mensagens) return Tela.Mensagens.Select(m => m.Split('\n')[0]).Distinct().ToArray();
        }

        private static string[] Arquivos()
        {
            // A folder that does not exist yet yields an empty array, so the before and after
            // comparison also works on the first run.
            return Directory.Exists(Coletas) ? Directory.GetFiles(Coletas) : new string[0];
        }

        [Fact]
        public void RecebimentoOnlineDeDuasNotasChegaAoServidor()
        {
            Servidores.Entrar();
            Servidores.Reiniciar();
            Form tela = Abrir(typeof(frmRecebMerc));
            Tela.Chamar(tela, "btnNovo_Click", null, EventArgs.Empty);
            // A longer wait is given here than elsewhere, since opening a new receipt loads data
            // before pnlCapa shows.
            Tela.Esperar(() => Pronta(tela, "pnlCapa"), 60);

            // With day 11 the invoice check must fail. txtNumNota stays enabled and pnlItem
            // hidden, so the header is typed again with day 10.
            Capa(tela, "123456", "11222333000181", 11, "9001");
            Tela.EsperarMensagem("Nenhum recebimento foi encontrado");
            Tela.Esperar(() => tela.Visible);
            Assert.True(Tela.Na(() => Tela.Campo<TextBox>(tela, "txtNumNota").Enabled && !Tela.Campo<Panel>(tela, "pnlItem").Visible));
            Capa(tela, "123456", "11222333000181", 10, "9001");
            Tela.Esperar(() => Pronta(tela, "pnlItem"));
            Item(tela, "7891000001011", "2", "1");
            Item(tela, "7890000120005", "3.5", "2");
            // The receipt's second invoice, through the same header check.
            Tela.Na(() => Tela.Campo<TextBox>(tela, "txtNumNota").Enabled = true);
            Capa(tela, "654321", "45678901000175", 10, "9002");
            // A disabled txtNumNota with the form visible marks the second header as accepted.
            Tela.Esperar(() => Tela.Na(() => !Tela.Campo<TextBox>(tela, "txtNumNota").Enabled && tela.Visible));
            Item(tela, "7891000001059", "12", "1");

            Tela.Chamar(tela, "btnEncerrar_Click", null, EventArgs.Empty);
            Tela.EsperarMensagem("Recebimento gravado com sucesso");
            Tela.Esperar(() => Tela.Na(() => Tela.Campo<Button>(tela, "btnNovo").Enabled && tela.Visible));
            string reg = Servidores.Registros();
            // The header fields must appear in this order, with the date as dd/MM/yyyy.
            Assert.Contains("\"numNota\":\"123456\",\"cnpj\":\"11222333000181\",\"pedido\":\"9001\",\"dataRecebimento\":\"10/12/2026\"", reg);
            // Quantity 3.5 must be sent as a number with a dot, not as a string.
            Assert.Contains("{\"barra\":\"7891000001011\",\"qtdNota\":2,\"qtdEmb\":1},{\"barra\":\"7890000120005\",\"qtdNota\":3.5,\"qtdEmb\":2}", reg);
            // The second invoice carries its own item list, and the expected file name ends in its
            // order number 9002.
            Assert.Contains("\"detalhes\":[{\"barra\":\"7891000001059\",\"qtdNota\":12,\"qtdEmb\":1}],\"nomeArquivo\":\"ConferenciaColetorPM260_9002\"", reg);
            Assert.False(Pronta(tela, "pnlCapa"));
            Tela.Na(() => tela.Close());
        }

        [Fact]
        public void RecebimentoSemServidorAvisaEVoltaATela()
        {
            Servidores.Entrar();
            Form tela = Abrir(typeof(frmRecebMerc));
            // Catalogue load and invoice check, then the send, each with the server out of reach.
            Servidores.SemServidor(() =>
            {
                Tela.Chamar(tela, "btnNovo_Click", null, EventArgs.Empty);
                Tela.EsperarMensagem("Sem conexão com o servidor");
                Tela.Esperar(() => Pronta(tela, "pnlCapa"));
                Capa(tela, "123456", "11222333000181", 10, "9001");
                Tela.EsperarMensagem("Sem conexão com o servidor");
                Tela.Esperar(() => tela.Visible);
            });
            // The catalogue load failed while out of reach, so the barcode is written to the local
            // load directly. Without it the item step would refuse 7891000001011.
            Classes.SQLite.GravarCargaProdutos(new System.Collections.Generic.List<string> { "7891000001011" });
            // Only the order field is typed again; the header typed inside the first block is left
            // as it was.
            Digitar(tela, "txtNumPedido", "9001");
            Tela.Esperar(() => Pronta(tela, "pnlItem"));
            Item(tela, "7891000001011", "2", "1");
            Servidores.SemServidor(() =>
            {
                Tela.Chamar(tela, "btnEncerrar_Click", null, EventArgs.Empty);
                Tela.EsperarMensagem("Sem conexão com o servidor");
                Tela.Esperar(() => Tela.Campo<Button>(tela, "btnNovo").Enabled && tela.Visible);
            });
            Tela.Na(() => tela.Close());
        }

        [Fact]
        public void RecebimentoOfflineDeDuasNotasGravaOArquivo()
        {
            Classes.SQLite.GerarDatabase();
            var antes = Arquivos();
            Form tela = Abrir(typeof(frmRecebMercOffline));
            Tela.Chamar(tela, "btnNovo_Click", null, EventArgs.Empty);
            // The order number is left empty to raise its warning; it is then typed alone on the
            // next line.
            Capa(tela, "123456", "11222333000181", 10, "");
            Tela.EsperarMensagem("Digite o número do Pedido.");
            Digitar(tela, "txtNumPedido", "9001");
            Item(tela, "7891000001011", "2", "1");
            // Salvar button: first with an empty field.
            Tela.Na(() => { Tela.Campo<TextBox>(tela, "txtBarra").Text = "7890000000017"; Tela.Campo<TextBox>(tela, "txtQtd").Text = "5"; });
            Tela.Chamar(tela, "btnSalvarLocal_Click", null, EventArgs.Empty);
            Tela.EsperarMensagem("Preencha todos os campos.");
            Tela.Na(() => Tela.Campo<TextBox>(tela, "txtQtdEmb").Text = "1");
            Tela.Chamar(tela, "btnSalvarLocal_Click", null, EventArgs.Empty);
            Capa(tela, "654321", "45678901000175", 11, "9002");
            Item(tela, "7891000001059", "3.5", "12");
            Tela.Chamar(tela, "btnEncerrar_Click", null, EventArgs.Empty);

            // Single requires exactly one new file. The file is read and deleted before any
            // assertion, so a failed check leaves nothing behind in Coletas.
            string arquivo = Arquivos().Except(antes).Single();
            string[] linhas = File.ReadAllLines(arquivo);
            File.Delete(arquivo);
            Assert.Matches(@"/Coletas/\d{4}-\d\d-\d\d \d\d-\d\d-\d\d Recebimento de Mercadorias\.txt$", arquivo);
            // Each header line must carry today's date between commas, after the receipt date and
            // order number.
            string coleta = "," + DateTime.Now.ToString("dd/MM/yyyy") + ",";
            // Five lines are expected: two headers and three items, each item right after its own
            // invoice header.
            Assert.Equal(5, linhas.Length);
            Assert.StartsWith("123456,11222333000181,101226,9001" + coleta, linhas[0]);
            // The item saved with the button comes after the one typed in, with its quantity per
            // package 1.
            Assert.Equal(new[] { "7891000001011,2,1", "7890000000017,5,1" }, linhas.Skip(1).Take(2));
            Assert.StartsWith("654321,45678901000175,111226,9002" + coleta, linhas[3]);
            Assert.Equal("7891000001059,3.5,12", linhas[4]);
            // Each header line must end with a time in the form HH:mm:ss after a comma.
            Assert.Matches(@",\d\d:\d\d:\d\d$", linhas[3]);

            // A new receipt closed with no item writes no file.
            Tela.Chamar(tela, "btnNovo_Click", null, EventArgs.Empty);
            Capa(tela, "777", "24681357000140", 11, "9003");
            Tela.Chamar(tela, "btnEncerrar_Click", null, EventArgs.Empty);
            Tela.EsperarMensagem("Recebimento de Mercadorias finalizado, nenhum produto cadastrado.");
            // A receipt with no item must leave the folder exactly as it was before the test.
            Assert.Equal(antes, Arquivos());
            Tela.Na(() => tela.Close());
        }

        [Fact]
        public void CargaDeProdutosLeTodasAsPaginas()
        {
            Servidores.Entrar();
            Servicos.ObterCargaProdutos();
            using (var m = new Manipulador(Classes.SQLite.banco))
                Assert.Equal(12005L, m.ConsultarColuna("SELECT COUNT(*) FROM PRODUTOS"));
            Assert.True(Classes.SQLite.ExisteBarra("7890000120005"));
            // An empty page adds nothing.
            Classes.SQLite.GravarCargaProdutos(new System.Collections.Generic.List<string>());
        }

        [Theory]
        [InlineData("7891000001028", null)]
        [InlineData("1234", "Tamanho do Código de barras inválido")]
        [InlineData("123456789012345678901", "Tamanho do Código de barras inválido")]
        [InlineData("7899999999999", "Código de Barras não cadastrado na Carga de Produtos.")]
        public void BarraPrecisaDe5a20CaracteresEEstarNaCarga(string barra, string aviso)
        {
            // The database is rebuilt and only 7891000001028 is loaded, so any other valid-length
            // barcode is unknown.
            Classes.SQLite.GerarDatabase();
            Classes.SQLite.GravarCargaProdutos(new System.Collections.Generic.List<string> { "7891000001028" });
            Form tela = Abrir(typeof(frmRecebMerc));
            Digitar(tela, "txtBarra", barra);
            Assert.Equal(aviso == null ? new string[0] : new[] { aviso }, Avisos());
            // An accepted barcode fills txtQtd with 1, while a refused one leaves it empty. For
            // example, 1234 has only 4 characters and must be refused with txtQtd blank.
            Assert.Equal(aviso == null ? "1" : "", Tela.Na(() => Tela.Campo<TextBox>(tela, "txtQtd").Text));
            Tela.Na(() => tela.Close());
        }

        [Theory]
        [InlineData(typeof(frmRecebMerc), "11222333000181", true)]
        [InlineData(typeof(frmRecebMercOffline), "12345678901", true)]
        [InlineData(typeof(frmRecebMerc), "1122233300018", false)]
        [InlineData(typeof(frmRecebMercOffline), "11.222.333/0001-81", false)]
        public void CnpjTem14OuCpf11Caracteres(Type tipo, string cnpj, bool valido)
        {
            // Both screens must apply the same rule. 14 or 11 characters pass, while 13 digits or
            // a CNPJ with dots, slash and dash are refused.
            Form tela = Abrir(tipo);
            Digitar(tela, "txtCNPJ", cnpj);
            Assert.Equal(valido ? new string[0] : new[] { "CNPJ ou CPF do fornecedor inválido." }, Avisos());
            Tela.Na(() => tela.Close());
        }
    }
}
