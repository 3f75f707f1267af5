// Stand-in dos web services da SEFAZ, que não podem ser alcançados daqui. Não é o serviço real:
// um servidor HTTP SOAP pequeno em 127.0.0.1 que faz o trabalho a partir do que recebe, sem
// respostas prontas. Confere a assinatura XML do que deve vir assinado, autoriza os lotes e guarda
// cada NF-e pela chave com recibo (nRec) e protocolo (nProt), responde recibo, consulta, eventos,
// inutilização, cadastro, distribuição, destinadas, download e status a partir do que guarda.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace SefazSimulador
{
    public class Simulador : IDisposable
    {
        private static readonly XNamespace Nfe = "http://www.portalfiscal.inf.br/nfe";
        private readonly HttpListener ouvinte = new HttpListener();
        private readonly object trava = new object();
        /// <summary>
        /// Notes, receipts and voided ranges live only in memory and are lost when the process
        /// ends.
        /// </summary>
        private readonly List<Nota> notas = new List<Nota>();
        private readonly Dictionary<string, List<XElement>> recibos = new Dictionary<string, List<XElement>>();
        private readonly List<XElement> inutilizacoes = new List<XElement>();
        private long sequencia;

        public string Endereco { get; }

        private class Nota
        {
            public string Chave, CnpjEmit, CnpjDest;
            public long Nsu;
            public XElement NFe, Prot;
            public bool Cancelada;
            public readonly List<XElement> Eventos = new List<XElement>();
        }

        public Simulador(int xPorta)
        {
            // The real SEFAZ services use HTTPS with a client certificate; this listens on plain
            // HTTP on the loopback address.
            Endereco = "http://127.0.0.1:" + xPorta + "/";
            ouvinte.Prefixes.Add(Endereco);
        }

        public void Iniciar()
        {
            ouvinte.Start();
            new Thread(() =>
            {
                while (ouvinte.IsListening)
                {
                    try { Atender(ouvinte.GetContext()); }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            ouvinte.Close();
        }

        private void Atender(HttpListenerContext xContexto)
        {
            XNamespace soap = "http://www.w3.org/2003/05/soap-envelope";
            XElement resposta;
            int codigo = 200;
            try
            {
                string texto = new StreamReader(xContexto.Request.InputStream, Encoding.UTF8).ReadToEnd();
                var envelope = XDocument.Parse(texto, LoadOptions.PreserveWhitespace).Root;
                soap = envelope.Name.Namespace;
                XElement dados = envelope.Element(soap + "Body").Elements().First();
                string acao = xContexto.Request.Headers["SOAPAction"] ?? (xContexto.Request.ContentType ?? "").Split(';').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("action=")) ?? "";
                string metodo = acao.Replace("action=", "").Trim('"').Split('/').Last();
                lock (trava)
                    resposta = new XElement(dados.Name.Namespace + (metodo + "Result"), Responder(dados.Elements().First()));
            }
            catch (Exception ex)
            {
                codigo = 500;
                resposta = new XElement(soap + "Fault", new XElement("faultstring", ex.Message));
            }
            var saida = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap.NamespaceName), new XElement(soap + "Body", resposta));
            byte[] bytes = Encoding.UTF8.GetBytes(saida.ToString(SaveOptions.DisableFormatting));
            xContexto.Response.StatusCode = codigo;
            xContexto.Response.ContentType = (soap.NamespaceName.Contains("2003") ? "application/soap+xml" : "text/xml") + "; charset=utf-8";
            xContexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
            xContexto.Response.Close();
        }

        private XElement Responder(XElement xPedido)
        {
            switch (xPedido.Name.LocalName)
            {
                case "enviNFe": return Autorizar(xPedido);
                case "consReciNFe": return RetornoRecibo(xPedido);
                case "consSitNFe": return Situacao(xPedido);
                case "inutNFe": return Inutilizar(xPedido);
                case "ConsCad": return Cadastro(xPedido);
                case "envEvento": return Eventos(xPedido);
                case "distDFeInt": return Distribuicao(xPedido);
                case "consNFeDest": return Destinadas(xPedido);
                case "downloadNFe": return Download(xPedido);
                case "consStatServ":
                    return Ret("retConsStatServ", xPedido, 107, "Servico em Operacao", E("cUF", V(xPedido, "cUF")), E("dhRecbto", Agora()), E("tMed", 1));
                default: throw new Exception("Pedido não reconhecido: " + xPedido.Name.LocalName);
            }
        }

        private XElement Autorizar(XElement xLote)
        {
            var prots = new List<XElement>();
            foreach (XElement nfe in xLote.Elements(Nfe + "NFe"))
            {
                XElement inf = nfe.Element(Nfe + "infNFe");
                string chave = inf.Attribute("Id").Value.Substring(3);
                // Only the signature and duplicate keys are checked. The real service also
                // validates the schema, rejecting with 225, and applies many other rules that are
                // skipped here.
                int cStat = !Assinado(nfe) ? 297 : Procura(chave) != null ? 204 : 100;
                var prot = Protocolo(nfe, chave, cStat, cStat == 100 ? "Autorizado o uso da NF-e" : cStat == 297 ? "Rejeicao: Assinatura difere do calculado" : "Rejeicao: Duplicidade de NF-e");
                if (cStat == 100)
                    notas.Add(new Nota { Chave = chave, NFe = nfe, Prot = prot, Nsu = notas.Count + 1, CnpjEmit = V(inf.Element(Nfe + "emit"), "CNPJ"), CnpjDest = V(inf.Element(Nfe + "dest"), "CNPJ") ?? V(inf.Element(Nfe + "dest"), "CPF") });
                prots.Add(prot);
            }
            // The lot is handled at once, so a later receipt query never answers 105 (lot in
            // processing), which the real service can.
            string nRec = "351" + (++sequencia).ToString("D12");
            recibos[nRec] = prots;
            if (V(xLote, "indSinc") == "1")
                return Ret("retEnviNFe", xLote, 104, "Lote processado", E("cUF", V(xLote.Descendants(Nfe + "ide").FirstOrDefault(), "cUF")), E("dhRecbto", Agora()), prots);
            return Ret("retEnviNFe", xLote, 103, "Lote recebido com sucesso", E("dhRecbto", Agora()), E("infRec", E("nRec", nRec), E("tMed", 1)));
        }

        private XElement RetornoRecibo(XElement xPedido)
        {
            string nRec = V(xPedido, "nRec");
            if (!recibos.ContainsKey(nRec))
                return Ret("retConsReciNFe", xPedido, 106, "Lote nao localizado", E("nRec", nRec));
            return Ret("retConsReciNFe", xPedido, 104, "Lote processado", E("nRec", nRec), E("dhRecbto", Agora()), recibos[nRec]);
        }

        private XElement Situacao(XElement xPedido)
        {
            Nota nota = Procura(V(xPedido, "chNFe"));
            if (nota == null)
                return Ret("retConsSitNFe", xPedido, 217, "Rejeicao: NF-e nao consta na base de dados da SEFAZ", E("dhRecbto", Agora()), E("chNFe", V(xPedido, "chNFe")));
            return Ret("retConsSitNFe", xPedido, nota.Cancelada ? 101 : 100, nota.Cancelada ? "Cancelamento de NF-e homologado" : "Autorizado o uso da NF-e", E("dhRecbto", Agora()), E("chNFe", nota.Chave), nota.Prot, nota.Eventos);
        }

        private XElement Inutilizar(XElement xPedido)
        {
            XElement inf = xPedido.Element(Nfe + "infInut");
            int ini = int.Parse(V(inf, "nNFIni")), fim = int.Parse(V(inf, "nNFFin"));
            bool repetida = inutilizacoes.Any(i => V(i, "CNPJ") == V(inf, "CNPJ") && V(i, "serie") == V(inf, "serie") && int.Parse(V(i, "nNFIni")) <= fim && int.Parse(V(i, "nNFFin")) >= ini);
            int cStat = !Assinado(xPedido) ? 297 : repetida ? 256 : 102;
            if (cStat == 102)
                inutilizacoes.Add(inf);
            var ret = new XElement(Nfe + "infInut", E("tpAmb", V(inf, "tpAmb")), E("verAplic", "SEFAZ-SIMULADOR"), E("cStat", cStat),
                E("xMotivo", cStat == 102 ? "Inutilizacao de numero homologado" : cStat == 297 ? "Rejeicao: Assinatura difere do calculado" : "Rejeicao: Uma NF-e da faixa ja esta inutilizada na Base de dados da SEFAZ"),
                E("cUF", V(inf, "cUF")), E("ano", V(inf, "ano")), E("CNPJ", V(inf, "CNPJ")), E("mod", V(inf, "mod")), E("serie", V(inf, "serie")), E("nNFIni", ini), E("nNFFin", fim), E("dhRecbto", Agora()),
                cStat == 102 ? E("nProt", NovoProtocolo()) : null);
            return new XElement(Nfe + "retInutNFe", new XAttribute("versao", xPedido.Attribute("versao").Value), ret);
        }

        private XElement Cadastro(XElement xPedido)
        {
            XElement inf = xPedido.Element(Nfe + "infCons");
            string doc = V(inf, "CNPJ") ?? V(inf, "CPF");
            // Only emitters and recipients of notes authorized in this process are found here, not
            // the state's taxpayer registry.
            XElement pessoa = notas.Select(n => n.NFe.Element(Nfe + "infNFe")).SelectMany(i => new[] { i.Element(Nfe + "emit"), i.Element(Nfe + "dest") })
                .FirstOrDefault(p => p != null && (V(p, "CNPJ") ?? V(p, "CPF")) == doc);
            var ret = new XElement(Nfe + "infCons", E("verAplic", "SEFAZ-SIMULADOR"), E("cStat", pessoa == null ? 259 : 111),
                E("xMotivo", pessoa == null ? "Rejeicao: CNPJ da consulta nao cadastrado como contribuinte na UF" : "Consulta cadastro com uma ocorrencia"), E("UF", V(inf, "UF")), E("CNPJ", doc), E("dhCons", Agora()));
            if (pessoa != null)
            {
                XElement ender = pessoa.Elements().FirstOrDefault(e => e.Name.LocalName.StartsWith("ender"));
                ret.Add(new XElement(Nfe + "infCad", E("IE", V(pessoa, "IE")), E("CNPJ", doc), E("UF", V(ender, "UF")), E("cSit", 1), E("xNome", V(pessoa, "xNome")),
                    new XElement(Nfe + "ender", E("xLgr", V(ender, "xLgr")), E("nro", V(ender, "nro")), E("xBairro", V(ender, "xBairro")), E("cMun", V(ender, "cMun")), E("xMun", V(ender, "xMun")), E("CEP", V(ender, "CEP")))));
            }
            return new XElement(Nfe + "retConsCad", new XAttribute("versao", xPedido.Attribute("versao").Value), ret);
        }

        private XElement Eventos(XElement xLote)
        {
            var rets = new List<XElement>();
            foreach (XElement evento in xLote.Elements(Nfe + "evento"))
            {
                XElement inf = evento.Element(Nfe + "infEvento");
                Nota nota = Procura(V(inf, "chNFe"));
                string tipo = V(inf, "tpEvento");
                // Only a second cancellation is rejected as a duplicate; other repeated events,
                // even with the same nSeqEvento, are registered again, unlike the real service.
                int cStat = !Assinado(evento) ? 297 : nota == null ? 217 : tipo == "110111" && nota.Cancelada ? 573 : 135;
                string motivo = cStat == 135 ? "Evento registrado e vinculado a NF-e" : cStat == 297 ? "Rejeicao: Assinatura difere do calculado" : cStat == 217 ? "Rejeicao: NF-e nao consta na base de dados da SEFAZ" : "Rejeicao: Duplicidade de evento";
                var ret = new XElement(Nfe + "retEvento", new XAttribute("versao", "1.00"), new XElement(Nfe + "infEvento", E("tpAmb", V(inf, "tpAmb")), E("verAplic", "SEFAZ-SIMULADOR"), E("cOrgao", V(inf, "cOrgao")),
                    E("cStat", cStat), E("xMotivo", motivo), E("chNFe", V(inf, "chNFe")), E("tpEvento", tipo), E("xEvento", V(inf.Element(Nfe + "detEvento"), "descEvento")), E("nSeqEvento", V(inf, "nSeqEvento")),
                    E("dhRegEvento", Agora()), cStat == 135 ? E("nProt", NovoProtocolo()) : null));
                if (cStat == 135)
                {
                    nota.Cancelada |= tipo == "110111";
                    nota.Eventos.Add(new XElement(Nfe + "procEventoNFe", new XAttribute("versao", "1.00"), evento, ret));
                }
                rets.Add(ret);
            }
            return Ret("retEnvEvento", xLote, 128, "Lote de Evento Processado", E("idLote", V(xLote, "idLote")), rets);
        }

        private XElement Distribuicao(XElement xPedido)
        {
            List<Nota> doDoc = DoDocumento(V(xPedido, "CNPJ") ?? V(xPedido, "CPF"));
            XElement dist = xPedido.Element(Nfe + "distNSU"), cons = xPedido.Element(Nfe + "consNSU"), chave = xPedido.Element(Nfe + "consChNFe");
            // Every matching note is returned as a full procNFe. The real service returns at most
            // 50 documents per call and can also send summaries and events.
            List<Nota> achadas = dist != null ? doDoc.Where(n => n.Nsu > long.Parse(V(dist, "ultNSU"))).ToList()
                : cons != null ? doDoc.Where(n => n.Nsu == long.Parse(V(cons, "NSU"))).ToList()
                : doDoc.Where(n => n.Chave == V(chave, "chNFe")).ToList();
            long maxNsu = doDoc.Select(n => n.Nsu).DefaultIfEmpty(0).Max();
            long ultNsu = achadas.Select(n => n.Nsu).DefaultIfEmpty(dist != null ? long.Parse(V(dist, "ultNSU")) : 0).Max();
            return Ret("retDistDFeInt", xPedido, achadas.Any() ? 138 : 137, achadas.Any() ? "Documento localizado" : "Nenhum documento localizado", E("dhResp", Agora()),
                E("ultNSU", ultNsu.ToString("D15")), E("maxNSU", maxNsu.ToString("D15")),
                achadas.Any() ? new XElement(Nfe + "loteDistDFeInt", achadas.Select(n => new XElement(Nfe + "docZip", new XAttribute("NSU", n.Nsu.ToString("D15")), new XAttribute("schema", "procNFe_v" + n.NFe.Element(Nfe + "infNFe").Attribute("versao").Value + ".xsd"), Zip(Proc(n))))) : null);
        }

        private XElement Destinadas(XElement xPedido)
        {
            long ult = long.Parse(V(xPedido, "ultNSU") ?? "0");
            List<Nota> achadas = notas.Where(n => n.CnpjDest == V(xPedido, "CNPJ") && n.Nsu > ult).ToList();
            return Ret("retConsNFeDest", xPedido, achadas.Any() ? 138 : 137, achadas.Any() ? "Documento localizado para o destinatario" : "Nenhum documento localizado para o destinatario", E("dhResp", Agora()), E("indCont", 0),
                E("ultNSU", achadas.Select(n => n.Nsu).DefaultIfEmpty(ult).Max()),
                achadas.Select(n => new XElement(Nfe + "ret", new XElement(Nfe + "resNFe", new XAttribute("NSU", n.Nsu), E("chNFe", n.Chave), E("CNPJ", n.CnpjEmit),
                    E("xNome", V(n.NFe.Descendants(Nfe + "emit").First(), "xNome")), E("vNF", V(n.NFe.Descendants(Nfe + "ICMSTot").First(), "vNF")), E("cSitNFe", n.Cancelada ? 3 : 1)))));
        }

        private XElement Download(XElement xPedido)
        {
            string doc = V(xPedido, "CNPJ");
            var rets = xPedido.Elements(Nfe + "chNFe").Select(c =>
            {
                Nota nota = DoDocumento(doc).FirstOrDefault(n => n.Chave == c.Value);
                return new XElement(Nfe + "retNFe", E("chNFe", c.Value), E("cStat", nota == null ? 217 : 140), E("xMotivo", nota == null ? "Rejeicao: NF-e nao consta na base de dados da SEFAZ" : "Download disponibilizado"),
                    nota == null ? null : new XElement(Nfe + "procNFe", Proc(nota)));
            });
            return Ret("retDownloadNFe", xPedido, 139, "Pedido de Download processado", E("dhResp", Agora()), rets);
        }

        private Nota Procura(string xChave)
        {
            return notas.FirstOrDefault(n => n.Chave == xChave);
        }

        private List<Nota> DoDocumento(string xDoc)
        {
            return notas.Where(n => n.CnpjEmit == xDoc || n.CnpjDest == xDoc).ToList();
        }

        private static XElement Proc(Nota xNota)
        {
            return new XElement(Nfe + "nfeProc", new XAttribute("versao", xNota.NFe.Element(Nfe + "infNFe").Attribute("versao").Value), xNota.NFe, xNota.Prot);
        }

        private static string Zip(XElement xXml)
        {
            var memoria = new MemoryStream();
            using (var gzip = new GZipStream(memoria, CompressionMode.Compress))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(xXml.ToString(SaveOptions.DisableFormatting));
                gzip.Write(bytes, 0, bytes.Length);
            }
            return Convert.ToBase64String(memoria.ToArray());
        }

        private XElement Protocolo(XElement xNFe, string xChave, int xStat, string xMotivo)
        {
            return new XElement(Nfe + "protNFe", new XAttribute("versao", xNFe.Element(Nfe + "infNFe").Attribute("versao").Value),
                new XElement(Nfe + "infProt", E("tpAmb", V(xNFe.Descendants(Nfe + "ide").First(), "tpAmb")), E("verAplic", "SEFAZ-SIMULADOR"), E("chNFe", xChave), E("dhRecbto", Agora()),
                    xStat == 100 ? E("nProt", NovoProtocolo()) : null, E("digVal", xNFe.Descendants(XName.Get("DigestValue", SignedXml.XmlDsigNamespaceUrl)).Select(d => d.Value).FirstOrDefault()),
                    E("cStat", xStat), E("xMotivo", xMotivo)));
        }

        /// <summary>
        /// Confere a assinatura do elemento com o certificado que ela mesma traz em KeyInfo.
        /// </summary>
        private static bool Assinado(XElement xElemento)
        {
            try
            {
                var doc = new XmlDocument { PreserveWhitespace = true };
                doc.LoadXml(xElemento.ToString(SaveOptions.DisableFormatting));
                var assinatura = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).OfType<XmlElement>().FirstOrDefault();
                if (assinatura == null)
                    return false;
                var signed = new SignedXml(doc);
                signed.LoadXml(assinatura);
                // CheckSignature with no arguments uses the key from the signature's own KeyInfo,
                // so the certificate chain that the real SEFAZ requires is never checked here.
                return signed.CheckSignature();
            }
            catch
            {
                return false;
            }
        }

        private string NovoProtocolo()
        {
            return "135" + DateTime.Now.ToString("yy") + (++sequencia).ToString("D10");
        }

        private static string Agora()
        {
            return DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
        }

        private static XElement Ret(string xNome, XElement xPedido, int xStat, string xMotivo, params object[] xResto)
        {
            return new XElement(Nfe + xNome, new XAttribute("versao", xPedido.Attribute("versao")?.Value ?? "1.00"), E("tpAmb", V(xPedido, "tpAmb") ?? V(xPedido.Descendants(Nfe + "tpAmb").FirstOrDefault(), null) ?? "2"),
                E("verAplic", "SEFAZ-SIMULADOR"), E("cStat", xStat), E("xMotivo", xMotivo), xResto);
        }

        private static XElement E(string xNome, params object[] xValor)
        {
            return new XElement(Nfe + xNome, xValor);
        }

        /// <summary>
        /// Valor do filho xNome (ou do próprio elemento, com xNome nulo); nulo quando não existe.
        /// </summary>
        private static string V(XElement xPai, string xNome)
        {
            return xNome == null ? xPai?.Value : xPai?.Element(Nfe + xNome)?.Value;
        }
    }
}
