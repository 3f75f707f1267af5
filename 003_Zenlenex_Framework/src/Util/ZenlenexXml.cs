using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Zenlenex_Framework.Util
{
    /// <summary>
    /// Rotinas de texto XML: limpeza de campos, leitura de tags, validação por schema e
    /// assinatura digital. A assinatura informa o resultado em RetNumero (0 ou 1) e RetTexto.
    /// </summary>
    public class ZenlenexXml
    {
        public int RetNumero { get; set; }
        public string RetTexto { get; set; } = string.Empty;

        /// <summary>
        /// Retira os caracteres que quebram o XML (&lt; &gt; &amp; aspas e controles), junta
        /// espaços repetidos e apara as pontas.
        /// </summary>
        public static string LimpaString(string xTexto)
        {
            if (string.IsNullOrEmpty(xTexto))
                return string.Empty;
            string lTexto = new string(xTexto.Where(c => !char.IsControl(c) && "<>&\"'".IndexOf(c) < 0).ToArray());
            return Regex.Replace(lTexto, @"\s{2,}", " ").Trim();
        }

        public static string RetiraAcentos(string xTexto)
        {
            string lDecomposto = (xTexto ?? string.Empty).Normalize(NormalizationForm.FormD);
            return new string(lDecomposto.Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray()).Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Conteúdo interno da primeira tag xTag do texto, ou vazio quando ela não existe.
        /// </summary>
        public static string RetTag(string xXml, string xTag)
        {
            int lFimAbertura, lInicioFechamento, lFim;
            if (!LocalizaTag(xXml, xTag, out _, out lFimAbertura, out lInicioFechamento, out lFim))
                return string.Empty;
            return xXml.Substring(lFimAbertura, lInicioFechamento - lFimAbertura);
        }

        /// <summary>
        /// Troca a primeira tag xTag inteira (abertura, conteúdo e fechamento) por xNovo. Sem a
        /// tag, devolve o texto como veio.
        /// </summary>
        public static string ReplaceTag(string xXml, string xTag, string xNovo)
        {
            int lInicio, lFim;
            if (!LocalizaTag(xXml, xTag, out lInicio, out _, out _, out lFim))
                return xXml;
            return xXml.Substring(0, lInicio) + xNovo + xXml.Substring(lFim);
        }

        private static bool LocalizaTag(string xXml, string xTag, out int xInicio, out int xFimAbertura, out int xInicioFechamento, out int xFim)
        {
            xInicio = xFimAbertura = xInicioFechamento = xFim = -1;
            if (string.IsNullOrEmpty(xXml) || string.IsNullOrEmpty(xTag))
                return false;
            Match lAbertura = Regex.Match(xXml, "<(?:[A-Za-z0-9_]+:)?" + Regex.Escape(xTag) + @"(?=[\s>/])[^>]*>");
            if (!lAbertura.Success)
                return false;
            xInicio = lAbertura.Index;
            xFimAbertura = lAbertura.Index + lAbertura.Length;
            if (lAbertura.Value.EndsWith("/>"))
            {
                xInicioFechamento = xFim = xFimAbertura;
                return true;
            }
            Match lFechamento = new Regex("</(?:[A-Za-z0-9_]+:)?" + Regex.Escape(xTag) + @"\s*>").Match(xXml, xFimAbertura);
            if (!lFechamento.Success)
                return false;
            xInicioFechamento = lFechamento.Index;
            xFim = lFechamento.Index + lFechamento.Length;
            return true;
        }

        /// <summary>
        /// Valida o XML contra o conjunto de schemas. xRetErros traz os nomes dos campos
        /// inválidos separados por "|".
        /// </summary>
        public static bool ValidarArquivoXML(string xArquivo, XmlSchemaSet xSchemas, out string xRetErros)
        {
            XElement lErros;
            bool lValido = ValidarArquivoXML(xArquivo, xSchemas, out lErros);
            xRetErros = string.Join("|", lErros.Elements("erro").Select(e => e.Attribute("campo").Value));
            return lValido;
        }

        /// <summary>
        /// Valida o XML contra o conjunto de schemas. xRetErros é um elemento erros com um
        /// elemento erro (desc, campo, valor) por problema encontrado.
        /// </summary>
        public static bool ValidarArquivoXML(string xArquivo, XmlSchemaSet xSchemas, out XElement xRetErros)
        {
            XElement lErros = new XElement("erros");
            xRetErros = lErros;
            try
            {
                XDocument lDoc = XDocument.Parse(xArquivo);
                lDoc.Validate(xSchemas, (sender, e) =>
                {
                    if (e.Severity != XmlSeverityType.Error)
                        return;
                    XElement lElemento = sender as XElement;
                    XAttribute lAtributo = sender as XAttribute;
                    string lCampo = lElemento != null ? lElemento.Name.LocalName : lAtributo != null ? lAtributo.Name.LocalName : string.Empty;
                    string lValor = lElemento != null ? (lElemento.HasElements ? string.Empty : lElemento.Value) : lAtributo != null ? lAtributo.Value : string.Empty;
                    lErros.Add(new XElement("erro", new XAttribute("desc", e.Message), new XAttribute("campo", lCampo), new XAttribute("valor", lValor)));
                });
            }
            catch (Exception ex)
            {
                lErros.Add(new XElement("erro", new XAttribute("desc", ex.Message), new XAttribute("campo", string.Empty), new XAttribute("valor", string.Empty)));
            }
            return !lErros.HasElements;
        }

        /// <summary>
        /// Assina com o certificado de nome xCertificado, procurado no repositório quando
        /// xCertSelecionado vem nulo; o certificado usado volta em xCertSelecionado.
        /// </summary>
        public string AssinarXML(string xXml, string xCertificado, string xTag, ref X509Certificate2 xCertSelecionado)
        {
            RetNumero = 0;
            RetTexto = string.Empty;
            if (xCertSelecionado == null)
                xCertSelecionado = new Certificado().RetornarCertificado(xCertificado);
            if (xCertSelecionado == null)
            {
                RetNumero = 1;
                RetTexto = "O Certificado não foi Encontrado: " + xCertificado;
                return string.Empty;
            }
            return AssinarXML(xXml, xCertSelecionado, xTag);
        }

        /// <summary>
        /// Assinatura envelopada do padrão NF-e em cada elemento xTag: referência ao seu Id,
        /// C14N, SHA-1 e RSA, com o X509 em KeyInfo. A Signature fica logo depois do elemento
        /// assinado, dentro do mesmo pai.
        /// </summary>
        public string AssinarXML(string xXml, X509Certificate2 xCertificado, string xTag)
        {
            RetNumero = 0;
            RetTexto = string.Empty;
            try
            {
                XmlDocument lDoc = new XmlDocument { PreserveWhitespace = true };
                lDoc.LoadXml(xXml);
                List<XmlElement> lElementos = lDoc.GetElementsByTagName(xTag).OfType<XmlElement>().ToList();
                if (lElementos.Count == 0)
                    throw new Exception("A tag " + xTag + " não foi encontrada no XML.");
                foreach (XmlElement lElemento in lElementos)
                {
                    SignedXml lAssinatura = new SignedXml(lDoc) { SigningKey = xCertificado.PrivateKey };
                    lAssinatura.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NTransformUrl;
                    lAssinatura.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;
                    Reference lReferencia = new Reference("#" + lElemento.GetAttribute("Id")) { DigestMethod = SignedXml.XmlDsigSHA1Url };
                    lReferencia.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                    lReferencia.AddTransform(new XmlDsigC14NTransform());
                    lAssinatura.AddReference(lReferencia);
                    KeyInfo lKeyInfo = new KeyInfo();
                    lKeyInfo.AddClause(new KeyInfoX509Data(xCertificado));
                    lAssinatura.KeyInfo = lKeyInfo;
                    lAssinatura.ComputeSignature();
                    lElemento.ParentNode.InsertAfter(lDoc.ImportNode(lAssinatura.GetXml(), true), lElemento);
                }
                return lDoc.OuterXml;
            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Erro ao Assinar o XML. Detalhe: " + ex.Message;
                return string.Empty;
            }
        }
    }
}
