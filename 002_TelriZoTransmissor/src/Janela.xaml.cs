/*
 * Holds startup until a validated domain exists, then starts the background tasks from the
 * framework and polls Configuracoes once a second to show their status. The alias makes Task mean
 * the framework class.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using TelriZo.Transmissor.Code;
using Task = Zenlenex_Framework.Util.Task;

namespace TelriZo.Transmissor
{
    /// <summary>
    /// Janela principal: pede e confere o domínio, inicia as threads do hub e da fila (e a da
    /// pasta de troca de arquivos) e mostra o status delas; o ícone de bandeja abre o Inicial.
    /// </summary>
    public partial class Janela : Window
    {
        public Janela()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // O domínio é pedido até o serviço master confirmá-lo; Esc encerra o programa.
            while (string.IsNullOrEmpty(Configuracoes.Dominio))
            {
                // With a TextBox in the button set, the typed text comes back as the result and is
                // used as the domain.
                string xDominio = Configuracoes.MostrarMensagem("Domínio", "Informe o domínio do cliente.", Mensagem.TpMensagem.Pergunta, new[] { "TextBox", "OK" }, "", this);
                if (xDominio == "COMMAND_EXIT")
                {
                    Application.Current.Shutdown();
                    // Shutdown does not stop this method, so the return keeps the tasks and the
                    // timer from starting.
                    return;
                }
                // A failed validation only shows an error. The loop ends once
                // Configuracoes.Dominio holds a value.
                if (!Configuracoes.Registro_Validar_Dominio(xDominio))
                    Configuracoes.MostrarMensagem("Domínio", "O domínio " + xDominio + " não foi validado.", Mensagem.TpMensagem.Erro);
            }

            Configuracoes.ThReceberMensagem = new Task(Configuracoes.ThreadRecebeMensagem);
            Configuracoes.ThReceberMensagem.Iniciar();
            Configuracoes.ThProcessarFila = new Task(() => Configuracoes.ThreadProcessaFila());
            Configuracoes.ThProcessarFila.Iniciar();
            // The folder task starts only when a file-exchange path is configured, and no
            // reference to it is kept.
            if (!string.IsNullOrEmpty(Configuracoes.LocalTrocaArquivos))
                new Task(Configuracoes.Registro_VerificarDiretorioEmissor).Iniciar();

            DispatcherTimer xTimerStatus = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            // DispatcherTimer ticks on the UI thread, so the handler can set the controls
            // directly. Popup text example: status S with an empty message shows just S, and with
            // message M it shows S - M.
            xTimerStatus.Tick += (s, a) =>
            {
                TxtStatus.Text = Configuracoes.Status.ToString();
                TxtMensagem.Text = Configuracoes.Mensagem;
                PopupInicial.SetTexto(Configuracoes.Status + (string.IsNullOrEmpty(Configuracoes.Mensagem) ? "" : " - " + Configuracoes.Mensagem));
            };
            xTimerStatus.Start();
        }

        private void BtnTestarCertificado_Click(object sender, RoutedEventArgs e)
        {
            Configuracoes.Registro_TestarCertificado();
        }

        private void BtnLimpar_Click(object sender, RoutedEventArgs e)
        {
            // Only the answer Sim clears the settings.
            if (Configuracoes.MostrarMensagem("Limpar Configurações", "Limpar as configurações? O domínio será pedido no próximo início.", Mensagem.TpMensagem.Pergunta) == "Sim")
                Configuracoes.Registro_Limpar_Variaveis();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Releases the tray icon when the window closes.
            IconeBandeja.Dispose();
        }
    }
}
