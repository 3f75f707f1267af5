/*
 * Defines three exceptions for the v400 code: a missing certificate, a rejection message from the
 * SEFAZ, and an XML schema validation failure. The last two build a search link from their message
 * text.
 */
using Zenlenex_Framework.Util;
using System;
using System.Xml.Linq;
using static FenmeVex.v400.Esquema.Arquivos;

#pragma warning disable 1591

namespace FenmeVex.v400
{
    public class CertificadoNotFoundException : Exception
    {
        /// <summary>
        /// The message is fixed; no certificate details are carried.
        /// </summary>
        public CertificadoNotFoundException() : base("O Certificado não foi Encontrado")
        {
        }
    }

    public class RejeicaoSefazException : Exception
    {
        public int CodRejeicao { get; set; }
        /// <summary>
        /// Mensagem que retorno com a rejeição
        /// </summary>
        public string MsgRejeicao { get; set; }
        /// <summary>
        /// Link da busca do Google
        /// </summary>
        public string LinkConsulta { get; set; }

        public RejeicaoSefazException(TpProcesso xTpProcesso, string xMensagem) : base(xMensagem)
        {
            MsgRejeicao = xMensagem;
            // Accents are stripped and spaces turned into '+', so a message "Nota rejeitada"
            // yields a query ending "q=Nota+rejeitada".
            LinkConsulta = "http://google.com.br/search?q=" + ZenlenexXml.RetiraAcentos(Converte.CString(xMensagem)).Replace(" ", "+");
        }
    } //RejeicaoSefazException

    public class ValidacaoSchemaException : Exception
    {
        public string MensagemFormatada { get; set; }
        /// <summary>
        /// Link da busca do Google
        /// </summary>
        public string LinkConsulta { get; set; }
        public string CampoInvalido { get; set; }
        public string ValorInvalido { get; set; }
        public string DescCampo { get; set; }

        /// <summary>
        /// Expects a root whose "erro" children carry desc, campo and valor attributes. With no
        /// such child, every property except MensagemFormatada (empty) stays null.
        /// </summary>
        public ValidacaoSchemaException(XElement ex) : base("Erro de Validação do XML")
        {
            MensagemFormatada = string.Empty;

            foreach (var nElem in ex.Elements("erro"))
            {
                DescCampo = Converte.CStringAtributo(nElem.Attribute("desc"));
                CampoInvalido = Converte.CStringAtributo(nElem.Attribute("campo"));
                ValorInvalido = Converte.CStringAtributo(nElem.Attribute("valor"));
                LinkConsulta = "http://google.com.br/search?q=" + ZenlenexXml.RetiraAcentos("Erro de Validação de NFe: " + Converte.CString(CampoInvalido)).Replace(" ", "+");
                // An empty or missing valor prints as "VAZIO", e.g. "Conteúdo Inválido no Campo
                // (xNome - VAZIO)." followed by the description.
                MensagemFormatada += "Conteúdo Inválido no Campo (" + CampoInvalido + " - " + (string.IsNullOrEmpty(ValorInvalido) ? "VAZIO" : ValorInvalido) + ")." + Environment.NewLine + Environment.NewLine + DescCampo + Environment.NewLine;
                // Only the first "erro" element is read; any others are ignored.
                break;
            }
        }
    } //ValidacaoSchemaException
}//Fim do namespace FenmeVex.v400
