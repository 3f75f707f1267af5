/*
 * Runs one NF-e through the library from the command line, checking each step's RetNumero/RetTexto
 * pair with Passo and stopping at the first failure. The exit code is 2 for missing arguments, 1
 * for a failed step and 0 once the procNFe file is written.
 */
using System;
using System.IO;
using System.Threading;
using FenmeVex.v310;
using FenmeVex.v310.Esquema.PL008d;
using Zenlenex_Framework.Util;

namespace FenmeVex.Exemplo
{
    /// <summary>
    /// Exemplo do FenmeVex de ponta a ponta: TXT -> NF-e 3.10 -> assinatura -> lote -> validação
    /// -> envio à SEFAZ -> protocolo -> procNFe em arquivo.
    /// Uso: FenmeVex.Exemplo.exe nota.txt "nome do certificado" [url da SEFAZ] [saida.xml]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Uso: FenmeVex.Exemplo.exe nota.txt \"nome do certificado\" [url da SEFAZ] [saida.xml]");
                return 2;
            }
            // Without a third argument the requests go to a local endpoint on port 8765.
            string url = args.Length > 2 ? args[2] : "http://127.0.0.1:8765/nfe";
            string saida = args.Length > 3 ? args[3] : "nfeProc.xml";
            var arquivos = new Arquivos();

            string nfe = arquivos.xmlAutorizacao(File.ReadAllText(args[0]));
            if (!Passo("Conversão do TXT", arquivos.RetNumero, arquivos.RetNumero == 0 ? "NF-e 3.10 gerada" : arquivos.RetTexto)) return 1;
            // int.Parse throws if cUF is missing, because RetTag then gives an empty string.
            int cUF = int.Parse(nfe.RetTag("cUF"));

            var xml = new ZenlenexXml();
            // If no certificate is found, the null value fails inside the try of AssinarXML, and
            // the error comes back as RetNumero 1.
            string assinada = xml.AssinarXML(nfe, new Certificado().RetornarCertificado(args[1]), "infNFe");
            if (!Passo("Assinatura", xml.RetNumero, xml.RetNumero == 0 ? "assinada com " + args[1] : xml.RetTexto)) return 1;

            string lote = arquivos.xmlLote(assinada, 1);
            if (!Passo("Lote", arquivos.RetNumero, arquivos.RetTexto)) return 1;

            bool valido = ValidaXml.ValidaArq(ValidaXml.tpValida.Lote, lote, out string erros);
            if (!Passo("Validação", valido ? 0 : 1, valido ? "lote válido" : erros)) return 1;

            var servicos = new Servicos();
            servicos.NFeAutorizacao(url, cUF, args[1], lote, out string recibo, out _, out string status, out _);
            // Only cStat 103 (lot received) counts as success; any other status fails the step
            // even when RetNumero is 0.
            if (!Passo("Envio", status == "103" ? servicos.RetNumero : 1, servicos.RetTexto + " Recibo: " + recibo)) return 1;

            string retorno = string.Empty;
            // Polls at most five times, half a second apart. It keeps going while no answer has
            // arrived or the status is 105, so a non-empty answer with any other status ends the
            // loop early.
            for (int tentativa = 0; tentativa < 5 && (retorno == string.Empty || status == "105"); tentativa++)
            {
                Thread.Sleep(500);
                retorno = servicos.NFeRetAutorizacao(url, cUF, args[1], arquivos.xmlRetAutorizacao(int.Parse(nfe.RetTag("tpAmb")), recibo), out string protocolo, out _, out status, out _, out _);
                Console.WriteLine("    protocolo: " + protocolo);
            }
            // Only 100 (authorized) passes; a rejection or a status still at 105 after five tries
            // fails here.
            if (!Passo("Protocolo", status == "100" ? servicos.RetNumero : 1, servicos.RetTexto)) return 1;

            string proc = arquivos.xmlProcNFe(assinada, retorno);
            if (!Passo("procNFe", arquivos.RetNumero, arquivos.RetTexto)) return 1;
            File.WriteAllText(saida, proc);
            Console.WriteLine("procNFe gravado em " + Path.GetFullPath(saida));
            return 0;
        }

        private static bool Passo(string xPasso, int xRetNumero, string xRetTexto)
        {
            Console.WriteLine(xPasso + ": RetNumero=" + xRetNumero + " RetTexto=" + xRetTexto);
            // Every step is printed whether it succeeds or not.
            return xRetNumero == 0;
        }
    }
}
