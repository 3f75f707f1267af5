/*
 * Validates NF-e request XML against XSD schemas embedded in the assembly and turns the raw error
 * list into readable Portuguese messages. ValidaArq gets a schema set from retSchema, which loads
 * each embedded resource through AddXmlSchemaSet. It then passes the document and the set to
 * ZenlenexXml.ValidarArquivoXML and rewrites the error text that comes back with RetornaErroNFe.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using Zenlenex_Framework.Util;

namespace FenmeVex.v200.Esquema.PL006q
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("FenmeVex.v200.Esquema.PL006q.ValidaXml")]
    [ComVisible(true)]
    public class ValidaXml
    {
        /// <summary>
        /// Splits the pipe-separated element names, skips empty entries, and appends one message
        /// per name with no separator between them. Names are compared after ToLower, so
        /// "infCpl|ncm|xProd" yields the two fixed messages followed by a generic one for xProd.
        /// </summary>
        public static string RetornaErroNFe(string xErros)
        {
            string[] sErros = xErros.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            string xErroValida = string.Empty;
            foreach (var err in sErros)
            {
                if (err.ToLower() == "infcpl") { xErroValida += "\"Dados Adicionais está possui algum Caractere não Aceito na NF-e\""; }
                else if (err.ToLower() == "ncm") { xErroValida += "\"NCM de um dos Produtos está Inválido\""; }
                else { xErroValida += "Elemento não Identificado: " + err + " - está com Valor Inválido"; }
            }
            return xErroValida;
        }

        /// <summary>
        /// Explicit int values give COM callers a fixed numeric mapping, from 0 for Recibo through
        /// 3 for EventoCCe.
        /// </summary>
        public enum tpValida : int
        {
            Recibo = 0,
            Consulta = 1,
            EventoCancelamento = 2,
            EventoCCe = 3,
        }
        
        public static bool ValidaArq(tpValida xTp, string xArq, out string xRetErros)
        {
            // The raw error text from the validator is replaced by its translated form, and the
            // boolean result is returned unchanged.
            bool lRetorno = ZenlenexXml.ValidarArquivoXML(xArq, retSchema(xTp), out xRetErros);
            xRetErros = RetornaErroNFe(xRetErros);
            return lRetorno;
        }

        public static System.Xml.Schema.XmlSchemaSet retSchema(tpValida xTp)
        {
            try
            {
                // Manifest resource names are this namespace prefix followed by the file name, so
                // each schema must be embedded under exactly this path.
                string PathSchema = "FenmeVex.v200.Esquema.PL006q.Esquema.";
                System.Xml.Schema.XmlSchemaSet xS = new System.Xml.Schema.XmlSchemaSet();
                // The signature schema is added first for every type; a value outside the enum
                // gets only this schema.
                AddXmlSchemaSet(PathSchema + "xmldsig-core-schema_v1.01.xsd", xS);
                switch (xTp)
                {
                    case tpValida.Recibo:
                        AddXmlSchemaSet(PathSchema + "tiposBasico_v1.03.xsd", xS);
                        AddXmlSchemaSet(PathSchema + "consReciNFe_v2.00.xsd", xS);
                        AddXmlSchemaSet(PathSchema + "leiauteNFe_v2.00.xsd", xS);
                        break;
                    case tpValida.Consulta:
                        AddXmlSchemaSet(PathSchema + "tiposBasico_v1.03.xsd", xS);
                        AddXmlSchemaSet(PathSchema + "consSitNFe_v2.01.xsd", xS);
                        AddXmlSchemaSet(PathSchema + "leiauteConsSitNFe_v2.01.xsd", xS);
                        break;
                    case tpValida.EventoCancelamento:
                        AddXmlSchemaSet(PathSchema + "tiposBasico_v1.03.xsd", xS);
                        AddXmlSchemaSet(PathSchema + "envEventoCancNFe_v1.00.xsd", xS);
                        AddXmlSchemaSet(PathSchema + "leiauteEventoCancNFe_v1.00.xsd", xS);
                        AddXmlSchemaSet(PathSchema + "e110111_v1.00.xsd", xS);
                        break;
                    case tpValida.EventoCCe:
                        AddXmlSchemaSet(PathSchema + "tiposBasico_v1.03.xsd", xS);
                        AddXmlSchemaSet(PathSchema + "envCCe_v1.00.xsd", xS);
                        AddXmlSchemaSet(PathSchema + "leiauteCCe_v1.00.xsd", xS);
                        AddXmlSchemaSet(PathSchema + "e110110_v1.00.xsd", xS);
                        break;
                }
                return xS;
            }
            catch
            {
                // Any failure returns null instead of a partial set. A missing resource is one
                // such failure: its null stream makes the StreamReader constructor throw.
                return null;
            }
        }

        public static void AddXmlSchemaSet(string xSchema, System.Xml.Schema.XmlSchemaSet xXmlSet)
        {
            StreamReader s = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(xSchema));
            // With a null handler, XmlSchema.Read throws on schema errors instead of reporting
            // them, and retSchema turns that exception into a null result.
            xXmlSet.Add(System.Xml.Schema.XmlSchema.Read(s, (ValidationEventHandler) null));
            s.Close();
        }
    }
}
