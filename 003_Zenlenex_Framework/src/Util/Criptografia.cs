using System.Security.Cryptography;
using System.Text;

namespace Zenlenex_Framework.Util
{
    public static class Criptografia
    {
        /// <summary>
        /// SHA-1 do texto UTF-8, em hexadecimal minúsculo.
        /// </summary>
        public static string GerarHashSHA1(string xTexto)
        {
            using (SHA1 lSha = SHA1.Create())
            {
                StringBuilder lHex = new StringBuilder();
                foreach (byte b in lSha.ComputeHash(Encoding.UTF8.GetBytes(xTexto ?? string.Empty)))
                    lHex.Append(b.ToString("x2"));
                return lHex.ToString();
            }
        }
    }

    public static class Alinhamento
    {
        /// <summary>
        /// Alinha o texto à direita em xTamanho posições, completando à esquerda com xCaracter.
        /// </summary>
        public static string AlinhaDireita(string xTexto, string xCaracter, int xTamanho)
        {
            return (xTexto ?? string.Empty).PadLeft(xTamanho, string.IsNullOrEmpty(xCaracter) ? ' ' : xCaracter[0]);
        }
    }
}
