/*
 * String extension methods that let the XML builders write conversions in call-chain form; most of
 * them forward to Converte or ZenlenexXml, while the Guid, nullable int and alphanumeric helpers
 * work on the text directly.
 */
using System;
using System.Linq;

namespace Zenlenex_Framework.Util
{
    /// <summary>
    /// Extensões de texto usadas pelos montadores de XML.
    /// </summary>
    public static class Extensoes
    {
        public static string CString(this string xTexto)
        {
            return Converte.CString(xTexto);
        }

        public static int CInt(this string xTexto)
        {
            return Converte.CInt(xTexto);
        }

        public static DateTime CDate(this string xTexto)
        {
            return Converte.CDate(xTexto);
        }

        public static DateTime? CDateNullable(this string xTexto)
        {
            return Converte.CDateNullable(xTexto);
        }

        /// <summary>
        /// O Guid do texto, ou null quando o texto não é um Guid.
        /// </summary>
        public static Guid? CGuid(this string xTexto)
        {
            Guid lGuid;
            // TryParse fails on null, empty or malformed text, so each of those gives null rather
            // than an exception.
            return Guid.TryParse(xTexto, out lGuid) ? lGuid : (Guid?)null;
        }

        public static int? ToIntNullable(this string xTexto)
        {
            int lValor;
            // "12" gives 12, while "12a", null or a value beyond the Int32 range gives null.
            return int.TryParse(xTexto, out lValor) ? lValor : (int?)null;
        }

        public static string ToAlphaNumericString(this string xTexto)
        {
            // Letters are kept even when accented, so "12.345-6" becomes "123456"; null gives an
            // empty string.
            return new string((xTexto ?? string.Empty).Where(char.IsLetterOrDigit).ToArray());
        }

        public static string RetTag(this string xXml, string xTag)
        {
            return ZenlenexXml.RetTag(xXml, xTag);
        }
    }
}
