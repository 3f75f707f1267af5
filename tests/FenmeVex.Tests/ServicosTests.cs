/*
 * Runs the v310 and v200 Servicos against a local SEFAZ simulator and checks the status codes it
 * answers. SefazFixture starts one simulator per test class on a free loopback port, and xUnit
 * passes it to ServicosTests, which keeps only its Url. Lote turns the sample text into a signed
 * lot with a fresh number and key. Autoriza pushes that lot through NFeAutorizacao and
 * NFeRetAutorizacao, and later steps consult, cancel or correct the resulting key. The simulator
 * keeps what it receives for as long as the fixture lives, as the repeated cancellation and the
 * repeated range show, so each test works on its own note number.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using Xunit;
using A200 = FenmeVex.v200.Esquema.PL006q.Arquivos;
using A310 = FenmeVex.v310.Esquema.PL008d.Arquivos;

namespace FenmeVex.Tests
{
    /// <summary>
    /// O simulador da SEFAZ (stubs/SefazSimulador) numa porta livre de 127.0.0.1.
    /// </summary>
    public class SefazFixture : IDisposable
    {
        /// <summary>
        /// Created in the constructor and disposed in Dispose. Its Endereco is the base that Url
        /// appends "nfe" to.
        /// </summary>
        public readonly SefazSimulador.Simulador Simulador;
        public string Url => Simulador.Endereco + "nfe";

        public SefazFixture()
        {
            // Certificates are prepared before any test uses Certificados.Valido or Cert.
            Certificados.Preparar();
            // Binding to port 0 lets the operating system choose a free port. The listener is
            // stopped right away so the simulator can then bind that same port.
            var livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            int porta = ((IPEndPoint)livre.LocalEndpoint).Port;
            livre.Stop();
            Simulador = new SefazSimulador.Simulador(porta);
            Simulador.Iniciar();
        }

        public void Dispose()
        {
            Simulador.Dispose();
        }
    }

    /// <summary>
    /// Os Servicos v310 e v200 falando com o simulador da SEFAZ.
    /// </summary>
    public class ServicosTests : IClassFixture<SefazFixture>
    {
        /// <summary>
        /// Emitente is the CNPJ that Chave puts in every key and that the events and number ranges
        /// name. Destinatario is the one that the cadastro and distribution queries look up.
        /// </summary>
        private const string Emitente = "11222333000181", Destinatario = "99888777000166";
        private readonly string url;
        /// <summary>
        /// xUnit creates a new test class instance for each test, so each test gets its own
        /// builder, which serves all of that test's requests.
        /// </summary>
        private readonly A310 arq = new A310();

        public ServicosTests(SefazFixture xSefaz)
        {
            url = xSefaz.Url;
        }

        /// <summary>
        /// Uma NF-e 3.10 nova (número xNumero), assinada, em lote.
        /// </summary>
        private string Lote(int xNumero, int xIndSinc = 0)
        {
            string chave = Chave(xNumero);
            // Rewrites the TXT's key, its note number and the check-digit field. Substring(43) is
            // the 44th and last character of the key, its check digit, and it replaces the leading
            // 0 of the matched sequence.
            string txt = Notas.Txt().Replace(Notas.Chave, chave).Replace("|123|", "|" + xNumero + "|").Replace("|0|2|1|1|1|0|", "|" + chave.Substring(43) + "|2|1|1|1|0|");
            X509Certificate2 cert = null;
            // The note is signed before xmlLote wraps it with lot id 1, so any Replace done on the
            // returned lot changes signed content. xIndSinc is passed as 1 only by the synchronous
            // test.
            return arq.xmlLote(new ZenlenexAssina().Assinar(arq.xmlAutorizacao(txt), ref cert), 1, xIndSinc);
        }

        private static string Chave(int xNumero)
        {
            // Builds 43 digits: the six fixed leading digits, Emitente, 55001, the number padded
            // to nine digits, and 112345678. For example, Chave(201) pads the number to 000000201.
            string b = "352612" + Emitente + "55001" + xNumero.ToString("D9") + "112345678";
            int[] p = { 2, 3, 4, 5, 6, 7, 8, 9 };
            int soma = 0;
            // Modulus 11: weights 2 to 9 are applied from the rightmost digit leftwards, starting
            // again at 2 after 9.
            for (int i = 0; i < b.Length; i++) soma += (b[b.Length - 1 - i] - '0') * p[i % 8];
            // A remainder of 0 or 1 gives check digit 0, and any other remainder gives 11 minus
            // it, so remainder 7 gives 4. Appending that digit gives the 44-digit key.
            return b + (soma % 11 < 2 ? 0 : 11 - soma % 11);
        }

        /// <summary>
        /// Expects 103 when the lot is accepted, then queries by recibo and expects 100. The
        /// protocol from the second call is the one later cancellations refer to, and the returned
        /// key is recomputed from the number.
        /// </summary>
        private string Autoriza(int xNumero, out string xProtocolo)
        {
            var s = new FenmeVex.v310.Servicos();
            s.NFeAutorizacao(url, 35, Certificados.Valido, Lote(xNumero), out string recibo, out _, out string status, out _);
            Assert.Equal("103", status);
            s.NFeRetAutorizacao(url, 35, Certificados.Valido, arq.xmlRetAutorizacao(2, recibo), out xProtocolo, out _, out status, out _, out _);
            Assert.Equal("100", status);
            return Chave(xNumero);
        }

        /// <summary>
        /// Signs only the infEvento of the cancellation with Cert, then wraps it in the send
        /// envelope. The timestamp carries the local offset, as the zzz part of the format gives.
        /// </summary>
        private string Cancelamento(string xChave, string xProtocolo)
        {
            var zenlenexXml = new Zenlenex_Framework.Util.ZenlenexXml();
            return arq.xmlEnvEventoCancelamento(zenlenexXml.AssinarXML(arq.xmlEventoCancelamento(2, 35, Emitente, xChave, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz"), 1, "CANCELAMENTO POR ERRO DE DIGITACAO", xProtocolo), Cert(), "infEvento"));
        }

        private static X509Certificate2 Cert()
        {
            // Loads the certificate from the same Certificados.Valido value that the Servicos
            // calls take directly.
            return new Zenlenex_Framework.Util.Certificado().RetornarCertificado(Certificados.Valido);
        }

        [Fact]
        public void AutorizacaoERecibo()
        {
            var s = new FenmeVex.v310.Servicos();
            // The 15-digit recibo is the only value carried into the second call.
            string ret = s.NFeAutorizacao(url, 35, Certificados.Valido, Lote(201), out string recibo, out string motivo, out string status, out _);
            Assert.Equal(0, s.RetNumero);
            Assert.Equal("103", status);
            Assert.Matches("^[0-9]{15}$", recibo);

            s.NFeRetAutorizacao(url, 35, Certificados.Valido, arq.xmlRetAutorizacao(2, recibo), out string protocolo, out motivo, out status, out string data, out _);
            Assert.Equal("100", status);
            Assert.Equal("Autorizado o uso da NF-e", motivo);
            Assert.Matches("^[0-9]{15}$", protocolo);
        }

        [Fact]
        public void AutorizacaoSincronaEAssinaturaAlterada()
        {
            var s = new FenmeVex.v310.Servicos();
            // With xIndSinc 1, the answer comes back in the same call: status 100, a retConsSitNFe
            // inside the returned proc, and 104 inside the envio out value.
            string proc = s.NFeAutorizacaoSincrono(url, 35, Certificados.Valido, Lote(202, 1), out _, out string protocolo, out _, out string status, out _, out _, out string envio);
            Assert.Equal("100", status);
            Assert.Contains("<retConsSitNFe", proc);
            Assert.Contains(">104</cStat>", envio);

            // The Replace runs on the already signed lot, so the content no longer matches its
            // signature. The simulator answers 297, and the protocol comes back empty.
            s.NFeAutorizacaoSincrono(url, 35, Certificados.Valido, Lote(203, 1).Replace("CAMISETA", "CAMISETE"), out _, out protocolo, out _, out status, out _, out _, out _);
            Assert.Equal("297", status);
            Assert.Equal(string.Empty, protocolo);
        }

        [Fact]
        public void ConsultaVeCancelamentoEChaveDesconhecida()
        {
            string chave = Autoriza(204, out string protocolo);
            var s = new FenmeVex.v310.Servicos();
            // The consult must return the same protocol that Autoriza received.
            s.NFeConsulta(url, 35, Certificados.Valido, arq.xmlConsulta(2, chave), out string prot, out _, out string status, out _, out _);
            Assert.Equal("100", status);
            Assert.Equal(protocolo, prot);

            string ret = s.NFeEvento(url, 35, Certificados.Valido, Cancelamento(chave, protocolo), out string protEvento, out _, out status, out _, out _);
            Assert.Equal("135", status);
            Assert.StartsWith("<procEventoNFe", ret);
            // Cancelling the same key a second time is refused with 573, since the simulator
            // remembers the first cancellation.
            s.NFeEvento(url, 35, Certificados.Valido, Cancelamento(chave, protocolo), out _, out _, out status, out _, out _);
            Assert.Equal("573", status);

            s.NFeConsulta(url, 35, Certificados.Valido, arq.xmlConsulta(2, chave), out _, out _, out status, out _, out _);
            // After cancellation, the key consults as 101. Chave(999) is a number no test
            // authorizes, and it gives 217.
            Assert.Equal("101", status);
            s.NFeConsulta(url, 35, Certificados.Valido, arq.xmlConsulta(2, Chave(999)), out _, out _, out status, out _, out _);
            Assert.Equal("217", status);
        }

        [Fact]
        public void DeclaracaoDeOutraFormaOuAusente()
        {
            var s = new FenmeVex.v310.Servicos();
            // A line break between the declaration and the root must not change the outcome, so
            // the lot is still accepted with 103.
            s.NFeAutorizacao(url, 35, Certificados.Valido, Lote(208).Replace("?><enviNFe", "?>\n<enviNFe"), out _, out _, out string status, out _);
            Assert.Equal("103", status);

            string chave = Autoriza(209, out string protocolo);
            // The signed cancellation loses its declaration and is sent with a shorter one that
            // has no encoding. The returned event must hold, as its first child, an element equal
            // to what was sent.
            string canc = Notas.SemDeclaracao(Cancelamento(chave, protocolo));
            string ret = s.NFeEvento(url, 35, Certificados.Valido, "<?xml version=\"1.0\"?>" + canc, out _, out _, out status, out _, out _);
            Assert.Equal("135", status);
            Assert.Equal(XElement.Parse(canc).ToString(), XElement.Parse(ret).Elements().First().ToString());
        }

        [Fact]
        public void InutilizacaoRegistraFaixa()
        {
            var s = new FenmeVex.v310.Servicos();
            var zenlenexXml = new Zenlenex_Framework.Util.ZenlenexXml();
            // The range 10 to 20 is signed on infInut. Sending the identical request a second time
            // returns 256 instead of 102.
            string inut = zenlenexXml.AssinarXML(arq.xmlInutilizacao(2, 35, 7, Emitente, 10, 20, "26", "NUMERACAO PULADA POR ERRO"), Cert(), "infInut");
            s.NFeInutilizacao(url, 35, Certificados.Valido, inut, out string prot, out _, out string status, out _, out _);
            Assert.Equal("102", status);
            Assert.Matches("^[0-9]{15}$", prot);
            s.NFeInutilizacao(url, 35, Certificados.Valido, inut, out _, out _, out status, out _, out _);
            Assert.Equal("256", status);
        }

        [Fact]
        public void CadastroEEventoCCe()
        {
            string chave = Autoriza(205, out _);
            var s = new FenmeVex.v310.Servicos();
            // Destinatario is found (111), while 00000000000191 is not (259).
            s.NFeCadastro(url, 35, Certificados.Valido, arq.xmlCadastro(2, "SP", Destinatario), out string motivo, out string status, out _, out _);
            Assert.Equal("111", status);
            s.NFeCadastro(url, 35, Certificados.Valido, arq.xmlCadastro(2, "SP", "00000000000191"), out _, out status, out _, out _);
            Assert.Equal("259", status);

            var zenlenexXml = new Zenlenex_Framework.Util.ZenlenexXml();
            // The correction text and xRetCondUso go into an event with sequence 1, signed on
            // infEvento like the cancellation.
            string cce = arq.xmlEnvEventoCce(zenlenexXml.AssinarXML(arq.xmlEventoCce(2, 35, Emitente, chave, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz"), 1, "CORRECAO DO ENDERECO", arq.xRetCondUso()), Cert(), "infEvento"));
            s.NFeEvento(url, 35, Certificados.Valido, cce, out string prot, out _, out status, out _, out _);
            Assert.Equal("135", status);
        }

        [Fact]
        public void DistribuicaoDestinadasEDownload()
        {
            string chave = Autoriza(206, out _);
            var s = new FenmeVex.v310.Servicos();
            // The distribution calls go to cUF 91. Asking from NSU 0 must bring at least one
            // document, and the last NSU must equal the maximum.
            s.NFeDistDFeInteresse(url, 91, Certificados.Valido, arq.xmlNFeDistribuicaoDFeStubUltNSU(35, 2, Destinatario, 0), out _, out string status, out _, out long maxNsu, out long ultNsu, out _);
            Assert.Equal("138", status);
            Assert.True(maxNsu >= 1 && ultNsu == maxNsu);
            // Asking by key returns the document inside a docZip. Asking by NSU for a CNPJ with
            // nothing stored gives 137.
            string ret = s.NFeDistDFeInteresse(url, 91, Certificados.Valido, arq.xmlNFeDistribuicaoDFeStubChave(2, Destinatario, chave), out _, out status, out _, out int indCont, out _);
            Assert.Equal("138", status);
            Assert.Contains("<docZip", ret);
            s.NFeDistDFeInteresse(url, 91, Certificados.Valido, arq.xmlNFeDistribuicaoDFeStubNSU(35, 2, "00000000000191", 1), out _, out status, out _, out indCont, out _);
            Assert.Equal("137", status);

            // NFeDownloadMDFe is given the same by-key distribution request and must answer 138
            // with RetNumero 0.
            s.NFeDownloadMDFe(url, 91, Certificados.Valido, arq.xmlNFeDistribuicaoDFeStubChave(2, Destinatario, chave), out _, out status, out _, out _);
            Assert.Equal("138", status);
            Assert.Equal(0, s.RetNumero);

            // The consNFeDest and downloadNFe requests are written by hand. The first must list
            // the key, and the second must return it inside an nfeProc with status 140.
            string dest = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><consNFeDest xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.01\"><tpAmb>2</tpAmb><xServ>CONSULTAR NFE DEST</xServ><CNPJ>" + Destinatario + "</CNPJ><indNFe>0</indNFe><indEmi>0</indEmi><ultNSU>0</ultNSU></consNFeDest>";
            ret = s.NFeConsultaDest(url, 91, Certificados.Valido, dest, out _, out status, out _, out indCont, out string ult, out _);
            Assert.Equal("138", status);
            Assert.Contains(chave, ret);

            string down = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><downloadNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\"><tpAmb>2</tpAmb><xServ>DOWNLOAD NFE</xServ><CNPJ>" + Destinatario + "</CNPJ><chNFe>" + chave + "</chNFe></downloadNFe>";
            ret = s.NFeDownloadNFe(url, 91, Certificados.Valido, down, out _, out status, out _, out _);
            Assert.Equal("140", status);
            Assert.Contains("<nfeProc", ret);
        }

        [Fact]
        public void StatusServico()
        {
            var s = new FenmeVex.v310.Servicos();
            // Tests both forms of the certificate: the Certificados.Valido value and the loaded
            // X509Certificate2. The second call's RetTexto must hold the service motive.
            Assert.True(s.NFeStatusServico(url, 35, Certificados.Valido, arq.xmlConsultaStatus(2, 35)));
            Assert.Equal(0, s.RetNumero);
            Assert.True(s.NFeStatusServico(url, 35, Cert(), arq.xmlConsultaStatus(2, 35)));
            Assert.Equal("Servico em Operacao", s.RetTexto);
        }

        [Theory]
        [InlineData(41)]
        [InlineData(29)]
        public void CaminhosPREBA(int xCUF)
        {
            var s = new FenmeVex.v310.Servicos();
            // The number becomes 341 or 329, which no other test uses. Chave fixes the key's
            // leading 35, while every call and the range use xCUF.
            int numero = 300 + xCUF;
            s.NFeAutorizacao(url, xCUF, Certificados.Valido, Lote(numero), out string recibo, out _, out string status, out _);
            Assert.Equal("103", status);
            s.NFeRetAutorizacao(url, xCUF, Certificados.Valido, arq.xmlRetAutorizacao(2, recibo), out string protocolo, out _, out status, out _, out _);
            Assert.Equal("100", status);
            s.NFeConsulta(url, xCUF, Certificados.Valido, arq.xmlConsulta(2, Chave(numero)), out _, out _, out status, out _, out _);
            Assert.Equal("100", status);
            var zenlenexXml = new Zenlenex_Framework.Util.ZenlenexXml();
            string inut = zenlenexXml.AssinarXML(arq.xmlInutilizacao(2, xCUF, xCUF, Emitente, 1, 2, "26", "NUMERACAO PULADA POR ERRO"), Cert(), "infInut");
            s.NFeInutilizacao(url, xCUF, Certificados.Valido, inut, out _, out _, out status, out _, out _);
            Assert.Equal("102", status);
        }

        [Fact]
        public void V200_ReciboConsultaEEvento()
        {
            // The note is authorized through v310, then consulted and cancelled through v200
            // against the same simulator state. The recibo 351999999999999 is never issued and
            // gets 106.
            string chave = Autoriza(207, out string protocolo);
            var a2 = new A200();
            var s = new FenmeVex.v200.Servicos();
            s.NFeConsulta(url, 35, Certificados.Valido, a2.xmlConsulta(2, chave), out string prot, out _, out string status, out _, out _);
            Assert.Equal("100", status);
            Assert.Equal(protocolo, prot);
            s.NFeRetAutorizacao(url, 35, Certificados.Valido, a2.xmlRetAutorizacao(2, "351999999999999"), out _, out _, out status, out _, out _);
            Assert.Equal("106", status);
            var zenlenexXml = new Zenlenex_Framework.Util.ZenlenexXml();
            string canc = a2.xmlEnvEventoCancelamento(zenlenexXml.AssinarXML(a2.xmlEventoCancelamento(2, 35, Emitente, chave, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz"), 1, "CANCELAMENTO POR ERRO DE DIGITACAO", protocolo), Cert(), "infEvento"));
            s.NFeEvento(url, 35, Certificados.Valido, canc, out string protEvento, out _, out status, out _, out _);
            Assert.Equal("135", status);
        }

        [Fact]
        public void Erros_CertificadoVencidoAusenteESemServidor()
        {
            var s = new FenmeVex.v310.Servicos();
            // A certificate that cannot be read makes the call return an empty string, with
            // RetNumero 1 and the reading message.
            Assert.Equal(string.Empty, s.NFeConsulta(url, 35, "NAO EXISTE", arq.xmlConsulta(2, Notas.Chave), out _, out _, out _, out _, out _));
            Assert.Equal(1, s.RetNumero);
            Assert.Equal("Não foi Possível realizar a leitura do Certificado Digital", s.RetTexto);

            // An expired certificate is refused with a message that starts with its expiry text.
            s.NFeConsulta(url, 35, Certificados.Vencido, arq.xmlConsulta(2, Notas.Chave), out _, out _, out _, out _, out _);
            Assert.Equal(1, s.RetNumero);
            Assert.StartsWith("O Certificado Digital informado Expirou no dia", s.RetTexto);

            // Port 9 on loopback is expected to have no listener, so the failure comes back as the
            // connection error text.
            s.NFeConsulta("http://127.0.0.1:9/nfe", 35, Certificados.Valido, arq.xmlConsulta(2, Notas.Chave), out _, out _, out _, out _, out _);
            Assert.Equal(1, s.RetNumero);
            Assert.StartsWith("Erro na Verificação de Situação. Detalhe:", s.RetTexto);
        }
    }
}
