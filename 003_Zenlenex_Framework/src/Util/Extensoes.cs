using System.Linq;

namespace Zenlenex_Framework.Util
{
    /// <summary>
    /// Extensões de texto usadas pelos montadores de XML.
    /// </summary>
    public static class Extensoes
    {
        public static int? ToIntNullable(this string xTexto)
        {
            int lValor;
            return int.TryParse(xTexto, out lValor) ? lValor : (int?)null;
        }

        public static string ToAlphaNumericString(this string xTexto)
        {
            return new string((xTexto ?? string.Empty).Where(char.IsLetterOrDigit).ToArray());
        }

        public static string RetTag(this string xXml, string xTag)
        {
            return ZenlenexXml.RetTag(xXml, xTag);
        }
    }
}
