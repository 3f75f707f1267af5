/*
 * A reusable dialog. Registro_IniciarForm fills the title, message, icon, a row of buttons and an
 * optional text box, and the caller reads the answer from Retorno once the window is hidden.
 * Buttons and the text box are copies of the hidden templates BtnRef and TxtRef, laid out in
 * GridBotoes and GridTextBox. A click, Enter or Escape sets Retorno and calls Registro_Fechar,
 * which clears the controls and hides the window after 50 ms instead of closing it, so the same
 * instance can be filled again. During the build the window stays at opacity 0 until a 50 ms timer
 * moves focus and shows it.
 */
using Zenlenex_Framework.WPF.Toolkit;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace TelriZo.Transmissor
{
    /// <summary>
    /// Lógica interna para Mensagem.xaml
    /// </summary>
    public partial class Mensagem : Window
    {
        #region WinProprios

        /// <summary>
        /// Builds the XAML content and fills it straight away; the instance can later be refilled
        /// through Registro_IniciarForm.
        /// </summary>
        public Mensagem(string Titulo, string Mensagem, TpMensagem Tipo, String[] Botoes, String Default, Object TagForm, Boolean PossuiBackground)
        {
            InitializeComponent();
            Registro_IniciarForm(Titulo, Mensagem, Tipo, Botoes, Default, TagForm, PossuiBackground);
        }

        /// <summary>
        /// Hide, not Close, keeps the window object alive so Registro_IniciarForm can be called on
        /// it again; Retorno is not touched here.
        /// </summary>
        public void Registro_Fechar()
        {
            Registro_Limpar();
            this.Opacity = 0;
            DispatcherTimer _TimerFechar = new DispatcherTimer();
            _TimerFechar.Tick += new EventHandler((s, e) =>
            {
                ((DispatcherTimer)s).Stop();
                this.Hide();
            });
            _TimerFechar.Interval = new TimeSpan(0, 0, 0, 0, 50);
            _TimerFechar.Start();

        }

        public void Registro_Limpar()
        {
            // Removes the buttons and text boxes created by the previous fill, so they do not pile
            // up across reuses.
            GridBotoes.Children.Clear();
            GridTextBox.Children.Clear();
            ImgMensagem.Visibility = System.Windows.Visibility.Hidden;
            this.TxtTitulo.Text = String.Empty;
            this.TxtMensagem.Text = String.Empty;
        }

        public void Registro_IniciarForm(string Titulo, string Mensagem, TpMensagem Tipo, String[] Botoes, String Default, Object TagForm, Boolean PossuiBackground)
        {
            Registro_Limpar();
            // Re-queries and reapplies the palette on every fill, and must come before the
            // ImagePrimaria_Loaded call below, which reads cCorZenlenex.
            Transmissor.Code.Configuracoes.Cor_Transmissor.InicializarCores(this);
            TxtPadrao = null;
            BtnPadrao = null;
            // Stays empty until a button, Enter or Escape sets it.
            Retorno = String.Empty;
            // A null TagForm keeps the Tag from an earlier fill.
            if (TagForm != null)
            {
                this.Tag = TagForm;
            }
            TxtTitulo.Text = Titulo;
            TxtMensagem.Text = Mensagem;

            ImgMensagem.Source = RetornaImagem(Tipo);
            ImgMensagem.Visibility = Visibility.Visible;
            // Vazio has no image (RetornaImagem returns null), so the icon collapses to zero width
            // and margin; other types restore the size below.
            if (Tipo == TpMensagem.Vazio)
            {
                ImgMensagem.Width = 0;
                ImgMensagem.Margin = new Thickness(0);
                ImgMensagem.Visibility = Visibility.Hidden;
            }
            else
            {
                // Width and margin as in Mensagem.xaml, in case a Vazio message zeroed them.
                ImgMensagem.Width = 48;
                ImgMensagem.Margin = new Thickness(0, 0, 10, 0);
                // Called directly rather than as a Loaded event, so the icon picks up the palette
                // just loaded.
                Transmissor.Code.Configuracoes.Cor_Transmissor.ImagePrimaria_Loaded(ImgMensagem, null);
            }

            GridBotoes.ColumnDefinitions.Clear();
            GridBotoes.RowDefinitions.Clear();
            GridBotoes.RowDefinitions.Add(new RowDefinition());

            GridTextBox.ColumnDefinitions.Clear();
            GridTextBox.RowDefinitions.Clear();
            GridTextBox.RowDefinitions.Add(new RowDefinition());

            bool xPossuiTextBox = false;
            // This first pass sizes the grids. The first "TextBox" entry adds the single text-box
            // column; every other entry, including any later "TextBox", adds a button column.
            foreach (string b in Botoes)
            {
                if ((b == "TextBox") && (!xPossuiTextBox))
                {
                    GridTextBox.ColumnDefinitions.Add(new ColumnDefinition());
                    xPossuiTextBox = true;
                }
                else
                {
                    GridBotoes.ColumnDefinitions.Add(new ColumnDefinition());
                }
            }
            // Buttons are placed from the last column down, so the first caption ends up on the
            // right. Example: {"Sim", "Não"} gives two columns, with Sim in column 1 and Não in
            // column 0.
            int ContadorColuna = GridBotoes.ColumnDefinitions.Count - 1;

            // The templates are hidden before cloning, so each clone is serialized as hidden and
            // is shown explicitly below.
            BtnRef.Visibility = Visibility.Hidden;
            TxtRef.Visibility = Visibility.Hidden;
            foreach (string b in Botoes)
            {
                if (b != "TextBox")
                {
                    // Copies BtnRef by writing it to XAML and reading it back. XamlWriter does not
                    // carry event handlers, so Click is attached here, and Template and brushes
                    // are reassigned from BtnRef.
                    Button NovoBotao = (Button)System.Windows.Markup.XamlReader.Load(System.Xml.XmlReader.Create(new System.IO.StringReader(System.Windows.Markup.XamlWriter.Save(BtnRef))));
                    NovoBotao.Content = b;
                    NovoBotao.Visibility = Visibility.Visible;
                    NovoBotao.Margin = BtnRef.Margin;
                    NovoBotao.Template = BtnRef.Template;
                    NovoBotao.Background = BtnRef.Background;
                    NovoBotao.BorderBrush = BtnRef.BorderBrush;
                    NovoBotao.BorderThickness = BtnRef.BorderThickness;
                    NovoBotao.Foreground = BtnRef.Foreground;
                    NovoBotao.Padding = BtnRef.Padding;
                    NovoBotao.Click += new RoutedEventHandler(btn_Click);
                    // Default picks the focused button by its caption; if no caption matches,
                    // BtnPadrao stays null and no button gets focus.
                    if (b == Default)
                    {
                        BtnPadrao = NovoBotao;
                    }
                    Grid.SetColumn(NovoBotao, ContadorColuna);
                    Grid.SetRow(NovoBotao, 0);
                    GridBotoes.Children.Add(NovoBotao);
                    ContadorColuna--;
                }
                else
                {
                    TextBox NovoTextBox = (TextBox)System.Windows.Markup.XamlReader.Load(System.Xml.XmlReader.Create(new System.IO.StringReader(System.Windows.Markup.XamlWriter.Save(TxtRef))));
                    NovoTextBox.Visibility = Visibility.Visible;
                    NovoTextBox.Margin = TxtRef.Margin;
                    NovoTextBox.Template = TxtRef.Template;
                    NovoTextBox.Background = TxtRef.Background;
                    NovoTextBox.BorderBrush = TxtRef.BorderBrush;
                    NovoTextBox.BorderThickness = TxtRef.BorderThickness;
                    NovoTextBox.Padding = TxtRef.Padding;
                    NovoTextBox.Foreground = TxtRef.Foreground;
                    NovoTextBox.PreviewKeyDown += new KeyEventHandler(txt_PreviewKeyDown);
                    // For a text box, Default is the initial text rather than a button caption.
                    NovoTextBox.Text = Default;

                    // With several "TextBox" entries, each copy goes to column 0 of GridTextBox
                    // and TxtPadrao ends up as the last one.
                    TxtPadrao = NovoTextBox;
                    Grid.SetColumn(NovoTextBox, 0);
                    Grid.SetRow(NovoTextBox, 0);
                    GridTextBox.Children.Add(NovoTextBox);
                }
            }

            // Only made visible here; a fill without a text box leaves whatever visibility the
            // XAML or an earlier fill set.
            if (xPossuiTextBox) { GridTextBox.Visibility = Visibility.Visible; }

            if (PossuiBackground)
            {
                BrdBackground.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                BrdBackground.Visibility = System.Windows.Visibility.Hidden;
            }

            // Kept transparent until the timer below fires one 50 ms tick later. It then focuses
            // the text box if there is one, otherwise the default button, and shows the window.
            this.Opacity = 0;
            DispatcherTimer _TimerFoco = new DispatcherTimer();
            _TimerFoco.Tick += new EventHandler((s, e) =>
            {
                if (!xPossuiTextBox)
                {
                    if (BtnPadrao != null) 
                    {
                        BtnPadrao.Focus();
                    }
                }
                else
                {
                    if (TxtPadrao != null) 
                    {
                        TxtPadrao.Focus();
                    }
                }
                this.Opacity = 1;
                ((DispatcherTimer)s).Stop();
            });
            _TimerFoco.Interval = new TimeSpan(0, 0, 0, 0, 50);
            _TimerFoco.Start();

        }

        /// <summary>
        /// Enter returns the typed text, and Escape returns the sentinel "COMMAND_EXIT". Marking
        /// the key handled keeps it from reaching other handlers; all other keys pass through
        /// untouched.
        /// </summary>
        private void txt_PreviewKeyDown(Object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                Retorno = ((TextBox)sender).Text;
                Registro_Fechar();
            }
            else if (e.Key == Key.Escape)
            {
                e.Handled = true;
                Retorno = "COMMAND_EXIT";
                Registro_Fechar();
            }
        }

        #endregion

        #region Funcoes
        /// <summary>
        /// The caller's answer: a button caption, the text-box text or "COMMAND_EXIT". Each
        /// Registro_IniciarForm resets it to empty.
        /// </summary>
        public String Retorno { get; set; }


        /// <summary>
        /// Maps a type to an icon packed as a resource in the TelriZo.Transmissor assembly; Vazio
        /// and any value without a case give null. Each call loads a new ImageSource.
        /// </summary>
        public System.Windows.Media.ImageSource RetornaImagem(TpMensagem Tipo)
        {
            switch (Tipo)
            {
                case TpMensagem.Pergunta:
                    return (ImageSource)new ImageSourceConverter().ConvertFrom(new Uri("pack://application:,,,/TelriZo.Transmissor;Component/Images/Pergunta.png"));
                case TpMensagem.Erro:
                    return (ImageSource)new ImageSourceConverter().ConvertFrom(new Uri("pack://application:,,,/TelriZo.Transmissor;Component/Images/Erro.png"));
                case TpMensagem.Alerta:
                    return (ImageSource)new ImageSourceConverter().ConvertFrom(new Uri("pack://application:,,,/TelriZo.Transmissor;Component/Images/Alerta.png"));
                case TpMensagem.Sucesso:
                    return (ImageSource)new ImageSourceConverter().ConvertFrom(new Uri("pack://application:,,,/TelriZo.Transmissor;Component/Images/Sucesso.png"));
                default:
                    return null;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Vazio means no icon; Registro_IniciarForm hides the image and collapses its width and
        /// margin.
        /// </summary>
        public enum TpMensagem
        {
            Vazio,
            Alerta,
            Pergunta,
            Erro,
            Sucesso,
        }
        #endregion

        /// <summary>
        /// Set on each fill: TxtPadrao is the created text box and BtnPadrao the button whose
        /// caption equals Default; both are null when absent.
        /// </summary>
        private TextBox TxtPadrao;
        private Button BtnPadrao;
        protected void btn_Click(Object sender, EventArgs e)
        {
            // When a text box exists, every button returns its text rather than the button's
            // caption. With {"TextBox", "OK", "Cancelar"}, clicking Cancelar also returns the
            // typed text.
            if (TxtPadrao != null)
            {
                this.Retorno = TxtPadrao.Text;
            }
            else
            {
                this.Retorno = ((Button)sender).Content.ToString();
            }

            Registro_Fechar();
        }

        private void window_KeyDown(object sender, KeyEventArgs e)
        {
            // Swallows the key only while the window is visible and TxtMensagem is null; Left,
            // Right and Tab always pass through.
            if((this.Visibility == Visibility.Visible)
                && (e.Key != Key.Left)
                && (e.Key != Key.Right)
                && (e.Key != Key.Tab)
                && (TxtMensagem == null) )
            {
                e.Handled = true;
            }
        }
    }
}
