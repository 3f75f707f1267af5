// Stand-in da SEFAZ (não é o serviço real): inicia o Simulador na porta da configuração.
using System;
using System.Configuration;

namespace SefazSimulador
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int porta = int.Parse(args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Porta"]);
            using (var simulador = new Simulador(porta))
            {
                simulador.Iniciar();
                Console.WriteLine("SEFAZ simulada em " + simulador.Endereco + " (Ctrl+C encerra)");
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
