namespace Zenlenex_WebServices.Master.Code {
    using Zenlenex_Framework.Util;
    using System;
    using System.Text;
    using System.Xml.Linq;

    /// <summary>
    /// Cliente do serviço master da Zenlenex (cadastro dos domínios).
    /// </summary>
    public class WsMaster {

        public class Consultas : clPropriedades {
            /// <summary>
            /// SOAP client timeout in milliseconds.
            /// </summary>
            int timeout = 60000;

            /// <summary>
            /// Retorna a URL do WebService
            /// </summary>
            public string URL { get; set; } = "https://master.example/v001/serviceMaster.asmx";

            /// <summary>
            /// Localiza o domínio no cadastro: o retorno traz os elementos dadosCobranca com a
            /// stringConexao e o hub de notificações do cliente.
            /// </summary>
            public XElement Registro_Localizar_Dominio(string xDominio, bool xSomenteAtivos) {
                XElement xmlIntegracao = new XElement("xmlIntegracao");
                xmlIntegracao.Add(new XElement("Dominio", xDominio));
                xmlIntegracao.Add(new XElement("SomenteAtivos", xSomenteAtivos));
                return Invocar(Servico().retLocalizarDominio, xDominio, xmlIntegracao);
            }

            /// <summary>
            /// Retorna o tema de cores do domínio e da loja.
            /// </summary>
            public XElement Registro_Consultar_Cores(string xDominio, int xIdLoja) {
                XElement xmlIntegracao = new XElement("xmlIntegracao");
                xmlIntegracao.Add(new XElement("Dominio", xDominio));
                xmlIntegracao.Add(new XElement("IdLoja", xIdLoja));
                return Invocar(Servico().retCorZenlenex, xDominio, xmlIntegracao);
            }

            delegate byte[] Operacao(byte[] xBytesParametros, string xSenha, out int xRetNumero, out string xRetTexto);

            serviceMaster Servico() {
                return new serviceMaster { Timeout = timeout, Url = URL };
            }

            /// <summary>
            /// Envia o XML compactado com a senha do domínio e lê a resposta compactada; o código
            /// e o texto do serviço ficam em RetNumero/RetTexto.
            /// </summary>
            XElement Invocar(Operacao xOperacao, string xDominio, XElement xmlIntegracao) {
                try {
                    byte[] vByteEmt = Zip.ComprimirArquivo(Encoding.UTF8.GetBytes(xmlIntegracao.ToString(SaveOptions.DisableFormatting)));
                    byte[] arrMaster = xOperacao(vByteEmt, clPropriedades.Registro_SenhaWS(xDominio, -1), out int iRetNumero, out string sRetTexto);
                    RetNumero = iRetNumero;
                    RetTexto  = sRetTexto;
                    return arrMaster == null ? null : XElement.Parse(Encoding.UTF8.GetString(Zip.DescomprimirArquivo(arrMaster)));
                } catch (Exception e) {
                    RetNumero = 1;
                    RetTexto  = $"Erro: {e.Message}";
                    return null;
                }
            }
        }
    }
}
