/*
 * Checks XML text against XSD schemas that are embedded as resources in the executing assembly.
 * The caller picks a document kind from tpValida. ValidaArq asks retSchema for the matching
 * XmlSchemaSet, which AddXmlSchemaSet fills one resource at a time. It then passes the XML and
 * that set to ZenlenexXml.ValidarArquivoXML and rewrites the returned error text through
 * RetornaErroNFe. The class is exposed to COM with an auto-dual class interface.
 */
using Zenlenex_Framework.Util;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Schema;

namespace FenmeVex.v310.Esquema.PL008d
{
    [ClassInterface(ClassInterfaceType.AutoDual), ProgId("FenmeVex.v310.Esquema.PL008d.ValidaXml"), ComVisible(true)]
    public class ValidaXml
    {
        /// <summary>
        /// Selects the group of schemas that retSchema loads. ProcCce and ProcInutilizacao have no
        /// case in its switch, so their set holds only the signature schema.
        /// </summary>
        public enum tpValida
        {
            NFe,
            Lote,
            Recibo,
            Consulta,
            Inutlizacao,
            EventoCancelamento,
            EventoCCe,
            ProcNFe,
            ProcCce,
            ProcInutilizacao,
            MDFeNSU,
            MDFeChave
        }

        /// <summary> Retorna uma string formatada com os erros de validação do XML </summary>
        /// <param name="xErros"> String com os erros de validação </param>
        public static string RetornaErroNFe(string xErros)
        {
            // Pieces are separated by '|' and empty pieces are dropped. For example, "a||b|"
            // yields "a" and "b", and the result is "\na\nb": every error gets its own line,
            // including a leading newline. An empty input returns an empty string.
            string[] vetstr = xErros.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
            string ret = string.Empty;
            foreach (string Valor in vetstr)
            {
                ret = ret + "\n" + Valor;
            }
            return ret;
        }

        /// <summary> Valida um XML </summary>
        /// <param name="xTp"> Tipo do XML </param>
        /// <param name="xArq"> String contendo o XML </param>
        /// <param name="xRetErros"> Retorna as exceções encontradas </param>
        /// <returns> Verdadeiro ou Falso </returns>
        public static bool ValidaArq(tpValida xTp, string xArq, out string xRetErros)
        {
            // If any schema resource fails to load, retSchema returns null instead of a set, and
            // that null is what gets passed here. The raw error text from the validator is
            // formatted only after the call has filled it.
            bool ret = ZenlenexXml.ValidarArquivoXML(xArq, retSchema(xTp), out xRetErros);
            xRetErros = RetornaErroNFe(xRetErros);
            return ret;
        }

        /// <summary> Informa o Schema usado para a validação </summary>
        /// <param name="xTp"> Tipo de XML </param>
        public static XmlSchemaSet retSchema(tpValida xTp)
        {
            try
            {
                // Manifest resource names are the namespace path joined with dots, so each schema
                // file name is appended directly to this prefix.
                string PathSchema = "FenmeVex.v310.Esquema.PL008d.Esquema.";
                XmlSchemaSet schemaSet = new XmlSchemaSet();

                // Every kind except the two MDFe kinds gets the signature schema, added before any
                // of the kind-specific schemas.
                if (xTp != tpValida.MDFeNSU && xTp != tpValida.MDFeChave)
                {
                    AddXmlSchemaSet(PathSchema + "xmldsig-core-schema_v1.01.xsd", schemaSet);
                }

                switch (xTp)
                {
                    case tpValida.NFe:
                        {
                            AddXmlSchemaSet(PathSchema + "tiposBasico_v3.10.xsd", schemaSet);
                            AddXmlSchemaSet(PathSchema + "nfe_v3.10.xsd", schemaSet);
                            AddXmlSchemaSet(PathSchema + "leiauteNFe_v3.10.xsd", schemaSet);
                        }
                        break;
                    case tpValida.Lote:
                        {
                            AddXmlSchemaSet(PathSchema + "tiposBasico_v3.10.xsd", schemaSet);
                            AddXmlSchemaSet(PathSchema + "enviNFe_v3.10.xsd", schemaSet);
                            AddXmlSchemaSet(PathSchema + "leiauteNFe_v3.10.xsd", schemaSet);
                        }
                        break;
                    case tpValida.Recibo:
                        {
                            AddXmlSchemaSet(PathSchema + "tiposBasico_v3.10.xsd", schemaSet);
                            AddXmlSchemaSet(PathSchema + "consReciNFe_v3.10.xsd", schemaSet);
                            AddXmlSchemaSet(PathSchema + "leiauteNFe_v3.10.xsd", schemaSet);
                        }
                        break;
                    case tpValida.Inutlizacao:
                        {
                            AddXmlSchemaSet(PathSchema + "tiposBasico_v3.10.xsd", schemaSet);
                            AddXmlSchemaSet(PathSchema + "inutNFe_v3.10.xsd", schemaSet);
                            AddXmlSchemaSet(PathSchema + "leiauteInutNFe_v3.10.xsd", schemaSet);
                        }
                        break;
                    case tpValida.Consulta:
                        {
                            AddXmlSchemaSet(PathSchema + "tiposBasico_v3.10.xsd", schemaSet);
                            AddXmlSchemaSet(PathSchema + "consSitNFe_v3.10.xsd", schemaSet);
                            AddXmlSchemaSet(PathSchema + "leiauteConsSitNFe_v3.10.xsd", schemaSet);
                        }
                        break;
                    case tpValida.EventoCancelamento:
                        {
                            // The two event kinds load tiposBasico v1.03, while the other non-MDFe
                            // kinds load v3.10. Each event kind also adds a fourth schema that is
                            // specific to its event.
                            AddXmlSchemaSet(PathSchema + "tiposBasico_v1.03.xsd", schemaSet);
                            AddXmlSchemaSet(PathSchema + "envEventoCancNFe_v1.00.xsd", schemaSet);
                            AddXmlSchemaSet(PathSchema + "leiauteEventoCancNFe_v1.00.xsd", schemaSet);
                            AddXmlSchemaSet(PathSchema + "e110111_v1.00.xsd", schemaSet);
                        }
                        break;
                    case tpValida.EventoCCe:
                        {
                            AddXmlSchemaSet(PathSchema + "tiposBasico_v1.03.xsd", schemaSet);
                            AddXmlSchemaSet(PathSchema + "envCCe_v1.00.xsd", schemaSet);
                            AddXmlSchemaSet(PathSchema + "leiauteCCe_v1.00.xsd", schemaSet);
                            AddXmlSchemaSet(PathSchema + "e110110_v1.00.xsd", schemaSet);
                        }
                        break;
                    case tpValida.ProcNFe:
                        {
                            AddXmlSchemaSet(PathSchema + "tiposBasico_v3.10.xsd", schemaSet);
                            AddXmlSchemaSet(PathSchema + "procNFe_v3.10.xsd", schemaSet);
                            AddXmlSchemaSet(PathSchema + "leiauteNFe_v3.10.xsd", schemaSet);
                        }
                        break;
                    // Both MDFe kinds share the same two distribution schemas and skip the
                    // signature schema.
                    case tpValida.MDFeNSU:
                    case tpValida.MDFeChave:
                        {
                            AddXmlSchemaSet(PathSchema + "tiposDistDFe_v1.01.xsd", schemaSet);
                            AddXmlSchemaSet(PathSchema + "distDFeInt_v1.01.xsd", schemaSet);
                        }
                        break;
                }
                return schemaSet;
            }
            catch
            {
                // Any exception while reading or adding a schema, such as a missing resource or an
                // invalid XSD, gives null rather than a partly filled set.
                return null;
            }
        }

        /// <summary>
        /// Reads one embedded schema by its full resource name and adds it to the given set.
        /// Callers build the set by calling this several times in a fixed order.
        /// </summary>
        public static void AddXmlSchemaSet(string xSchema, XmlSchemaSet xXmlSet)
        {
            StreamReader reader;
            // GetManifestResourceStream returns null for a name that doesn't match exactly.
            // StreamReader then throws, and retSchema catches that exception.
            reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(xSchema));
            // With a null validation handler, XmlSchema.Read throws on schema errors instead of
            // reporting them, so a bad XSD ends the whole set build.
            xXmlSet.Add(XmlSchema.Read(reader, null));
            reader.Close();
        }
    }
}
