namespace Zenlenex_Framework.Util
{
    /// <summary>
    /// Guarda o primeiro campo obrigatório recusado pelos setters das estruturas; os Gerar*
    /// leem RetNumero/RetTexto e recusam montar a linha enquanto ele existir.
    /// </summary>
    public class Valida
    {
        public int RetNumero { get; set; }
        public string RetTexto { get; set; } = string.Empty;

        public string CValidaString(string xValor, string xCampo)
        {
            if (string.IsNullOrWhiteSpace(xValor))
                Recusa(xCampo);
            return xValor;
        }

        public int CValidaInt(int xValor, string xCampo)
        {
            if (xValor <= 0)
                Recusa(xCampo);
            return xValor;
        }

        private void Recusa(string xCampo)
        {
            if (RetNumero == 1)
                return;
            RetNumero = 1;
            RetTexto = "Campo obrigatório não informado ou inválido: " + xCampo;
        }
    }
}
