namespace Zenlenex_Framework.Util
{
    /// <summary>
    /// Base das classes que devolvem o resultado no par RetNumero (0 sucesso, 1 erro) e RetTexto.
    /// </summary>
    public class clPropriedades
    {
        public int RetNumero { get; set; }
        public string RetTexto { get; set; } = string.Empty;

        /// <summary>
        /// Senha de acesso aos web services do domínio: SHA-1 do domínio com o código informado.
        /// </summary>
        public static string Registro_SenhaWS(string xDominio, int xCodigo)
        {
            return Criptografia.GerarHashSHA1(Converte.CString(xDominio).ToLower() + "|" + xCodigo);
        }
    }
}
