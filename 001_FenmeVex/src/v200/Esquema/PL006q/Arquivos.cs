/*
 * Builds, as plain strings, the request XML for NF-e status queries, batch-receipt queries and the
 * two event kinds (correction letter and cancellation), for callers that reach the class through
 * COM. The four builders reset RetNumero to 0 and RetTexto to empty at the start of each call. On
 * a rejected document or a caught exception they set RetNumero to 1, fill RetTexto and return an
 * empty string, so callers check RetNumero after every call. The two envelope methods put a built
 * event inside an envEvento root by cutting off its first 38 characters, which is exactly the
 * length of the XML declaration the event builders write.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Zenlenex_Framework.Util;

namespace FenmeVex.v200.Esquema.PL006q
{
    /// <summary>
    /// AutoDual generates a dual class interface, so both late-bound and early-bound COM clients
    /// can call these methods and read the two result properties.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("FenmeVex.v200.Esquema.PL006q.Arquivos")]
    [ComVisible(true)]
    public class Arquivos
    {
        /// <summary>
        /// Result code of the most recent builder call: 0 after success, 1 after a rejected
        /// document or a caught exception.
        /// </summary>
        public int RetNumero { get; set; }
        /// <summary>
        /// Message of the most recent builder call; it is empty after success.
        /// </summary>
        public string RetTexto { get; set; }

        public string xmlConsulta(int xtpAmb, string xId)
        {
            RetNumero = 0;
            RetTexto = string.Empty;
            try
            {
                // A null xId concatenates as an empty string, which gives an empty chNFe element
                // rather than an exception.
                return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><consSitNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"2.01\"><tpAmb>" + xtpAmb.ToString() + "</tpAmb><xServ>CONSULTAR</xServ><chNFe>" + xId + "</chNFe></consSitNFe>";
            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml de Verificação. Detalhe: " + ex.Message;
                return string.Empty;
            }
        }

        public string xmlRetAutorizacao(int xtbAmb, string xNRec)
        {
            RetNumero = 0;
            RetTexto = string.Empty;
            try
            {
                // Same single-string pattern as the status query, with xNRec as the receipt
                // number; the tpAmb value comes from the parameter named xtbAmb.
                return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><consReciNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"2.00\"><tpAmb>" + xtbAmb.ToString() + "</tpAmb><nRec>" + xNRec + "</nRec></consReciNFe>";
            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml de Consulta de Lote. Detalhe: " + ex.Message;
                return string.Empty;
            }
        }

        public string xmlEventoCce(int xtpAmb, int xCUF, string xDoc, string xchNFe, string xdhEvento, int xnSeqEvento, string xCorrecao, string xCondUso)
        {
            RetNumero = 0;
            RetTexto = string.Empty;
            try
            {
                // Strips separators from formatted documents before the length test, so a CPF
                // written as ddd.ddd.ddd-dd (14 characters) becomes 11 characters. A null xDoc
                // throws here, and the catch block reports it.
                xDoc = xDoc.Replace(".", string.Empty).Replace(",", string.Empty).Replace("-", string.Empty).Replace("/", string.Empty);
                int lTamanhoCpf = 11;
                int lTamanhoCnpj = 14;
                int lDocLength = xDoc.Length;
                string lDoc = string.Empty;
                // A cleaned length of 11 produces a CPF element and 14 produces a CNPJ element;
                // the characters themselves are not checked. Any other length, including an empty
                // document, sets RetNumero to 1 and appends the cleaned value to the message.
                if (lDocLength == lTamanhoCpf) { lDoc = "<CPF>" + xDoc + "</CPF>"; }
                else if (lDocLength == lTamanhoCnpj) { lDoc = "<CNPJ>" + xDoc + "</CNPJ>"; }
                else
                {
                    RetNumero = 1;
                    RetTexto = "Informe um documento valido." + xDoc;
                    return string.Empty;
                }
                StringBuilder sb = new StringBuilder();
                sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                sb.Append("<evento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">");
                // The Id joins the event type, the access key and the sequence number formatted
                // with "00": sequence 1 gives a suffix of 01, 12 gives 12, and 100 keeps all three
                // digits. The nSeqEvento element below uses the unpadded number.
                sb.Append("<infEvento Id='ID110110" + xchNFe + xnSeqEvento.ToString("00") + "'>");
                sb.Append("<cOrgao>" + xCUF.ToString() + "</cOrgao>");
                sb.Append("<tpAmb>" + xtpAmb.ToString() + "</tpAmb>");
                sb.Append(lDoc);
                sb.Append("<chNFe>" + xchNFe + "</chNFe>");
                sb.Append("<dhEvento>" + xdhEvento + "</dhEvento>");
                sb.Append("<tpEvento>110110</tpEvento>");
                sb.Append("<nSeqEvento>" + xnSeqEvento.ToString() + "</nSeqEvento>");
                sb.Append("<verEvento>1.00</verEvento>");
                sb.Append("<detEvento versao='1.00'>");
                sb.Append("<descEvento>Carta de Correcao</descEvento>");
                // Only the correction text goes through SecurityElement.Escape, which turns
                // characters such as & and < into XML entities; the other parameters are inserted
                // as given.
                sb.Append("<xCorrecao>" + System.Security.SecurityElement.Escape(xCorrecao) + "</xCorrecao>");
                // The conditions-of-use element always carries the fixed text returned by
                // xRetCondUso.
                sb.Append("<xCondUso>" + xRetCondUso() + "</xCondUso>");
                sb.Append("</detEvento>");
                sb.Append("</infEvento>");
                sb.Append("</evento>");
                return sb.ToString();
            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml de Evento Carta de Correção. Detalhe: " + ex.Message;
                return string.Empty;
            }
        }
        
        public string xmlEventoCancelamento(int xtpAmb, int xCUF, string xDoc, string xchNFe, string xdhEvento, int xnSeqEvento, string xJust, string xnProtAutorizacao)
        {
            RetNumero = 0;
            RetTexto = string.Empty;
            try
            {
                // Uses the same separator stripping and the same 11/14 length rule as the
                // correction-letter builder.
                xDoc = xDoc.Replace(".", string.Empty).Replace(",", string.Empty).Replace("-", string.Empty).Replace("/", string.Empty);
                int lTamanhoCpf = 11;
                int lTamanhoCnpj = 14;
                int lDocLength = xDoc.Length;
                string lDoc = string.Empty;
                if (lDocLength == lTamanhoCpf) { lDoc = "<CPF>" + xDoc + "</CPF>"; }
                else if (lDocLength == lTamanhoCnpj) { lDoc = "<CNPJ>" + xDoc + "</CNPJ>"; }
                else
                {
                    RetNumero = 1;
                    RetTexto = "Informe um documento valido." + xDoc;
                    return string.Empty;
                }
                StringBuilder sb = new StringBuilder();
                sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                sb.Append("<evento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">");
                // Built like the correction letter, but with event type 110111 in both the Id and
                // tpEvento, and with the authorization protocol and an escaped justification in
                // detEvento.
                sb.Append("<infEvento Id='ID110111" + xchNFe + xnSeqEvento.ToString("00") + "'>");
                sb.Append("<cOrgao>" + xCUF.ToString() + "</cOrgao>");
                sb.Append("<tpAmb>" + xtpAmb.ToString() + "</tpAmb>");
                sb.Append(lDoc);
                sb.Append("<chNFe>" + xchNFe + "</chNFe>");
                sb.Append("<dhEvento>" + xdhEvento + "</dhEvento>");
                sb.Append("<tpEvento>110111</tpEvento>");
                sb.Append("<nSeqEvento>" + xnSeqEvento.ToString() + "</nSeqEvento>");
                sb.Append("<verEvento>1.00</verEvento>");
                sb.Append("<detEvento versao='1.00'>");
                sb.Append("<descEvento>Cancelamento</descEvento>");
                sb.Append("<nProt>" + xnProtAutorizacao + "</nProt>");
                sb.Append("<xJust>" + System.Security.SecurityElement.Escape(xJust) + "</xJust>");
                sb.Append("</detEvento>");
                sb.Append("</infEvento>");
                sb.Append("</evento>");
                return sb.ToString();
            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml de Evento. Detalhe: " + ex.Message;
                return string.Empty;
            }
        }

        public string xmlEnvEventoCancelamento(string xArqXml)
        {
            // Substring(38) removes exactly the 38-character declaration that the event builders
            // emit, so the event element nests directly under envEvento. Input shorter than 38
            // characters throws ArgumentOutOfRangeException, which is not caught here, and
            // RetNumero and RetTexto keep their previous values. The batch id is always 1.
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><envEvento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\"><idLote>1</idLote>" + xArqXml.Substring(38, xArqXml.Length - 38) + "</envEvento>";
        }

        public string xmlEnvEventoCce(string xArqXml)
        {
            // Identical to the cancellation envelope, because both event kinds share the envEvento
            // root.
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><envEvento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\"><idLote>1</idLote>" + xArqXml.Substring(38, xArqXml.Length - 38) + "</envEvento>";
        }

        /// <summary>
        /// Supplies the fixed legal conditions-of-use text that goes into every correction-letter
        /// event built above.
        /// </summary>
        private string xRetCondUso()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("A Carta de Correção é disciplinada pelo § 1º-A do art. 7º do Convênio S/N, de 15 de dezembro de 1970 e pode ser utilizada para regularização de erro ocorrido na emissão de documento fiscal, desde que o erro não esteja relacionado com: I - as variáveis que determinam o valor do imposto tais como: base de cálculo, alíquota, diferença de preço, quantidade, valor da operação ou da prestação; II - a correção de dados cadastrais que implique mudança do remetente ou do destinatário; III - a data de emissão ou de saída.");
            return sb.ToString();
        }
    }
}
