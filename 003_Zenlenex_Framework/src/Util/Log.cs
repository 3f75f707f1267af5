using System;
using System.IO;

namespace Zenlenex_Framework.Util
{
    /// <summary>
    /// Grava textos de log na pasta Log ao lado do programa. SalvarLogDia e SalvarLog(nome, texto)
    /// só gravam com HabilitarLog ligado; SalvarLog(pasta, arquivo, texto) grava sempre.
    /// </summary>
    public static class Log
    {
        public static bool HabilitarLog { get; set; }

        public static string PastaLog
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log"); }
        }

        public static void SalvarLogDia(string xNome, string xTexto)
        {
            if (HabilitarLog)
                SalvarLog(PastaLog, xNome + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log", DateTime.Now.ToString("HH:mm:ss") + " " + xTexto);
        }

        /// <summary>
        /// Grava o texto no log geral do dia.
        /// </summary>
        public static void SalvarLogDia(string xTexto)
        {
            SalvarLogDia("Log", xTexto);
        }

        public static void SalvarLog(string xNome, string xTexto)
        {
            if (HabilitarLog)
                SalvarLog(PastaLog, xNome, xTexto);
        }

        public static void SalvarLog(string xPasta, string xArquivo, string xTexto)
        {
            try
            {
                Directory.CreateDirectory(xPasta);
                File.AppendAllText(Path.Combine(xPasta, xArquivo), xTexto + Environment.NewLine);
            }
            catch
            {
                // O log nunca interrompe quem o chama.
            }
        }
    }
}
