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
            // O repositório do Mono não liga ao certificado uma chave RSA cujos números sejam
            // mais curtos que o normal (expoente privado com zero à esquerda): gera outra.
            do
                Roda(xPasta, "openssl", "genrsa -out " + chave + " 2048");
            while (!ChaveCompleta(Roda(xPasta, "openssl", "rsa -in " + chave + " -noout -text")));
            if (xValidade != null)
            {
                Roda(xPasta, "openssl", "req -new -key " + chave + " " + xValidade + " -subj \"/CN=" + xNome + "\" -out " + cert);
            }
            else
            {
                // Vencido: assinado com validade de -1 dia (notAfter ontem).
                Roda(xPasta, "openssl", "req -new -key " + chave + " -subj \"/CN=" + xNome + "\" -out " + cert + ".csr");
                Roda(xPasta, "openssl", "x509 -req -days -1 -in " + cert + ".csr -signkey " + chave + " -out " + cert);
            }
            Roda(xPasta, "openssl", "pkcs12 -export -in " + cert + " -inkey " + chave + " -out " + pfx + " -passout pass:1234 -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
            Roda(xPasta, "certmgr", "-add -c -p 1234 My " + pfx);
        }

        /// <summary>
        /// Cada número da chave (texto do openssl rsa -text) tem o tamanho cheio: o módulo e o
        /// expoente privado 256 bytes, os primos e seus derivados 128.
        /// </summary>
        private static bool ChaveCompleta(string xTexto)
        {
            foreach (string bloco in System.Text.RegularExpressions.Regex.Split(xTexto, @"\n(?=\w)"))
            {
                string nome = bloco.Split(':')[0].Trim();
                string hex = System.Text.RegularExpressions.Regex.Replace(bloco.Substring(bloco.IndexOf(':') + 1), "[^0-9a-f]", "").TrimStart('0');
                int esperado = nome == "modulus" || nome == "privateExponent" ? 256 : nome.StartsWith("prime") || nome.StartsWith("exponent") || nome == "coefficient" ? 128 : 0;
                if (esperado > 0 && (hex.Length + 1) / 2 != esperado)
                    return false;
            }
            return true;
        }

        private static string Roda(string xPasta, string xPrograma, string xArgumentos)
        {
            var info = new ProcessStartInfo(xPrograma, xArgumentos) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = xPasta;
            using (var p = Process.Start(info))
            {
                string saida = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new Exception(xPrograma + " " + xArgumentos + ": " + saida);
                return saida;
            }
        }
    }
}
