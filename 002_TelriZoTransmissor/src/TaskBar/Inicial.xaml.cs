/*
 * Tray content that shows the configured domain and the assembly version; SetTexto replaces the
 * description line.
 */
using H.NotifyIcon;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;

namespace TelriZo.Transmissor.TaskBar
{
    /// <summary>
    /// Interação lógica para Inicial.xaml
    /// </summary>
    public partial class Inicial
    {
        public Inicial()
        {
            InitializeComponent();

            Version ver = Assembly.GetExecutingAssembly().GetName().Version;

            txtCod.Text = Transmissor.Code.Configuracoes.Dominio; 
            txtVersao.Text =  ver.Major.ToString("0") + "." + ver.Minor.ToString("00") + "." + ver.Build.ToString("00") + "." + ver.Revision.ToString("000");


        }

        public void SetTexto(String xTexto)
        {
            this.txtDescricao.Text = xTexto;
        }

    }
}
