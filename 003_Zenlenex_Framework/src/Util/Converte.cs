using System;
using System.Globalization;
using System.Text;
using System.Xml.Linq;

namespace Zenlenex_Framework.Util
{
    /// <summary>
    /// Conversões tolerantes usadas pelos montadores de XML: um valor nulo, DBNull ou inválido
    /// vira o valor padrão do tipo em vez de lançar exceção.
    /// </summary>
    public static class Converte
    {
        /// <summary>
        /// Formatos de data de CStringDate.
        /// </summary>
        public enum TipoData
        {
            Iso = 0,
            TD_AAAAMMDD = 1
        }

        private static readonly CultureInfo CulturaBR = new CultureInfo("pt-BR");

        private static bool Vazio(object xValor)
        {
            return xValor == null || xValor == DBNull.Value || (xValor is string && string.IsNullOrWhiteSpace((string)xValor));
        }

        public static string CString(object xValor)
        {
            return Vazio(xValor) ? string.Empty : Convert.ToString(xValor, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Texto do valor cortado em xTamanho caracteres.
        /// </summary>
        public static string CString(object xValor, int xTamanho)
        {
            string lTexto = CString(xValor);
            return lTexto.Length > xTamanho ? lTexto.Substring(0, xTamanho) : lTexto;
        }

        /// <summary>
        /// Lê o decimal com vírgula como separador (um texto sem vírgula é lido com ponto) e
        /// arredonda em xCasas casas.
        /// </summary>
        public static decimal CDecimal(object xValor, int xCasas)
        {
            decimal lValor = 0;
            if (Vazio(xValor))
                return 0;
            if (xValor is string)
            {
                string lTexto = ((string)xValor).Trim();
                CultureInfo lCultura = lTexto.Contains(",") ? CulturaBR : CultureInfo.InvariantCulture;
                if (!decimal.TryParse(lTexto, NumberStyles.Number, lCultura, out lValor))
                    return 0;
            }
            else
            {
                try { lValor = Convert.ToDecimal(xValor, CultureInfo.InvariantCulture); }
                catch { return 0; }
            }
            // Reescrito com xCasas casas, para que ToString() mostre sempre essa precisão.
            return decimal.Parse(Math.Round(lValor, xCasas, MidpointRounding.AwayFromZero).ToString("F" + xCasas, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        public static int CInt(object xValor)
        {
            return (int)CLong(xValor);
        }

        public static int ToInt(object xValor)
        {
            return CInt(xValor);
        }

        public static long CLong(object xValor)
        {
            if (Vazio(xValor))
                return 0;
            try
            {
                return Convert.ToInt64(CDecimal(xValor, 0));
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Verdadeiro para true, "true", "S", "SIM" ou um número diferente de zero.
        /// </summary>
        public static bool CBool(object xValor)
        {
            if (Vazio(xValor))
                return false;
            if (xValor is bool)
                return (bool)xValor;
            string lTexto = CString(xValor).Trim().ToUpperInvariant();
            if (lTexto == "TRUE" || lTexto == "S" || lTexto == "SIM")
                return true;
            return CDecimal(lTexto, 4) != 0;
        }

        /// <summary>
        /// Converte em data (cultura atual, depois pt-BR, depois invariante); um texto com fuso (ex. 2026-12-13T10:00:00-03:00) mantém a hora
        /// local escrita. Vazio ou inválido dá DateTime.Now quando xDataAtual, senão MinValue.
        /// </summary>
        public static DateTime CDate(object xValor, bool xDataAtual = false)
        {
            DateTime? lData = CDateNullable(xValor);
            return lData ?? (xDataAtual ? DateTime.Now : DateTime.MinValue);
        }

        public static DateTime? CDateNullable(object xValor)
        {
            if (Vazio(xValor))
                return null;
            if (xValor is DateTime)
                return (DateTime)xValor;
            if (xValor is DateTimeOffset)
                return ((DateTimeOffset)xValor).DateTime;
            string lTexto = CString(xValor).Trim();
            DateTimeOffset lOffset;
            if (lTexto.Length > 10 && lTexto[10] == 'T' && DateTimeOffset.TryParse(lTexto, CultureInfo.InvariantCulture, DateTimeStyles.None, out lOffset))
                return lOffset.DateTime;
            DateTime lData;
            if (DateTime.TryParse(lTexto, CultureInfo.CurrentCulture, DateTimeStyles.None, out lData))
                return lData;
            if (DateTime.TryParse(lTexto, CulturaBR, DateTimeStyles.None, out lData))
                return lData;
            if (DateTime.TryParse(lTexto, CultureInfo.InvariantCulture, DateTimeStyles.None, out lData))
                return lData;
            return null;
        }

        public static DateTime CDateElement(XElement xElemento)
        {
            return CDate(xElemento?.Value);
        }

        public static Guid CGuidEmpty(object xValor)
        {
            if (xValor is Guid)
                return (Guid)xValor;
            Guid lGuid;
            return Guid.TryParse(CString(xValor), out lGuid) ? lGuid : Guid.Empty;
        }

        /// <summary>
        /// Hexadecimal (minúsculo) dos bytes UTF-8 do texto, como pede o QR Code da NFC-e.
        /// </summary>
        public static string CHex(string xTexto)
        {
            StringBuilder lHex = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(xTexto ?? string.Empty))
                lHex.Append(b.ToString("x2"));
            return lHex.ToString();
        }

        /// <summary>
        /// Escreve o decimal com xCasas casas e vírgula como separador, sem milhar. Zero vira
        /// texto vazio, para que o campo opcional fique fora do XML.
        /// </summary>
        public static string CStringDecimal(decimal xValor, int xCasas)
        {
            if (Math.Round(xValor, xCasas, MidpointRounding.AwayFromZero) == 0)
                return string.Empty;
            return Math.Round(xValor, xCasas, MidpointRounding.AwayFromZero).ToString("F" + xCasas, CulturaBR);
        }

        /// <summary>
        /// Data como ano, mês e dia separados por xSeparador (AAAA-MM-DD com "-").
        /// </summary>
        public static string CStringDate(DateTime xData, TipoData xTipo, string xSeparador)
        {
            return xData.ToString("yyyy'" + xSeparador + "'MM'" + xSeparador + "'dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Data e hora no formato UTC do leiaute (AAAA-MM-DDThh:mm:ss-03:00), com xGmt horas
        /// atrás de Greenwich.
        /// </summary>
        public static string CStringDateGmt(DateTime xData, string xSeparador, int xGmt)
        {
            string lFuso = (xGmt > 0 ? "-" : "+") + Math.Abs(xGmt).ToString("00") + ":00";
            return CStringDate(xData, TipoData.Iso, xSeparador) + "T" + xData.ToString("HH:mm:ss", CultureInfo.InvariantCulture) + lFuso;
        }

        public static string CStringAtributo(XAttribute xAtributo)
        {
            return xAtributo == null ? string.Empty : xAtributo.Value;
        }
    }
}
