/*
 * Fetches the color theme of a domain and store from the master web service and maps the returned
 * element's attributes onto a clCores. When the call reports code 1 (the code the client also sets
 * after catching an exception) or yields no XML, the Transmissor's default theme from
 * Configuracoes is returned instead.
 */
using System.Windows.Media;
using System.Xml.Linq;
using Zenlenex_Framework.Util;
using Zenlenex_Framework.WPF.Toolkit;
using Zenlenex_WebServices.Master.Code;

namespace TelriZo.Transmissor.Code.ClientServer
{
    /// <summary>
    /// Consultas do Transmissor ao servidor da Zenlenex.
    /// </summary>
    public class ComServidor
    {
        public static class Consultas
        {
            /// <summary>
            /// Tema de cores do domínio e loja, lido do serviço master (cores em #RRGGBB). Sem
            /// resposta do serviço, vale o tema padrão do Transmissor (Configuracoes.CoresTransmissor).
            /// </summary>
            public static clCores ConsultarCorZenlenex(string xDominio, int xIdLoja)
            {
                // A new client is created for each call, so its RetNumero reflects only this
                // query.
                var wsConsulta = new WsMaster.Consultas();
                XElement xCores = wsConsulta.Registro_Consultar_Cores(xDominio, xIdLoja);
                // A response with any code other than 1 is still read, as long as XML came back.
                if (wsConsulta.RetNumero == 1 || xCores == null)
                    return Configuracoes.CoresTransmissor;

                // Tom values are read with two decimals using either a comma or a point, so "0,35"
                // and "0.35" both give 0.35. The linear flags accept true, S, SIM or any non-zero
                // number.
                return new clCores
                {
                    Primaria = Cor(xCores, "primaria"),
                    Secundaria = Cor(xCores, "secundaria"),
                    Texto = Cor(xCores, "texto"),
                    PrimariaAcao = Cor(xCores, "primariaAcao"),
                    SecundariaAcao = Cor(xCores, "secundariaAcao"),
                    TextoAcao = Cor(xCores, "textoAcao"),
                    TomPrimario = (double)Converte.CDecimal(Converte.CStringAtributo(xCores.Attribute("tomPrimario")), 2),
                    TomSecundario = (double)Converte.CDecimal(Converte.CStringAtributo(xCores.Attribute("tomSecundario")), 2),
                    TomPrimarioAcao = (double)Converte.CDecimal(Converte.CStringAtributo(xCores.Attribute("tomPrimarioAcao")), 2),
                    TomSecundarioAcao = (double)Converte.CDecimal(Converte.CStringAtributo(xCores.Attribute("tomSecundarioAcao")), 2),
                    IsLinear = Converte.CBool(Converte.CStringAtributo(xCores.Attribute("linear"))),
                    IsLinearAcao = Converte.CBool(Converte.CStringAtributo(xCores.Attribute("linearAcao")))
                };
            }

            private static Color Cor(XElement xCores, string xNome)
            {
                // The attribute text goes to WPF's ColorConverter, which parses forms such as
                // #RRGGBB.
                return (Color)ColorConverter.ConvertFromString(Converte.CStringAtributo(xCores.Attribute(xNome)));
            }
        }
    }
}
