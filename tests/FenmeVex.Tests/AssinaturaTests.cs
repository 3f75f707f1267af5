/*
 * Tests Registro_AssinaValidaXML through both overloads, and the NFC-e QR code in layouts 4.00 and
 * 3.10. Each test builds a note or event, passes it in with the test certificate name and a null
 * certificate by ref, and parses the batch that comes back. AssinaturaConfere then checks the
 * embedded XML signature on its own. The constructor installs the certificate store before any
 * call, because the certificate is found by subject name. Failing inputs are checked by the type
 * of exception thrown and by its fields.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Linq;
using FenmeVex.v400;
using Xunit;
using A400 = FenmeVex.v400.Esquema.Arquivos;
using TpProcesso = FenmeVex.v400.Esquema.Arquivos.TpProcesso;

namespace FenmeVex.Tests
{
    /// <summary>
    /// QR Code da NFC-e e Registro_AssinaValidaXML (as duas sobrecargas).
    /// </summary>
    public class AssinaturaTests
    {
        private static readonly XNamespace Nfe = "http://www.portalfiscal.inf.br/nfe";

        /// <summary>
        /// xUnit creates an instance for every test, so Preparar runs every time, but Certificados
        /// holds the install behind a Lazy and it happens only once.
        /// </summary>
        public AssinaturaTests()
        {
            Certificados.Preparar();
        }

        /// <summary>
        /// Checks a signed fragment without the library: the XML-DSig Signature element is loaded
        /// against its parent, and CheckSignature uses the key in its KeyInfo. PreserveWhitespace
        /// must stay true, because changed whitespace changes the digest; callers pass unformatted
        /// text for the same reason.
        /// </summary>
        private static bool AssinaturaConfere(string xXml)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(xXml);
            var sinal = (XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0];
            var signed = new SignedXml((XmlElement)sinal.ParentNode);
            signed.LoadXml(sinal);
            return signed.CheckSignature();
        }

        [Fact]
        public void AssinaValida_NFe400ComCertificadoInformado()
        {
            X509Certificate2 cert = null;
            // The certificate starts as null and comes back by ref as the one found by subject
            // name, which the next assertion checks.
            string lote = A400.Registro_AssinaValidaXML(TpProcesso.Autorizacao, Certificados.Valido, "ND", "", "", "", "", Notas.SemDeclaracao(Notas.NFe400()), ref cert, 2);

            Assert.Contains(Certificados.Valido, cert.Subject);
            var xml = XElement.Parse(lote);
            Assert.Equal("enviNFe", xml.Name.LocalName);
            var nfe = xml.Element(Nfe + "NFe");
            // Signature must be the sibling right after infNFe inside NFe, with nothing else
            // there.
            Assert.Equal(new[] { "infNFe", "Signature" }, nfe.Elements().Select(e => e.Name.LocalName));
            Assert.True(AssinaturaConfere(nfe.ToString(SaveOptions.DisableFormatting)));
        }

        [Fact]
        public void AssinaValida_CancelamentoPelaConfiguracao()
        {
            var canc = new A400().xmlEventoCancelamento(2, 35, "11222333000181", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, "CANCELAMENTO POR ERRO DE DIGITACAO", "135260000000001");
            var config = new XElement("config", new XElement("schema", "ND"),
                new XElement("retParametros", new XElement("lojaConfig", new XAttribute("cod", "548"), new XAttribute("vConfig", "2"))));
            X509Certificate2 cert = null;
            // This overload reads its settings from a config element instead of separate
            // arguments. For events, only the evento element carries the signature, so that
            // element is checked.
            string env = A400.Registro_AssinaValidaXML(TpProcesso.Cancelamento, Certificados.Valido, config, Notas.SemDeclaracao(canc), ref cert);

            var xml = XElement.Parse(env);
            Assert.Equal("envEvento", xml.Name.LocalName);
            Assert.True(AssinaturaConfere(xml.Element(Nfe + "evento").ToString(SaveOptions.DisableFormatting)));
        }

        [Fact]
        public void AssinaValida_ManifestacaoEmLoteDeEvento()
        {
            var manif = new A400().xmlEventoManifestacao(2, 91, "99888777000166", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, A400.tpManifestacao.Confirmacao_da_Operacao, "");
            X509Certificate2 cert = null;
            string env = A400.Registro_AssinaValidaXML(TpProcesso.Manifesto, Certificados.Valido, "ND", "", "", "", "", Notas.SemDeclaracao(manif), ref cert, 2);

            var xml = XElement.Parse(env);
            Assert.Equal("envEvento", xml.Name.LocalName);
            Assert.True(AssinaturaConfere(xml.Element(Nfe + "evento").ToString(SaveOptions.DisableFormatting)));
        }

        /// <summary>
        /// Version 2 is expected inside a CDATA section and version 3 as plain text. In both cases
        /// the code starts with the URL, the access key, the version and then 2.
        /// </summary>
        [Theory]
        [InlineData(2, true)]
        [InlineData(3, false)]
        public void AssinaValida_NFCeRecebeQrCode(int xVersaoQr, bool xCData)
        {
            X509Certificate2 cert = null;
            string lote = A400.Registro_AssinaValidaXML(TpProcesso.Autorizacao, Certificados.Valido, "ND", "https://sefaz.exemplo/qrcode", "https://sefaz.exemplo/consulta", "000001", "CSC123", Notas.SemDeclaracao(Notas.NFe400("65")), ref cert, xVersaoQr);

            var nfe = XElement.Parse(lote).Element(Nfe + "NFe");
            Assert.Equal(new[] { "infNFe", "infNFeSupl", "Signature" }, nfe.Elements().Select(e => e.Name.LocalName));
            var qr = nfe.Element(Nfe + "infNFeSupl").Element(Nfe + "qrCode");
            Assert.StartsWith("https://sefaz.exemplo/qrcode?p=" + Notas.Chave + "|" + xVersaoQr + "|2", qr.Value);
            Assert.Equal(xCData, qr.Nodes().Single() is XCData);
            Assert.True(AssinaturaConfere(nfe.ToString(SaveOptions.DisableFormatting)));
        }

        [Fact]
        public void QrCode_v310()
        {
            X509Certificate2 cert = null;
            // The 3.10 note becomes model 65 by text replacement and is signed before
            // xmlAutorizacaoFinal adds the QR code, which this layout builds as query parameters.
            var nfe = new ZenlenexAssina().Assinar(Notas.NFe310().Replace("<mod>55</mod>", "<mod>65</mod>"), ref cert);
            var arq = new FenmeVex.v310.Esquema.PL008d.Arquivos();
            var final = XElement.Parse(arq.xmlAutorizacaoFinal(nfe, "000001", "CSC123", "https://sefaz.exemplo/qrcode"));
            string qr = final.Descendants(Nfe + "qrCode").Single().Value;
            Assert.Contains("chNFe=" + Notas.Chave + "&nVersao=100&tpAmb=2&cDest=99888777000166", qr);
            Assert.Contains("&cHashQRCode=", qr);
        }

        [Fact]
        public void AssinaValida_CertificadoDesconhecido()
        {
            X509Certificate2 cert = null;
            Assert.Throws<CertificadoNotFoundException>(() => A400.Registro_AssinaValidaXML(TpProcesso.Consulta, "NAO EXISTE", "ND", "", "", "", "", new A400().xmlConsulta(2, Notas.Chave), ref cert, 2, 0, false));
            // Assert.Throws matches the exact type, so this call must throw a plain Exception,
            // unlike the Consulta call above.
            Assert.Throws<Exception>(() => A400.Registro_AssinaValidaXML(TpProcesso.Autorizacao, "NAO EXISTE", "ND", "", "", "", "", Notas.SemDeclaracao(Notas.NFe400()), ref cert, 2));
        }

        [Fact]
        public void AssinaValida_CampoInvalidoLancaValidacao()
        {
            X509Certificate2 cert = null;
            // Cutting the NCM to four digits makes schema validation fail, and the exception names
            // the field and the value.
            string nfe = Notas.SemDeclaracao(Notas.NFe400()).Replace("<NCM>61091000</NCM>", "<NCM>6109</NCM>");
            var ex = Assert.Throws<ValidacaoSchemaException>(() => A400.Registro_AssinaValidaXML(TpProcesso.Autorizacao, Certificados.Valido, "ND", "", "", "", "", nfe, ref cert, 2));
            Assert.Equal("NCM", ex.CampoInvalido);
            Assert.Equal("6109", ex.ValorInvalido);
        }
    }

    /// <summary>
    /// Assina uma NF-e com o certificado de teste pelo ZenlenexXml, como o Registro_AssinaValidaXML.
    /// </summary>
    internal class ZenlenexAssina
    {
        /// <summary>
        /// Signs infNFe with the valid test certificate. RetNumero 1 becomes an exception carrying
        /// RetTexto, so a failed signing stops the test.
        /// </summary>
        public string Assinar(string xXml, ref X509Certificate2 xCert)
        {
            var zenlenexXml = new Zenlenex_Framework.Util.ZenlenexXml();
            string assinado = zenlenexXml.AssinarXML(xXml, Certificados.Valido, "infNFe", ref xCert);
            if (zenlenexXml.RetNumero == 1) throw new Exception(zenlenexXml.RetTexto);
            return assinado;
        }
    }
}
