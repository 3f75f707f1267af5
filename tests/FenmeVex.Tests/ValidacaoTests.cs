/*
 * Checks that XML built by each version's own builders passes that version's ValidaXml, and that
 * one broken field makes it fail. The 4.00 validator reports errors as an XElement whose erro
 * elements carry a campo attribute, while the 3.10 and 2.00 validators return a message string.
 * Each passing case hands its errors to the assertion message, so a failure shows them.
 */
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using Xunit;
using V2 = FenmeVex.v200.Esquema.PL006q;
using V3 = FenmeVex.v310.Esquema.PL008d;
using V4 = FenmeVex.v400.Esquema;

namespace FenmeVex.Tests
{
    /// <summary>
    /// O que os montadores produzem passa no ValidaXml da sua versão; um campo quebrado
    /// reprova e é nomeado.
    /// </summary>
    public class ValidacaoTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so certificates are prepared before each
        /// test.
        /// </summary>
        public ValidacaoTests()
        {
            Certificados.Preparar();
        }

        [Fact]
        public void V400_NFeELote()
        {
            XElement erros;
            X509Certificate2 cert = null;
            // The 4.00 note is stripped of its declaration before signing, as SemDeclaracao
            // describes. cert starts null and is passed by ref.
            string nfe = new ZenlenexAssina().Assinar(Notas.SemDeclaracao(Notas.NFe400()), ref cert);
            Assert.True(V4.ValidaXml.ValidaArqXML(V4.ValidaXml.tpValida.NFe, "ND", nfe, out erros), erros.ToString());
            // The lot wraps the signed note with id 1 and is checked against the lot layout.
            Assert.True(V4.ValidaXml.ValidaArqXML(V4.ValidaXml.tpValida.Lote, "ND", new V4.Arquivos().xmlLoteAutorizacao(nfe, 1), out erros), erros.ToString());

            // A two-digit CFOP must be rejected, and the first erro must name CFOP in its campo
            // attribute.
            Assert.False(V4.ValidaXml.ValidaArqXML(V4.ValidaXml.tpValida.NFe, "ND", nfe.Replace("<CFOP>5102</CFOP>", "<CFOP>51</CFOP>"), out erros));
            Assert.Equal("CFOP", erros.Element("erro").Attribute("campo").Value);
        }

        [Fact]
        public void V400_StatusEProcessosTemSeusLeiautes()
        {
            XElement erros;
            const string ns = " xmlns=\"http://www.portalfiscal.inf.br/nfe\"";
            // Only tpAmb differs between the first two requests, and 9 must fail. The two process
            // layouts reject a root that holds only an unknown child.
            Assert.True(V4.ValidaXml.ValidaArqXML(V4.ValidaXml.tpValida.ConsultaStatus, "ND", "<consStatServ" + ns + " versao=\"4.00\"><tpAmb>2</tpAmb><cUF>35</cUF><xServ>STATUS</xServ></consStatServ>", out erros), erros.ToString());
            Assert.False(V4.ValidaXml.ValidaArqXML(V4.ValidaXml.tpValida.ConsultaStatus, "ND", "<consStatServ" + ns + " versao=\"4.00\"><tpAmb>9</tpAmb><cUF>35</cUF><xServ>STATUS</xServ></consStatServ>", out erros));
            Assert.False(V4.ValidaXml.ValidaArqXML(V4.ValidaXml.tpValida.ProcInutilizacao, "ND", "<ProcInutNFe" + ns + " versao=\"4.00\"><x/></ProcInutNFe>", out erros));
            Assert.False(V4.ValidaXml.ValidaArqXML(V4.ValidaXml.tpValida.ProcCce, "ND", "<procEventoNFe" + ns + " versao=\"1.00\"><x/></procEventoNFe>", out erros));
        }

        [Fact]
        public void V310_NFeEEventosAssinados()
        {
            string erros;
            X509Certificate2 cert = null;
            var arq = new V3.Arquivos();
            // The cert left by Assinar is reused below to sign both events on infEvento.
            string nfe = new ZenlenexAssina().Assinar(arq.xmlAutorizacao(Notas.Txt()), ref cert);
            Assert.True(V3.ValidaXml.ValidaArq(V3.ValidaXml.tpValida.NFe, nfe, out erros), erros);
            Assert.True(V3.ValidaXml.ValidaArq(V3.ValidaXml.tpValida.Lote, arq.xmlLote(nfe, 1), out erros), erros);

            var zenlenexXml = new Zenlenex_Framework.Util.ZenlenexXml();
            string canc = zenlenexXml.AssinarXML(arq.xmlEventoCancelamento(2, 35, "11222333000181", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, "CANCELAMENTO POR ERRO DE DIGITACAO", "135260000000001"), cert, "infEvento");
            Assert.True(V3.ValidaXml.ValidaArq(V3.ValidaXml.tpValida.EventoCancelamento, arq.xmlEnvEventoCancelamento(canc), out erros), erros);
            string cce = zenlenexXml.AssinarXML(arq.xmlEventoCce(2, 35, "11222333000181", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, "CORRECAO DO ENDERECO DE ENTREGA", arq.xRetCondUso()), cert, "infEvento");
            Assert.True(V3.ValidaXml.ValidaArq(V3.ValidaXml.tpValida.EventoCCe, arq.xmlEnvEventoCce(cce), out erros), erros);

            // A non-numeric NCM must fail, and the message must mention NCM.
            Assert.False(V3.ValidaXml.ValidaArq(V3.ValidaXml.tpValida.NFe, nfe.Replace("<NCM>61091000</NCM>", "<NCM>X</NCM>"), out erros));
            Assert.Contains("NCM", erros);
        }

        [Fact]
        public void V200_ReciboEConsulta()
        {
            string erros;
            var arq = new V2.Arquivos();
            Assert.True(V2.ValidaXml.ValidaArq(V2.ValidaXml.tpValida.Recibo, arq.xmlRetAutorizacao(2, "351000000000001"), out erros), erros);
            Assert.True(V2.ValidaXml.ValidaArq(V2.ValidaXml.tpValida.Consulta, arq.xmlConsulta(2, Notas.Chave), out erros), erros);

            // A three-character key fails the 2.00 consult with exactly this message.
            Assert.False(V2.ValidaXml.ValidaArq(V2.ValidaXml.tpValida.Consulta, arq.xmlConsulta(2, "123"), out erros));
            Assert.Equal("Elemento não Identificado: chNFe - está com Valor Inválido", erros);
        }
    }
}
