using System;
using System.Diagnostics;
using System.IO;

namespace FenmeVex.Tests
{
    /// <summary>
    /// Certificados dos testes: um válido hoje e um vencido ontem, feitos com openssl e
    /// instalados com o certmgr do Mono num repositório do próprio teste (XDG_CONFIG_HOME numa
    /// pasta temporária), como um usuário os teria no repositório Pessoal.
    /// </summary>
    public static class Certificados
    {
        public const string Valido = "FENMEVEX TESTE 11222333000181";
        public const string Vencido = "FENMEVEX VENCIDO 99888777000166";
        private static readonly Lazy<string> Pasta = new Lazy<string>(Instalar);

        public static void Preparar()
        {
            _ = Pasta.Value;
        }

        private static string Instalar()
        {
            string pasta = Path.Combine(Path.GetTempPath(), "fenmevex-testes-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", pasta);
            Cria(pasta, Valido, "-x509 -days 30");
            Cria(pasta, Vencido, null);
            return pasta;
        }

        private static void Cria(string xPasta, string xNome, string xValidade)
        {
            string chave = Path.Combine(xPasta, "k.pem"), cert = Path.Combine(xPasta, "c.pem"), pfx = Path.Combine(xPasta, "c.pfx");
            if (xValidade != null)
            {
                Roda(xPasta, "openssl", "req -newkey rsa:2048 -nodes " + xValidade + " -subj \"/CN=" + xNome + "\" -keyout " + chave + " -out " + cert);
            }
            else
            {
                // Vencido: assinado com validade de -1 dia (notAfter ontem).
                Roda(xPasta, "openssl", "req -newkey rsa:2048 -nodes -subj \"/CN=" + xNome + "\" -keyout " + chave + " -out " + cert + ".csr");
                Roda(xPasta, "openssl", "x509 -req -days -1 -in " + cert + ".csr -signkey " + chave + " -out " + cert);
            }
            Roda(xPasta, "openssl", "pkcs12 -export -in " + cert + " -inkey " + chave + " -out " + pfx + " -passout pass:1234 -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
            Roda(xPasta, "certmgr", "-add -c -p 1234 My " + pfx);
        }

        private static void Roda(string xPasta, string xPrograma, string xArgumentos)
        {
            var info = new ProcessStartInfo(xPrograma, xArgumentos) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = xPasta;
            using (var p = Process.Start(info))
            {
                string saida = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new Exception(xPrograma + " " + xArgumentos + ": " + saida);
            }
        }
    }
}
