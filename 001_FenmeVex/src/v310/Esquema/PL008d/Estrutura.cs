using System;
using System.Data;
using System.Runtime.InteropServices;
using Zenlenex_Framework.Util;

namespace FenmeVex.v310.Esquema.PL008d
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("FenmeVex.v310.Esquema.PL008d.Estrutura")]
    [ComVisible(true)]
    public class Estrutura : Arquivos
    {
        /// <summary>
        /// Public parameterless constructor, which COM activation through a ProgId needs. It sets
        /// no state of its own, so every section starts from its field initialisers.
        /// </summary>
        public Estrutura() { }


        /// <summary>
        /// Identification section: one instance builds a single-row table through TabIde and
        /// GerarIde. Setters for codes, numbers and several indicators pass through this instance's
        /// xValida, and GerarIde refuses to build while that validator reports an error, unless the
        /// caller passes xValidar false.
        /// </summary>
        public class Ide : Estrutura
        {
            /// <summary>
            /// One validator per instance, shared by every checking setter below. GerarIde reads
            /// its RetNumero and RetTexto, so a value rejected by any setter of this object blocks
            /// the table that this same object builds.
            /// </summary>
            private Valida xValida = new Valida();
            private string ide_id = string.Empty;
            private string ide_versao = string.Empty;
            private int ide_cuf = 0;
            /// <summary>
            /// Default offset handed to Converte.CStringDateGmt for all three dates in GerarIde.
            /// Changing Ide_GMT therefore shifts the emission, exit and contingency dates together;
            /// there is no per-date offset.
            /// </summary>
            private int ide_gmt = 3;
            private int ide_cnf = 0;
            private string ide_natop = string.Empty;
            private int ide_indpag = 0;
            private string ide_mod = string.Empty;
            /// <summary>
            /// Series starts at 1 rather than 0, so a caller that never sets Ide_serie still writes
            /// 1 into the row.
            /// </summary>
            private int ide_serie = 1;
            private int ide_nnf = 0;
            /// <summary>
            /// Not nullable, so an emission date that is never set stays at default(DateTime) and
            /// is still formatted into the row by GerarIde.
            /// </summary>
            private DateTime ide_dhemi;
            /// <summary>
            /// Nullable on purpose of the row shape: GerarIde writes an empty string for this
            /// column while it is null, and a formatted date only once a value has been assigned.
            /// </summary>
            private DateTime? ide_dhsaient = null;
            /// <summary>
            /// Defaults of 1 here and in ide_iddest and ide_tpimp mean these three columns are
            /// never written as 0 when the caller leaves them unset.
            /// </summary>
            private int ide_tpnf = 1;
            private int ide_iddest = 1;
            private int ide_cmunfg = 0;
            private int ide_tpimp = 1;
            private int ide_tpemis = 0;
            private int ide_cdv = 0;
            private int ide_tpamb = 0;
            private int ide_finnfe = 0;
            private int ide_indfinal = 0;
            private int ide_indpres = 0;
            private string ide_verproc = string.Empty;
            /// <summary>
            /// Nullable like the exit date; GerarIde only formats it when a value is present,
            /// otherwise the ide_dhcont column receives an empty string.
            /// </summary>
            private DateTime? ide_dhcont = null;
            private string ide_xjust = string.Empty;

            /// <summary>
            /// Creates the empty identification table with every column typed string, so GerarIde
            /// must hand over text that is already formatted. The column order declared here fixes
            /// the position of every value in GerarIde's row array.
            /// </summary>
            public DataTable TabIde()
            {
                // Clears the inherited status first, so after this call RetNumero is 1 only when
                // creating this table failed and not because of some earlier call on the instance.
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    // The section key is put in Namespace; TableName is left at its default empty
                    // string, unlike the Pag and Card tables which set both.
                    return new DataTable()
                    {
                        Namespace = "tabIde",
                        Columns = {
                            {"ide_id", typeof(string)},
                            {"ide_versao", typeof(string)},
                            {"ide_cuf", typeof(string)},
                            {"ide_cnf", typeof(string)},
                            {"ide_natop", typeof(string)},
                            {"ide_indpag", typeof(string)},
                            {"ide_mod", typeof(string)},
                            {"ide_serie", typeof(string)},
                            {"ide_nnf", typeof(string)},
                            {"ide_dhemi", typeof(string)},
                            {"ide_dhsaient", typeof(string)},
                            {"ide_tpnf", typeof(string)},
                            {"ide_iddest", typeof(string)},
                            {"ide_cmunfg", typeof(string)},
                            {"ide_tpimp", typeof(string)},
                            {"ide_tpemis", typeof(string)},
                            {"ide_cdv", typeof(string)},
                            {"ide_tpamb", typeof(string)},
                            {"ide_finnfe", typeof(string)},
                            {"ide_indfinal", typeof(string)},
                            {"ide_indpres", typeof(string)},
                            {"ide_verproc", typeof(string)},
                            {"ide_dhcont", typeof(string)},
                            {"ide_xjust", typeof(string)}
                        }
                    };
                }
                catch (Exception ex)
                {
                    // On failure the caller receives null together with the message. GerarIde
                    // notices this through RetNumero rather than by testing the returned
                    // reference.
                    RetNumero = 1;
                    RetTexto = "Erro ao Criar Tabela Ide. Erro: " + ex.Message;
                    return null;
                }
            }

            /// <summary>
            /// The limit of 44 is applied both when storing and when reading, so the value placed
            /// in the row never exceeds what the setter allowed.
            /// </summary>
            public string Ide_Id
            {
                get { return Converte.CString(ide_id, 44); }
                set { ide_id = Converte.CString(value, 44); }
            }

            /// <summary>
            /// Version text with a limit of 4, applied on both set and get; it is not validated, so
            /// an empty version passes into the row as an empty string.
            /// </summary>
            public string Ide_Versao
            {
                get { return Converte.CString(ide_versao, 4); }
                set { ide_versao = Converte.CString(value, 4); }
            }

            /// <summary>
            /// The setter converts with Converte.CInt and then routes the value through xValida
            /// under the label Código UF, so a rejection shows up later in GerarIde with that label
            /// in RetTexto. The getter returns the stored number unchanged.
            /// </summary>
            public int Ide_cUf
            {
                get { return ide_cuf; }
                set { ide_cuf = xValida.CValidaInt(Converte.CInt(value), "Código UF - Tag Ide"); }
            }

            /// <summary>
            /// Not validated; any integer becomes the offset used for every date GerarIde formats.
            /// </summary>
            public int Ide_GMT
            {
                get { return Converte.CInt(ide_gmt); }
                set { ide_gmt = Converte.CInt(value); }
            }

            /// <summary>
            /// Validated under Código NF. GerarIde pads it to eight digits, so 1234 is written as
            /// 00001234 and 0 as 00000000.
            /// </summary>
            public int Ide_cNf
            {
                get { return ide_cnf; }
                set { ide_cnf = xValida.CValidaInt(Converte.CInt(value), "Código NF - Tag Ide"); }
            }

            /// <summary>
            /// The value is limited to 60 characters, cleaned by LimpaString and then validated.
            /// The getter returns the stored field as it is, since the cleaning already happened on
            /// the way in.
            /// </summary>
            public string Ide_natOp
            {
                get { return ide_natop; }
                set { ide_natop = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Natureza da Operação - Tag Ide"); }
            }

            /// <summary>
            /// Stored after Converte.CInt with no validation, so any integer, including the default
            /// 0, reaches the row.
            /// </summary>
            public int Ide_indPag
            {
                get { return ide_indpag; }
                set { ide_indpag = Converte.CInt(value); }
            }

            /// <summary>
            /// Model code limited to 2 characters and cleaned on both set and get. It is not
            /// validated, so an empty model writes an empty column.
            /// </summary>
            public string Ide_mod
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(ide_mod, 2)); }
                set { ide_mod = ZenlenexXml.LimpaString(Converte.CString(value, 2)); }
            }

            /// <summary>
            /// No validation; the initial value 1 stays in place until a caller assigns another
            /// series.
            /// </summary>
            public int Ide_serie
            {
                get { return ide_serie; }
                set { ide_serie = Converte.CInt(value); }
            }

            /// <summary>
            /// Validated under the label Numero da Nota; GerarIde writes it with plain ToString, so
            /// it carries no zero padding, unlike Ide_cNf.
            /// </summary>
            public int Ide_nnf
            {
                get { return ide_nnf; }
                set { ide_nnf = xValida.CValidaInt(Converte.CInt(value), "Numero da Nota"); }
            }

            /// <summary>
            /// Stored exactly as given, with no conversion; time zone handling happens only when
            /// GerarIde formats it with ide_gmt.
            /// </summary>
            public DateTime Ide_dhEmi
            {
                get { return ide_dhemi; }
                set { ide_dhemi = value; }
            }

            /// <summary>
            /// Assigning null clears the exit date again, which turns its row column back into an
            /// empty string.
            /// </summary>
            public DateTime? Ide_dhSaiEnt
            {
                get { return ide_dhsaient; }
                set { ide_dhsaient = value; }
            }

            /// <summary>
            /// Unvalidated type indicator; the initial 1 remains unless overwritten.
            /// </summary>
            public int Ide_tpNF
            {
                get { return ide_tpnf; }
                set { ide_tpnf = Converte.CInt(value); }
            }

            /// <summary>
            /// Validated under Indicador de Destinatário; it starts at 1, so a caller that never
            /// sets it still writes 1.
            /// </summary>
            public int Ide_idDest
            {
                get { return ide_iddest; }
                set { ide_iddest = xValida.CValidaInt(Converte.CInt(value), "Indicador de Destinatário - Tag Ide"); }
            }

            /// <summary>
            /// Validated municipality code, written with plain ToString and no padding in GerarIde.
            /// </summary>
            public int Ide_cMunFG
            {
                get { return ide_cmunfg; }
                set { ide_cmunfg = xValida.CValidaInt(Converte.CInt(value), "Codigo Municipio - Tag Ide"); }
            }

            /// <summary>
            /// Unvalidated; initial value 1.
            /// </summary>
            public int Ide_tpImp
            {
                get { return ide_tpimp; }
                set { ide_tpimp = Converte.CInt(value); }
            }

            /// <summary>
            /// Validated emission type. Its default 0 is still passed through the row if the setter
            /// is never called, because validation happens only inside the setter.
            /// </summary>
            public int Ide_tpEmis
            {
                get { return ide_tpemis; }
                set { ide_tpemis = xValida.CValidaInt(Converte.CInt(value), "Tipo de Emissão - Tag Ide"); }
            }

            /// <summary>
            /// Stored as given; nothing in this class computes a check digit from the other fields,
            /// so the caller must supply the value it expects to see in the row.
            /// </summary>
            public int Ide_cDV
            {
                get { return ide_cdv; }
                set { ide_cdv = Converte.CInt(value); }
            }

            /// <summary>
            /// Validated environment indicator. As with the other validated ints, a value that is
            /// never set skips validation entirely and is written as 0.
            /// </summary>
            public int Ide_tpAmb
            {
                get { return ide_tpamb; }
                set { ide_tpamb = xValida.CValidaInt(Converte.CInt(value), "Identificação do Ambiente - Tag Ide"); }
            }

            /// <summary>
            /// Validated purpose code, written with plain ToString.
            /// </summary>
            public int Ide_finNfe
            {
                get { return ide_finnfe; }
                set { ide_finnfe = xValida.CValidaInt(Converte.CInt(value), "Finalidade de Emissão - Tag Ide"); }
            }

            /// <summary>
            /// Unvalidated indicators here and in Ide_indPres; both default to 0.
            /// </summary>
            public int Ide_indFinal
            {
                get { return ide_indfinal; }
                set { ide_indfinal = Converte.CInt(value); }
            }

            public int Ide_indPres
            {
                get { return ide_indpres; }
                set { ide_indpres = Converte.CInt(value); }
            }

            /// <summary>
            /// Limited to 20 characters and cleaned on both set and get.
            /// </summary>
            public string Ide_verProc
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(ide_verproc, 20)); }
                set
                {
                    ide_verproc = ZenlenexXml.LimpaString(Converte.CString(value, 20));
                }
            }

            /// <summary>
            /// Contingency date; only its presence decides whether GerarIde writes a formatted date
            /// or an empty string.
            /// </summary>
            public DateTime? Ide_dhCont
            {
                get { return ide_dhcont; }
                set { ide_dhcont = value; }
            }

            /// <summary>
            /// Justification text limited to 256 characters and cleaned on both set and get; it is
            /// not validated, so it may be empty.
            /// </summary>
            public string Ide_xJust
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(ide_xjust, 256)); }
                set { ide_xjust = ZenlenexXml.LimpaString(Converte.CString(value, 256)); }
            }


            /// <summary>
            /// Builds the one-row identification table. It checks for recorded validation errors,
            /// creates the table through TabIde, formats the three dates with ide_gmt, and adds
            /// every value as text in TabIde's column order. It returns null with RetTexto filled
            /// on any failure.
            /// </summary>
            public DataTable GerarIde(bool xValidar = true)
            {
                // Reset so that a RetNumero of 1 left over from an earlier call on this instance
                // does not leak into this run.
                RetNumero = 0;
                RetTexto = string.Empty;

                // With xValidar false this check is skipped, and the table is built even when a
                // setter has rejected a value; the rejected value is then whatever the validator
                // handed back to the setter.
                if (xValidar == true && xValida.RetNumero == 1)
                {
                    RetNumero = 1;
                    RetTexto = xValida.RetTexto;
                    return null;
                }

                try
                {
                    // TabIde resets RetNumero itself and sets it to 1 only if creation throws; the
                    // check further down relies on that.
                    DataTable xTab_IDE = TabIde();
                    // Empty strings stand for absent dates, so a null exit or contingency date
                    // ends up as an empty column rather than a formatted default date.
                    string xDh = string.Empty;
                    string xDhS = string.Empty;
                    string xDhCont = string.Empty;

                    if (Ide_dhEmi != null)
                    {
                        // Formats the emission date with a dash separator and the stored offset;
                        // with the default ide_gmt of 3, that value is what
                        // Converte.CStringDateGmt receives.
                        xDh = Converte.CStringDateGmt(Ide_dhEmi, "-", ide_gmt);
                    }

                    if (Ide_dhSaiEnt != null)
                    {
                        // Converte.CDate turns the nullable value into a DateTime before it is
                        // formatted with the same offset as the emission date.
                        xDhS = Converte.CStringDateGmt(Converte.CDate(Ide_dhSaiEnt), "-", ide_gmt);
                    }

                    if (Ide_dhCont != null)
                    {
                        xDhCont = Converte.CStringDateGmt(Converte.CDate(Ide_dhCont), "-", ide_gmt);
                    }
                    // At this point RetNumero reflects only TabIde, because the date formatting
                    // above does not touch it. A failed table creation therefore ends the method
                    // here instead of failing on Rows.Add with a null table.
                    if (RetNumero == 1)
                    {
                        return null;
                    }
                    // Positional array: each value lands in the column at the same index of
                    // TabIde, so adding a column there needs a matching entry here at the same
                    // place. Only cNf is zero-padded; every other integer uses plain ToString.
                    xTab_IDE.Rows.Add(new object[] {
                             Ide_Id.ToString(),
                             Ide_Versao.ToString(),
                             Ide_cUf.ToString(),
                             Ide_cNf.ToString("00000000"),
                             Ide_natOp.ToString(),
                             Ide_indPag.ToString(),
                             Ide_mod.ToString(),
                             Ide_serie.ToString(),
                             Ide_nnf.ToString(),
                             xDh,
                             xDhS,
                             Ide_tpNF.ToString(),
                             Ide_idDest.ToString(),
                             Ide_cMunFG.ToString(),
                             Ide_tpImp.ToString(),
                             Ide_tpEmis.ToString(),
                             Ide_cDV.ToString(),
                             Ide_tpAmb.ToString(),
                             Ide_finNfe.ToString(),
                             Ide_indFinal.ToString(),
                             Ide_indPres.ToString(),
                             Ide_verProc.ToString(),
                             xDhCont,
                             Ide_xJust.ToString()
                    });
                    // The returned table holds exactly one row; each call creates a new table, so
                    // calling GerarIde twice yields two separate tables.
                    return xTab_IDE;
                }
                catch (Exception ex)
                {
                    // Any exception while filling ends here, including the ArgumentException that
                    // Rows.Add throws when the array holds more values than the table has columns.
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela Ide. Erro: " + ex.Message;
                    return null;
                }
            }
        }


        /// <summary>
        /// One referenced document per call: Nfref_tipo decides which group of columns in the row
        /// gets values, and every other column is written as an empty string. An instance can be
        /// reused for several references by setting fields, calling GerarNFRef with the caller's
        /// table and then LimparVariaveisNFRef.
        /// </summary>
        public class NFRef : Estrutura
        {
            private Valida xValida = new Valida();
            /// <summary>
            /// Starts as NFe, the enum's zero value, so a fresh instance fills only the refNFe
            /// column unless the type is changed.
            /// </summary>
            private TpDoc nfref_tipo;
            private string nfref_chave = string.Empty;
            /// <summary>
            /// Default state code 35, used for both the manual and the producer groups;
            /// LimparVariaveisNFRef restores this same value.
            /// </summary>
            private int nfref_cuf = 35;
            private string nfref_aamm = string.Empty;
            private string nfref_doc = string.Empty;
            private string nfref_ie = string.Empty;
            private string nfref_mod = "";
            private int nfref_serie = 0;
            private int nfref_nnf = 0;
            private int nfref_necf = 0;
            private int nfref_ncoo = 0;

            /// <summary>
            /// The members have explicit values 0 to 4. GerarNFRef compares against the members,
            /// and NFe being 0 makes it the type of any fresh or cleared instance.
            /// </summary>
            public enum TpDoc
            {
                NFe = 0,
                CTe = 1,
                ECF = 2,
                Manual = 3,
                Produtor = 4
            }

            /// <summary>
            /// Column groups follow the document kinds: the NF-e key, the nf group, the nfp group,
            /// the CT-e key and the ecf group. GerarNFRef writes values in this same order. The
            /// caller creates the table once and passes it to GerarNFRef for each reference.
            /// </summary>
            public DataTable TabNFRef()
            {
                // Status is cleared here, but GerarNFRef does not clear it, so a caller reusing
                // the instance sees a RetNumero of 1 from an earlier failed fill until this or
                // another resetting method runs.
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    return new DataTable()
                    {
                        Namespace = "tabNFRef",
                        Columns = {
                            {"nfref_nfe_refnfe", typeof(string)},
                            {"nfref_nf_cuf", typeof(string)},
                            {"nfref_nf_aamm", typeof(string)},
                            {"nfref_nf_cnpj", typeof(string)},
                            {"nfref_nf_mod", typeof(string)},
                            {"nfref_nf_serie", typeof(string)},
                            {"nfref_nf_nnf", typeof(string)},
                            {"nfref_nfp_cuf", typeof(string)},
                            {"nfref_nfp_aamm", typeof(string)},
                            {"nfref_nfp_cnpj", typeof(string)},
                            {"nfref_nfp_cpf", typeof(string)},
                            {"nfref_nfp_ie", typeof(string)},
                            {"nfref_nfp_mod", typeof(string)},
                            {"nfref_nfp_serie", typeof(string)},
                            {"nfref_nfp_nnf", typeof(string)},
                            {"nfref_cte_refcte", typeof(string)},
                            {"nfref_ecf_mod", typeof(string)},
                            {"nfref_ecf_necf", typeof(string)},
                            {"nfref_ecf_ncoo", typeof(string)}
                        }
                    };
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Criar Tabela NFRef. Erro: " + ex.Message;
                    return null;
                }
            }

            /// <summary>
            /// No conversion or validation; the value chosen here is read by every ternary in
            /// GerarNFRef.
            /// </summary>
            public TpDoc Nfref_tipo
            {
                get { return nfref_tipo; }
                set { nfref_tipo = value; }
            }

            /// <summary>
            /// Limit 44, applied only on set. The same key feeds the refNFe column for NFe and the
            /// refCTe column for CTe.
            /// </summary>
            public string Nfref_chave
            {
                get { return nfref_chave; }
                set { nfref_chave = Converte.CString(value, 44); }
            }

            /// <summary>
            /// Read only when the type is Manual or Produtor; for the other types the state code is
            /// ignored in the row.
            /// </summary>
            public int Nfref_cUF
            {
                get { return nfref_cuf; }
                set { nfref_cuf = Converte.CInt(value); }
            }

            /// <summary>
            /// Year-month text limited to 4 characters and used by the Manual and Produtor groups.
            /// </summary>
            public string Nfref_AAMM
            {
                get { return nfref_aamm; }
                set { nfref_aamm = Converte.CString(value, 4); }
            }

            /// <summary>
            /// The getter returns the already cleaned value, whose length GerarNFRef uses to tell a
            /// 14-character CNPJ from a CPF for producer references.
            /// </summary>
            public string Nfref_doc
            {
                get { return nfref_doc; }
                set
                {
                    // The first limit of 30 bounds the raw input while leaving room for
                    // punctuation, which is then removed. 12.345.678/0001-90 is 18 characters
                    // before this step and 14 after it, so no digit is lost to the later limit.
                    value = Converte.CString(value, 30).Replace(".", "").Replace("/", "").Replace("-", "");
                    // The final limit of 14 applies only after punctuation is gone, and cleaning
                    // follows, so the stored value holds the digits the caller typed.
                    nfref_doc = ZenlenexXml.LimpaString(Converte.CString(value, 14));
                }
            }

            /// <summary>
            /// State registration limited to 14 characters, written only in the producer group.
            /// </summary>
            public string Nfref_IE
            {
                get { return nfref_ie; }
                set { nfref_ie = Converte.CString(value, 14); }
            }

            /// <summary>
            /// Model code limited to 2 characters; shared by the Manual, Produtor and ECF groups.
            /// </summary>
            public string Nfref_mod
            {
                get { return nfref_mod; }
                set { nfref_mod = Converte.CString(value, 2); }
            }

            /// <summary>
            /// Series number used by the Manual and Produtor groups and written with plain
            /// ToString.
            /// </summary>
            public int Nfref_serie
            {
                get { return nfref_serie; }
                set { nfref_serie = Converte.CInt(value); }
            }

            /// <summary>
            /// Document number for the Manual and Produtor groups.
            /// </summary>
            public int Nfref_nNF
            {
                get { return nfref_nnf; }
                set { nfref_nnf = Converte.CInt(value); }
            }

            /// <summary>
            /// Read only for ECF references, together with Nfref_nCOO and Nfref_mod.
            /// </summary>
            public int Nfref_nECF
            {
                get { return nfref_necf; }
                set { nfref_necf = Converte.CInt(value); }
            }

            /// <summary>
            /// Written only in the last column of an ECF row.
            /// </summary>
            public int Nfref_nCOO
            {
                get { return nfref_ncoo; }
                set { nfref_ncoo = Converte.CInt(value); }
            }

            /// <summary>
            /// Adds one row to a table the caller built with TabNFRef. Fields that do not belong to
            /// the current Nfref_tipo become empty strings, so only one column group is filled per
            /// row. Errors set RetNumero and RetTexto; nothing is returned.
            /// </summary>
            public void GerarNFRef(DataTable xTab_Nfref)
            {
                try
                {
                    // At most one of these becomes non-empty, and only for Manual or Produtor
                    // references; for every other type both stay empty and are not written anyway.
                    string xCpf = string.Empty;
                    string xCnpj = string.Empty;

                    // Manual references always treat the document as a CNPJ, whatever its length.
                    if (Nfref_tipo == TpDoc.Manual)
                    {
                        xCnpj = Nfref_doc;
                    }

                    else if (Nfref_tipo == TpDoc.Produtor)
                    {
                        // A cleaned document of exactly 14 characters counts as a CNPJ; any other
                        // length, including empty, goes to the CPF column. For example,
                        // 123.456.789-01 becomes 12345678901, which has 11 characters, so it is
                        // written as a CPF.
                        if (Nfref_doc.Length == 14)
                        {
                            xCnpj = Nfref_doc;
                        }
                        else
                        {
                            xCpf = Nfref_doc;
                        }
                    }

                    // Each entry tests the type again. For an ECF reference only the last three
                    // columns get values, namely mod, nECF and nCOO, and for an NFe only the first
                    // column does; numbers use plain ToString without padding.
                    xTab_Nfref.Rows.Add(new object[] {
                        nfref_tipo == TpDoc.NFe ? nfref_chave : "",
                        nfref_tipo == TpDoc.Manual ? Nfref_cUF.ToString() : "",
                        nfref_tipo == TpDoc.Manual ? Nfref_AAMM : "",
                        nfref_tipo == TpDoc.Manual ? xCnpj : "",
                        nfref_tipo == TpDoc.Manual ? Nfref_mod : "",
                        nfref_tipo == TpDoc.Manual ? Nfref_serie.ToString() : "",
                        nfref_tipo == TpDoc.Manual ? Nfref_nNF.ToString() : "",

                        nfref_tipo == TpDoc.Produtor ? Nfref_cUF.ToString() : "",
                        nfref_tipo == TpDoc.Produtor ? Nfref_AAMM : "",
                        nfref_tipo == TpDoc.Produtor ? xCnpj : "",
                        nfref_tipo == TpDoc.Produtor ? xCpf : "",
                        nfref_tipo == TpDoc.Produtor ? Nfref_IE : "",
                        nfref_tipo == TpDoc.Produtor ? Nfref_mod : "",
                        nfref_tipo == TpDoc.Produtor ? Nfref_serie.ToString() : "",
                        nfref_tipo == TpDoc.Produtor ? Nfref_nNF.ToString() : "",
                        nfref_tipo == TpDoc.CTe ? Nfref_chave.ToString() : "",
                        nfref_tipo == TpDoc.ECF ? Nfref_mod.ToString() : "",
                        nfref_tipo == TpDoc.ECF ? Nfref_nECF.ToString() : "",
                        nfref_tipo == TpDoc.ECF ? Nfref_nCOO.ToString() : ""
                    });
                }
                catch (Exception ex)
                {
                    // The row is simply not added on failure; since nothing is returned, RetNumero
                    // is the only sign that the reference is missing from the table.
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela NFRef. Erro:" + ex.Message;
                }
            }

            /// <summary>
            /// Restores the same values the field initialisers give, including state code 35 and
            /// type NFe, so a reused instance does not carry fields from the previous reference
            /// into the next row. It writes the fields directly, so no setter conversion runs.
            /// </summary>
            public void LimparVariaveisNFRef()
            {
                nfref_tipo = TpDoc.NFe;
                nfref_chave = string.Empty;
                nfref_cuf = 35;
                nfref_aamm = string.Empty;
                nfref_doc = string.Empty;
                nfref_ie = string.Empty;
                nfref_mod = "";
                nfref_serie = 0;
                nfref_nnf = 0;
                nfref_necf = 0;
                nfref_ncoo = 0;
            }
        }


        /// <summary>
        /// Issuer section, built as a single-row table. Most identity and address setters check
        /// their values through xValida, and GerarEmit refuses to build while that validator
        /// reports an error, unless the caller passes xValidar false.
        /// </summary>
        public class Emit : Estrutura
        {
            private Valida xValida = new Valida();
            private string emit_cnpj = string.Empty;
            private string emit_xnome = string.Empty;
            private string emit_xfant = string.Empty;
            private string emit_xlgr = string.Empty;
            private string emit_nro = string.Empty;
            private string emit_xcpl = string.Empty;
            private string emit_xbairro = string.Empty;
            private int emit_cmun = 0;
            private string emit_xmun = string.Empty;
            private string emit_uf = string.Empty;
            private int emit_cep = 0;
            /// <summary>
            /// Country code 1058 and name Brasil are the defaults, so a caller that never sets the
            /// country still writes both columns.
            /// </summary>
            private int emit_cpais = 1058;
            private string emit_xpais = "Brasil";
            private string emit_fone = string.Empty;
            private string emit_ie = string.Empty;
            private string emit_iest = string.Empty;
            private string emit_im = string.Empty;
            private string emit_cnae = string.Empty;
            /// <summary>
            /// Tax regime code starts at 1 and is stored without validation.
            /// </summary>
            private int emit_crt = 1;

            /// <summary>
            /// Creates the empty issuer table with all columns typed string. GerarEmit relies on
            /// this order, and on RetNumero being cleared here, for its own null check.
            /// </summary>
            public DataTable TabEmit()
            {
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    return new DataTable()
                    {
                        Namespace = "tabEmit",
                        Columns = {
                            { "emit_cnpj", typeof(string) },
                            { "emit_xnome", typeof(string) },
                            { "emit_xfant", typeof(string) },
                            { "emit_xlgr", typeof(string) },
                            { "emit_nro", typeof(string) },
                            { "emit_xcpl", typeof(string) },
                            { "emit_xbairro", typeof(string) },
                            { "emit_cmun", typeof(string) },
                            { "emit_xmun", typeof(string) },
                            { "emit_uf", typeof(string) },
                            { "emit_cep", typeof(string) },
                            { "emit_cpais", typeof(string) },
                            { "emit_xpais", typeof(string) },
                            { "emit_fone", typeof(string) },
                            { "emit_ie", typeof(string) },
                            { "emit_iest", typeof(string) },
                            { "emit_im", typeof(string) },
                            { "emit_cnae", typeof(string) },
                            { "emit_crt", typeof(string) }
                        }
                    };
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    // Unlike most sections, the message places the exception text on a new line
                    // after the table name.
                    RetTexto = $"Erro ao Criar Tabela Emit. \r\n{ex.Message}";
                    return null;
                }
            }

            /// <summary>
            /// The getter cleans and limits again on read. The setter strips punctuation, limits
            /// the value to 14 characters, cleans it and validates it under CNPJ - Tag Emitente.
            /// </summary>
            public string Emit_CNPJ
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(emit_cnpj, 14)); }
                set
                {
                    // The first limit of 30 leaves room for dots, slashes and hyphens, which are
                    // removed before the 14-character limit, so 12.345.678/0001-90 keeps all 14
                    // digits.
                    value = Converte.CString(value, 30).Replace(".", "").Replace("/", "").Replace("-", "");
                    emit_cnpj = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 14)), "CNPJ - Tag Emitente");
                }
            }

            /// <summary>
            /// Company name limited to 60 characters, cleaned and validated. The getter applies the
            /// same limit and cleaning again.
            /// </summary>
            public string Emit_xNome
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(emit_xnome, 60)); }
                set { emit_xnome = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Razão Social - Tag Emitente"); }
            }

            /// <summary>
            /// Trade name is cleaned but not validated, so it may stay empty.
            /// </summary>
            public string Emit_xFant
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(emit_xfant, 60)); }
                set { emit_xfant = ZenlenexXml.LimpaString(Converte.CString(value, 60)); }
            }

            /// <summary>
            /// Street limited to 60 characters and validated; an empty street is handed to the
            /// validator like any other value.
            /// </summary>
            public string Emit_xLgr
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(emit_xlgr, 60)); }
                set { emit_xlgr = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Endereço - Tag Emitente"); }
            }

            /// <summary>
            /// The number is text, not int, so values with letters pass through; it is validated
            /// with a limit of 60.
            /// </summary>
            public string Emit_nro
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(emit_nro, 60)); }
                set { emit_nro = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Endereço Numero - Tag Emitente"); }
            }

            /// <summary>
            /// Complement is optional here: cleaned and limited but not validated.
            /// </summary>
            public string Emit_xCpl
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(emit_xcpl, 60)); }
                set { emit_xcpl = ZenlenexXml.LimpaString(Converte.CString(value, 60)); }
            }

            /// <summary>
            /// District limited to 60 characters and validated.
            /// </summary>
            public string Emit_xBairro
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(emit_xbairro, 60)); }
                set { emit_xbairro = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Bairro - Tag Emitente"); }
            }

            /// <summary>
            /// Validated municipality code. GerarEmit pads it to seven digits, so 12345 is written
            /// as 0012345.
            /// </summary>
            public int Emit_cMun
            {
                get { return emit_cmun; }
                set { emit_cmun = xValida.CValidaInt(Converte.CInt(value), "Cod.Municipio - Tag Emitente"); }
            }

            /// <summary>
            /// Municipality name limited to 60 characters and validated.
            /// </summary>
            public string Emit_xMun
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(emit_xmun, 60)); }
                set { emit_xmun = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Municipio - Tag Emitente"); }
            }

            /// <summary>
            /// Two-letter state text, cleaned and validated.
            /// </summary>
            public string Emit_UF
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(emit_uf, 2)); }
                set { emit_uf = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 2)), "UF - Tag Emitente"); }
            }

            /// <summary>
            /// Validated postal code kept as int. GerarEmit pads it to eight digits, so 1234567
            /// becomes 01234567.
            /// </summary>
            public int Emit_CEP
            {
                get { return emit_cep; }
                set { emit_cep = xValida.CValidaInt(Converte.CInt(value), "Cep - Tag Emitente"); }
            }

            /// <summary>
            /// Validated country code, defaulting to 1058, and passed to the row as an int.
            /// </summary>
            public int Emit_cPais
            {
                get { return emit_cpais; }
                set { emit_cpais = xValida.CValidaInt(Converte.CInt(value), "Cod.Pais - Tag Emitente"); }
            }

            /// <summary>
            /// Unlike the other names, this one is not passed through LimpaString, only limited to
            /// 60 characters and validated.
            /// </summary>
            public string Emit_xPais
            {
                get { return Converte.CString(emit_xpais, 60); }
                set { emit_xpais = xValida.CValidaString(Converte.CString(value, 60), "Nome Pais - Tag Emitente"); }
            }

            /// <summary>
            /// The removal list also contains the literal texts xx and Ramal:, applied after spaces
            /// are removed, so xx 1234-5678 Ramal: 12 is stored as 1234567812.
            /// </summary>
            public string Emit_fone
            {
                get { return Converte.CString(emit_fone, 14); }
                // The formatting characters are removed before the getter's 14-character cut, so
                // "(011) 91234-5678" keeps every digit and becomes "011912345678".
                set { emit_fone = Converte.CString(value).Replace("(", "").Replace(")", "").Replace("xx", "").Replace(" ", "").Replace("Ramal:", "").Replace("-", ""); }
            }

            /// <summary>
            /// The getter writes ISENTO into the field when it is empty. An unset or emptied IE is
            /// therefore always emitted as ISENTO, and the field keeps that text afterwards.
            /// </summary>
            public string Emit_IE
            {
                get
                {
                    // Reading the property mutates state: after one read, the field no longer
                    // holds the empty value the setter stored.
                    if (string.IsNullOrEmpty(emit_ie))
                    {
                        emit_ie = "ISENTO";
                    }
                    return ZenlenexXml.LimpaString(emit_ie);
                }
                set
                {
                    // An empty input, after the limit of 15, stores an empty field instead of
                    // going through the cleaning step; the getter then turns it into ISENTO.
                    if (string.IsNullOrEmpty(Converte.CString(value, 15)))
                    {
                        emit_ie = string.Empty;
                        return;
                    }
                    emit_ie = ZenlenexXml.LimpaString(Converte.CString(value, 15));
                }
            }

            /// <summary>
            /// Limited to 14 characters and cleaned on both set and get, with no validation.
            /// </summary>
            public string Emit_IEST
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(emit_iest, 14)); }
                set { emit_iest = ZenlenexXml.LimpaString(Converte.CString(value, 14)); }
            }

            /// <summary>
            /// Municipal registration limited to 15 characters; optional.
            /// </summary>
            public string Emit_IM
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(emit_im, 15)); }
                set { emit_im = ZenlenexXml.LimpaString(Converte.CString(value, 15)); }
            }

            /// <summary>
            /// Activity code limited to 7 characters and cleaned; optional.
            /// </summary>
            public string Emit_CNAE
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(emit_cnae, 7)); }
                set { emit_cnae = ZenlenexXml.LimpaString(Converte.CString(value, 7)); }
            }

            /// <summary>
            /// Stored as int with no range check and written to the row as an int.
            /// </summary>
            public int Emit_CRT
            {
                get { return emit_crt; }
                set { emit_crt = Converte.CInt(value); }
            }

            /// <summary>
            /// Builds the one-row issuer table, or returns null with RetTexto set. It does not
            /// clear RetNumero itself before its first check, but TabEmit does, so the later check
            /// reflects table creation only.
            /// </summary>
            public DataTable GerarEmit(bool xValidar = true)
            {
                // The validator's own status is what blocks the build here; the inherited
                // RetNumero is only copied from it, together with its text.
                if (xValidar == true && xValida.RetNumero == 1)
                {
                    RetNumero = 1;
                    RetTexto = xValida.RetTexto;
                    return null;
                }

                try
                {
                    // TabEmit resets RetNumero to 0 and sets it to 1 only on failure.
                    DataTable xTab_Emit = TabEmit();
                    if (RetNumero == 1)
                    {
                        return null;
                    }
                    // Municipality and postal code are padded with ToString formats, while cPais
                    // and CRT are handed over as int. Reading Emit_IE here may store ISENTO in the
                    // field as a side effect.
                    xTab_Emit.Rows.Add(new object[] {
                             Emit_CNPJ,
                             Emit_xNome,
                             Emit_xFant,
                             Emit_xLgr,
                             Emit_nro,
                             Emit_xCpl,
                             Emit_xBairro,
                             Emit_cMun.ToString("0000000"),
                             Emit_xMun,
                             Emit_UF,
                             Emit_CEP.ToString("00000000"),
                             Emit_cPais,
                             Emit_xPais,
                             Emit_fone,
                             Emit_IE,
                             Emit_IEST,
                             Emit_IM,
                             Emit_CNAE,
                             Emit_CRT
                    });
                    // A new table is created on every call, so earlier tables returned by
                    // GerarEmit are not changed.
                    return xTab_Emit;
                }
                catch (Exception ex)
                {
                    // The table is not returned on failure, even if the row was partly prepared.
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela Emit. Erro: " + ex.Message;
                    return null;
                }
            }
        }


        /// <summary>
        /// Recipient section. Unlike Emit, GerarDest may return a table with columns but no row:
        /// when Dest_habilitar is false it returns right after creating the table, before looking
        /// at validation errors.
        /// </summary>
        public class Dest : Estrutura
        {
            private Valida xValida = new Valida();
            private string dest_cnpj = string.Empty;
            private string dest_cpf = string.Empty;
            private string dest_idestrangeiro = string.Empty;
            private string dest_xnome = string.Empty;
            private string dest_xlgr = string.Empty;
            private string dest_nro = string.Empty;
            private string dest_xcpl = string.Empty;
            private string dest_xbairro = string.Empty;
            private int dest_cmun = 0;
            private string dest_xmun = string.Empty;
            private string dest_uf = string.Empty;
            private int dest_cep = 0;
            /// <summary>
            /// Default country code 1058 with the name written in upper case as BRASIL.
            /// </summary>
            private int dest_cpais = 1058;
            private string dest_xpais = "BRASIL";
            private string dest_fone = string.Empty;
            /// <summary>
            /// Indicator starts at 0 and, like the other validated ints, is only checked when the
            /// setter runs.
            /// </summary>
            private int dest_indiedest = 0;
            private string dest_ie = string.Empty;
            private string dest_isuf = string.Empty;
            private string dest_im = string.Empty;
            private string dest_email = string.Empty;

            /// <summary>
            /// Creates the empty recipient table with all columns typed string; GerarDest fills it
            /// positionally in this order.
            /// </summary>
            public DataTable TabDest()
            {
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    return new DataTable()
                    {
                        Namespace = "tabDest",
                        Columns = {
                            {"dest_cnpj", typeof(string)},
                            {"dest_cpf", typeof(string)},
                            {"dest_idestrangeiro", typeof(string)},
                            {"dest_xnome", typeof(string)},
                            {"dest_xlgr", typeof(string)},
                            {"dest_nro", typeof(string)},
                            {"dest_xcpl", typeof(string)},
                            {"dest_xbairro", typeof(string)},
                            {"dest_cmun", typeof(string)},
                            {"dest_xmun", typeof(string)},
                            {"dest_uf", typeof(string)},
                            {"dest_cep", typeof(string)},
                            {"dest_cpais", typeof(string)},
                            {"dest_xpais", typeof(string)},
                            {"dest_fone", typeof(string)},
                            {"dest_indiedest", typeof(string)},
                            {"dest_ie", typeof(string)},
                            {"dest_isuf", typeof(string)},
                            {"dest_im", typeof(string)},
                            {"dest_email", typeof(string)}
                        }
                    };
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Criar Tabela Dest. Erro: " + ex.Message;
                    return null;
                }
            }

            /// <summary>
            /// Not validated, so an empty CNPJ is accepted. The row carries CNPJ, CPF and foreign
            /// id side by side, and GerarDest does not choose among them.
            /// </summary>
            public string Dest_CNPJ
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(dest_cnpj, 14)); }
                set
                {
                    // Punctuation is removed before the 14-character limit, so a formatted number
                    // keeps every digit.
                    value = Converte.CString(value, 30).Replace(".", "").Replace("/", "").Replace("-", "");
                    dest_cnpj = ZenlenexXml.LimpaString(Converte.CString(value, 14));
                }
            }

            /// <summary>
            /// CPF limited to 11 characters after stripping, so 123.456.789-01 is stored as
            /// 12345678901.
            /// </summary>
            public string Dest_CPF
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(dest_cpf, 11)); }
                set
                {
                    value = Converte.CString(value, 30).Replace(".", "").Replace("/", "").Replace("-", "");
                    dest_cpf = ZenlenexXml.LimpaString(Converte.CString(value, 11));
                }
            }

            /// <summary>
            /// Foreign id has punctuation removed too, and then a limit of 20 rather than 14.
            /// </summary>
            public string Dest_idEstrangeiro
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(dest_idestrangeiro, 20)); }
                set
                {
                    value = Converte.CString(value, 30).Replace(".", "").Replace("/", "").Replace("-", "");
                    dest_idestrangeiro = ZenlenexXml.LimpaString(Converte.CString(value, 20));
                }
            }

            /// <summary>
            /// Recipient name limited to 60 characters and validated; the getter limits and cleans
            /// again.
            /// </summary>
            public string Dest_xNome
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(dest_xnome, 60)); }
                set { dest_xnome = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Razão Social - Tag Destinatario"); }
            }

            /// <summary>
            /// Street validated with a limit of 60.
            /// </summary>
            public string Dest_xLgr
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(dest_xlgr, 60)); }
                set { dest_xlgr = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Endereço - Tag Destinatario"); }
            }

            /// <summary>
            /// Validated text number, so non-numeric values are allowed.
            /// </summary>
            public string Dest_nro
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(dest_nro, 60)); }
                set { dest_nro = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Endereço Número - Tag Destinatario"); }
            }

            /// <summary>
            /// Complement: cleaned but not validated.
            /// </summary>
            public string Dest_xCpl
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(dest_xcpl, 60)); }
                set { dest_xcpl = ZenlenexXml.LimpaString(Converte.CString(value, 60)); }
            }

            /// <summary>
            /// District validated with a limit of 60.
            /// </summary>
            public string Dest_xBairro
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(dest_xbairro, 60)); }
                set { dest_xbairro = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Bairro - Tag Destinatario"); }
            }

            /// <summary>
            /// Validated municipality code. GerarDest passes it as an int without padding, unlike
            /// Emit's seven-digit format.
            /// </summary>
            public int Dest_cMun
            {
                get { return dest_cmun; }
                set { dest_cmun = xValida.CValidaInt(Converte.CInt(value), "Cod.Municipio - Tag Destinatario"); }
            }

            /// <summary>
            /// Municipality name validated with a limit of 60.
            /// </summary>
            public string Dest_xMun
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(dest_xmun, 60)); }
                set { dest_xmun = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Nome Municipio - Tag Destinatario"); }
            }

            /// <summary>
            /// State text validated with a limit of 2.
            /// </summary>
            public string Dest_UF
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(dest_uf, 2)); }
                set { dest_uf = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 2)), "UF - Tag Destinatario"); }
            }

            /// <summary>
            /// Postal code is not validated here, unlike Emit. GerarDest still pads it to eight
            /// digits, so an unset value prints as 00000000.
            /// </summary>
            public int Dest_CEP
            {
                get { return dest_cep; }
                set { dest_cep = Converte.CInt(value); }
            }

            /// <summary>
            /// Validated country code with default 1058.
            /// </summary>
            public int Dest_cPais
            {
                get { return dest_cpais; }
                set { dest_cpais = xValida.CValidaInt(Converte.CInt(value), "Cod.Pais - Destinatario"); }
            }

            /// <summary>
            /// Country name cleaned and validated; defaults to BRASIL.
            /// </summary>
            public string Dest_xPais
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(dest_xpais, 60)); }
                set { dest_xpais = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Nome Pais - Tag Destinatario"); }
            }

            /// <summary>
            /// Same removal list as the issuer phone; the limit of 14 is applied only when reading.
            /// </summary>
            public string Dest_fone
            {
                get { return (Converte.CString(dest_fone, 14)); }
                set { dest_fone = Convert.ToString(Converte.CString(value)).Replace("(", "").Replace(")", "").Replace("xx", "").Replace(" ", "").Replace("Ramal:", "").Replace("-", ""); }
            }

            /// <summary>
            /// Validated IE indicator, passed to the row as an int.
            /// </summary>
            public int Dest_indIEDest
            {
                get { return dest_indiedest; }
                set { dest_indiedest = xValida.CValidaInt(Converte.CInt(value), "Indicador IE - Tag Destinatario"); }
            }

            /// <summary>
            /// Unlike Emit_IE, an empty value stays empty here; nothing substitutes ISENTO.
            /// </summary>
            public string Dest_IE
            {
                get { return ZenlenexXml.LimpaString(dest_ie); }
                set
                {
                    // Empty input stores an empty field directly, without calling LimpaString.
                    if (string.IsNullOrEmpty(Converte.CString(value, 15)))
                    {
                        dest_ie = string.Empty;
                        return;
                    }
                    dest_ie = ZenlenexXml.LimpaString(Converte.CString(value, 15));
                }
            }

            /// <summary>
            /// Limited to 9 characters and cleaned; optional.
            /// </summary>
            public string Dest_ISUF
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(dest_isuf, 9)); }
                set { dest_isuf = ZenlenexXml.LimpaString(Converte.CString(value, 9)); }
            }

            /// <summary>
            /// Limited to 15 characters and cleaned; optional.
            /// </summary>
            public string Dest_IM
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(dest_im, 15)); }
                set { dest_im = ZenlenexXml.LimpaString(Converte.CString(value, 15)); }
            }

            /// <summary>
            /// E-mail limited to 60 characters and cleaned on both set and get; not validated.
            /// </summary>
            public string Dest_email
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(dest_email, 60)); }
                set
                {
                    dest_email = ZenlenexXml.LimpaString(Converte.CString(value, 60));
                }
            }

            /// <summary>
            /// Off by default, so a Dest object whose flag is never set yields a table with no row.
            /// </summary>
            public bool Dest_habilitar { get; set; } = false;

            /// <summary>
            /// Builds the recipient table; when the section is enabled, it adds the single row,
            /// otherwise it returns the bare table. Returns null with RetTexto set on failure.
            /// </summary>
            public DataTable GerarDest(bool xValidar = true)
            {
                try
                {
                    // The table is created before the enabled check so that even a disabled
                    // section hands back a table with the expected columns.
                    DataTable xTab_Dest = TabDest();
                    if (RetNumero == 1)
                    {
                        return null;
                    }

                    // When disabled, the table is returned empty and no validation error is looked
                    // at.
                    if (Dest_habilitar == false)
                    {
                        return xTab_Dest;
                    }

                    // This check comes after the enabled test, so errors recorded by Dest setters
                    // matter only when the section is enabled.
                    if (xValidar == true && xValida.RetNumero == 1)
                    {
                        RetNumero = 1;
                        RetTexto = xValida.RetTexto;
                        return null;
                    }

                    // cMun, cPais and indIEDest are passed as int; only the postal code is padded.
                    xTab_Dest.Rows.Add(new object[] {
                             Dest_CNPJ,
                             Dest_CPF,
                             Dest_idEstrangeiro,
                             Dest_xNome,
                             Dest_xLgr,
                             Dest_nro,
                             Dest_xCpl,
                             Dest_xBairro,
                             Dest_cMun,
                             Dest_xMun,
                             Dest_UF,
                             Dest_CEP.ToString("00000000"),
                             Dest_cPais,
                             Dest_xPais,
                             Dest_fone,
                             Dest_indIEDest,
                             Dest_IE,
                             Dest_ISUF,
                             Dest_IM,
                             Dest_email
                    });
                    return xTab_Dest;
                }
                catch (Exception ex)
                {
                    // The message names the Dest table, which helps tell fill failures from
                    // creation failures.
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela Dest. Erro: " + ex.Message;
                    return null;
                }
            }
        }



        /// <summary>
        /// Authorised documents: each call to GerarAutXml adds one CNPJ or CPF to the caller's
        /// table, choosing the column by the cleaned length.
        /// </summary>
        public class AutXml : Estrutura
        {
            private Valida xValida = new Valida();
            private string aut_doc = string.Empty;

            /// <summary>
            /// Two columns only. Every row fills exactly one of them with the document and leaves
            /// the other an empty string.
            /// </summary>
            public DataTable TabAutXml()
            {
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    return new DataTable()
                    {
                        Namespace = "tabAutXml",
                        Columns = {
                            { "aut_cnpj", typeof(string) },
                            { "aut_cpf", typeof(string) }

                        }
                    };
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = $"Erro ao Criar Tabela AutXml. \r\n{ex.Message}";
                    return null;
                }
            }


            /// <summary>
            /// Cnpj ou cpf que conseguirá consultar Xml
            /// </summary>
            public string Aut_doc
            {
                // The getter limits the value to 14 characters and cleans it again; GerarAutXml
                // calls it repeatedly, and every read gives the same text.
                get { return ZenlenexXml.LimpaString(Converte.CString(aut_doc, 14)); }
                set
                {
                    // The first limit of 30 leaves room for punctuation, which is stripped before
                    // the 14-character limit.
                    value = Converte.CString(value, 30).Replace(".", "").Replace("/", "").Replace("-", "");
                    // Validated under CNPJ/CPF - Tag AutXml, so the CPF case uses the same check
                    // as the CNPJ case.
                    aut_doc = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 14)), "CNPJ/CPF - Tag AutXml");
                }
            }

            /// <summary>
            /// Returns the same table it was given after adding the row, or null on failure. The
            /// caller keeps ownership of the table and reuses it across calls.
            /// </summary>
            public DataTable GerarAutXml(DataTable xTabAutXml, bool xValidar = true)
            {
                if (xValidar == true && xValida.RetNumero == 1)
                {
                    RetNumero = 1;
                    RetTexto = xValida.RetTexto;
                    return null;
                }

                try
                {
                    string xCpf = string.Empty;
                    string xCnpj = string.Empty;

                    // Length 14 goes to aut_cnpj. Any other length, including an 11-digit CPF or
                    // an empty value, goes to aut_cpf, and the other column gets an empty string.
                    if (Aut_doc.Length == 14)
                    {
                        xCnpj = Aut_doc;
                    }
                    else
                    {
                        xCpf = Aut_doc;
                    }

                    // Nothing in this method resets RetNumero, so a value of 1 left by an earlier
                    // call on the same instance makes it return null without adding the row.
                    if (RetNumero == 1)
                    {
                        return null;
                    }
                    // Column order follows TabAutXml: CNPJ first, CPF second.
                    xTabAutXml.Rows.Add(new object[] { xCnpj, xCpf });
                    return xTabAutXml;
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela AutXml. Erro: " + ex.Message;
                    return null;
                }
            }

            /// <summary>
            /// Clears through the property setter rather than the field, so the empty value also
            /// passes through the strip, clean and CValidaString steps on its way in.
            /// </summary>
            public void LimparVariaveisAutXml()
            {
                Aut_doc = string.Empty;
            }
        }


        /// <summary>
        /// One product line with its tax groups (ICMS, IPI, II, PIS, COFINS, ISSQN and returned
        /// IPI). Each GerarDet call appends a row to a table from TabDet, and LimparVariaveisDet
        /// resets every field before the next item. Decimal setters pass through Converte.CDecimal
        /// with a digit count, and GerarDet turns the values into dot-separated strings.
        /// </summary>
        public class Det : Estrutura
        {
            private Valida xValida = new Valida();
            /// <summary>
            /// Row key in a Guid-typed column. The DI and DetExport tables also have Guid
            /// product-id columns, so equal Guids let a caller relate their rows to this item's
            /// row.
            /// </summary>
            private Guid detid_prod = Guid.Empty;
            private int det_nitem = 0;
            private string det_cprod = string.Empty;
            private string det_cean = string.Empty;
            private string det_xprod = string.Empty;
            private string det_ncm = string.Empty;
            private string det_cest = string.Empty;
            private string det_nve = string.Empty;
            private string det_extipi = string.Empty;
            private int det_cfop = 0;
            private string det_ucom = string.Empty;
            private decimal det_qcom = 0;
            private decimal det_vuncom = 0;
            private decimal det_vprod = 0;
            private string det_ceantrib = string.Empty;
            private string det_utrib = string.Empty;
            private decimal det_qtrib = 0;
            private decimal det_vuntrib = 0;
            private decimal det_vfrete = 0;
            private decimal det_vseg = 0;
            private decimal det_vdesc = 0;
            private decimal det_voutro = 0;
            /// <summary>
            /// Total indicator starts at 1; LimparVariaveisDet restores 1 rather than 0.
            /// </summary>
            private int det_indtot = 1;
            private string det_xped = string.Empty;
            private int det_nitemped = 0;
            private string det_nfci = string.Empty;
            private decimal det_vtottrib = 0;
            private string det_infadprod = string.Empty;
            private string det_cprodanp = string.Empty;
            private decimal det_pmixgn = 0;
            private string det_codif = string.Empty;
            private decimal det_qtemp = 0;
            private string det_ufcons = string.Empty;
            private int det_orig = 0;
            private int det_cst = 0;
            private int det_modbc = 0;
            private decimal det_vbc = 0;
            private decimal det_predbc = 0;
            private decimal det_picms = 0;
            private decimal det_vicms = 0;
            private int det_motdesicms = 0;
            private decimal det_vicmsdeson = 0;
            private decimal det_vicmsop = 0;
            private decimal det_pdif = 0;
            private decimal det_vicmspdif = 0;
            private int det_modbcst = 0;
            private decimal det_pmvast = 0;
            private decimal det_predbcst = 0;
            private decimal det_vbcst = 0;
            private decimal det_picmsst = 0;
            private decimal det_vicmsst = 0;
            private string det_ufst = string.Empty;
            private decimal det_pbcop = 0;
            private decimal det_vbcstret = 0;
            private decimal det_vicmsstret = 0;
            private decimal det_vbcstdest = 0;
            private decimal det_vicmsstdest = 0;
            private decimal det_pcredsn = 0;
            private decimal det_vcredicmssn = 0;
            private decimal det_vbcufdest = 0;
            private decimal det_pfcpufdest = 0;
            private decimal det_picmsufdest = 0;
            private decimal det_picmsinter = 0;
            private decimal det_picmsinterpart = 0;
            private decimal det_vfcpufdest = 0;
            private decimal det_vicmsufdest = 0;
            private decimal det_vicmsufremet = 0;
            private string det_ipi_clenq = string.Empty;
            private string det_ipi_cnpjprod = string.Empty;
            private string det_ipi_cselo = string.Empty;
            private int det_ipi_qselo = 0;
            private string det_ipi_cenq = string.Empty;
            private string det_ipi_cst = string.Empty;
            private decimal det_ipi_vbc = 0;
            private decimal det_ipi_pipi = 0;
            private decimal det_ipi_vunid = 0;
            private decimal det_ipi_qunid = 0;
            private decimal det_ipi_vipi = 0;
            /// <summary>
            /// Off by default. While false, GerarDet writes false in the flag column and empty
            /// strings for the four II values.
            /// </summary>
            private bool det_ii_habilitar = false;
            private decimal det_ii_vbc = 0;
            private decimal det_ii_vdespadu = 0;
            private decimal det_ii_vii = 0;
            private decimal det_ii_viof = 0;
            private int det_pis_cst = 0;
            private decimal det_pis_vbc = 0;
            private decimal det_pis_ppis = 0;
            private decimal det_pis_vpis = 0;
            private decimal det_pis_qbcprod = 0;
            private decimal det_pis_valiqprod = 0;
            private decimal det_pisst_vbc = 0;
            private decimal det_pisst_ppis = 0;
            private decimal det_pisst_vpis = 0;
            private decimal det_pisst_qbcprod = 0;
            private decimal det_pisst_valiqprod = 0;
            private int det_cofins_cst = 0;
            private decimal det_cofins_vbc = 0;
            private decimal det_cofins_pcofins = 0;
            private decimal det_cofins_vcofins = 0;
            private decimal det_cofins_qbcprod = 0;
            private decimal det_cofins_valiqprod = 0;
            private decimal det_cofinsst_vbc = 0;
            private decimal det_cofinsst_pcofins = 0;
            private decimal det_cofinsst_vcofins = 0;
            private decimal det_cofinsst_qbcprod = 0;
            private decimal det_cofinsst_valiqprod = 0;
            /// <summary>
            /// Same pattern as II: the flag column is always written, and the ISSQN values only
            /// when it is true.
            /// </summary>
            private bool det_issqn_habilitar = false;
            private decimal det_issqn_vbc = 0;
            private decimal det_issqn_valiq = 0;
            private decimal det_issqn_vissqn = 0;
            private int det_issqn_cmunfg = 0;
            private int det_issqn_clistserv = 0;
            private decimal det_issqn_vdeducao = 0;
            private decimal det_issqn_voutro = 0;
            private decimal det_issqn_vdescincond = 0;
            private decimal det_issqn_vdesccond = 0;
            private decimal det_issqn_vissret = 0;
            private int det_issqn_indiss = 0;
            private string det_issqn_cservico = string.Empty;
            private int det_issqn_cmun = 0;
            private int det_issqn_cpais = 0;
            private string det_issqn_nprocesso = string.Empty;
            private int det_issqn_indincentivo = 0;

            /// <summary>
            /// Controls the returned-IPI group the same way; off by default.
            /// </summary>
            private bool det_impdevol_habilitar = false;
            private decimal det_impdevol_pdevol = 0;
            private decimal det_impdevol_vipidevol = 0;

            /// <summary>
            /// Creates the item table. The three habilitar flags are typed bool and det_idprod is
            /// typed Guid; every other column is string. GerarDet's row array must follow this
            /// order entry for entry.
            /// </summary>
            public DataTable TabDet()
            {
                // Status is cleared here even though this table is usually created once and then
                // filled by many GerarDet calls that do not clear it.
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    return new DataTable()
                    {
                        Namespace = "tabDet",
                        Columns = {
                            {"det_idprod", typeof(Guid)},
                            {"det_nitem", typeof(string)},
                            {"det_cprod", typeof(string)},
                            {"det_cean", typeof(string)},
                            {"det_xprod", typeof(string)},
                            {"det_ncm", typeof(string)},
                            {"det_cest", typeof(string)},
                            {"det_nve", typeof(string)},
                            {"det_extipi", typeof(string)},
                            {"det_cfop", typeof(string)},
                            {"det_ucom", typeof(string)},
                            {"det_qcom", typeof(string)},
                            {"det_vuncom", typeof(string)},
                            {"det_vprod", typeof(string)},
                            {"det_ceantrib", typeof(string)},
                            {"det_utrib", typeof(string)},
                            {"det_qtrib", typeof(string)},
                            {"det_vuntrib", typeof(string)},
                            {"det_vfrete", typeof(string)},
                            {"det_vseg", typeof(string)},
                            {"det_vdesc", typeof(string)},
                            {"det_voutro", typeof(string)},
                            {"det_indtot", typeof(string)},
                            {"det_xped", typeof(string)},
                            {"det_nitemped", typeof(string)},
                            {"det_nfci", typeof(string)},
                            {"det_vtottrib", typeof(string)},
                            {"det_infadprod", typeof(string)},
                            {"det_cprodanp", typeof(string)},
                            {"det_pmixgn", typeof(string)},
                            {"det_codif", typeof(string)},
                            {"det_qtemp", typeof(string)},
                            {"det_ufcons", typeof(string)},
                            {"det_orig", typeof(string)},
                            {"det_cst", typeof(string)},
                            {"det_modbc", typeof(string)},
                            {"det_vbc", typeof(string)},
                            {"det_predbc", typeof(string)},
                            {"det_picms", typeof(string)},
                            {"det_vicms", typeof(string)},
                            {"det_motdesicms", typeof(string)},
                            {"det_vicmsdeson", typeof(string)},
                            {"det_vicmsop", typeof(string)},
                            {"det_pdif", typeof(string)},
                            {"det_vicmsdif", typeof(string)},
                            {"det_modbcst", typeof(string)},
                            {"det_pmvast", typeof(string)},
                            {"det_predbcst", typeof(string)},
                            {"det_vbcst", typeof(string)},
                            {"det_picmsst", typeof(string)},
                            {"det_vicmsst", typeof(string)},
                            {"det_ufst", typeof(string)},
                            {"det_pbcop", typeof(string)},
                            {"det_vbcstret", typeof(string)},
                            {"det_vicmsstret", typeof(string)},
                            {"det_vbcstdest", typeof(string)},
                            {"det_vicmsstdest", typeof(string)},
                            {"det_pcredsn", typeof(string)},
                            {"det_vcredicmssn", typeof(string)},
                            {"det_vbcufdest", typeof(string)},
                            {"det_pfcpufdest", typeof(string)},
                            {"det_picmsufdest", typeof(string)},
                            {"det_picmsinter", typeof(string)},
                            {"det_picmsinterpart", typeof(string)},
                            {"det_vfcpufdest", typeof(string)},
                            {"det_vicmsufdest", typeof(string)},
                            {"det_vicmsufremet", typeof(string)},
                            {"det_ipi_clenq", typeof(string)},
                            {"det_ipi_cnpjprod", typeof(string)},
                            {"det_ipi_cselo", typeof(string)},
                            {"det_ipi_qselo", typeof(string)},
                            {"det_ipi_cenq", typeof(string)},
                            {"det_ipi_cst", typeof(string)},
                            {"det_ipi_vbc", typeof(string)},
                            {"det_ipi_pipi", typeof(string)},
                            {"det_ipi_qunid", typeof(string)},
                            {"det_ipi_vunid", typeof(string)},
                            {"det_ipi_vipi", typeof(string)},
                            {"det_ii_habilitar", typeof(bool)},
                            {"det_ii_vbc", typeof(string)},
                            {"det_ii_vdespadu", typeof(string)},
                            {"det_ii_vii", typeof(string)},
                            {"det_ii_viof", typeof(string)},
                            {"det_pis_cst", typeof(string)},
                            {"det_pis_vbc", typeof(string)},
                            {"det_pis_ppis", typeof(string)},
                            {"det_pis_vpis", typeof(string)},
                            {"det_pis_qbcprod", typeof(string)},
                            {"det_pis_valiqprod", typeof(string)},
                            {"det_pisst_vbc", typeof(string)},
                            {"det_pisst_ppis", typeof(string)},
                            {"det_pisst_vpis", typeof(string)},
                            {"det_pisst_qbcprod", typeof(string)},
                            {"det_pisst_valiqprod", typeof(string)},
                            {"det_cofins_cst", typeof(string)},
                            {"det_cofins_vbc", typeof(string)},
                            {"det_cofins_pcofins", typeof(string)},
                            {"det_cofins_vcofins", typeof(string)},
                            {"det_cofins_qbcprod", typeof(string)},
                            {"det_cofins_valiqprod", typeof(string)},
                            {"det_cofinsst_vbc", typeof(string)},
                            {"det_cofinsst_pcofins", typeof(string)},
                            {"det_cofinsst_vcofins", typeof(string)},
                            {"det_cofinsst_qbcprod", typeof(string)},
                            {"det_cofinsst_valiqprod", typeof(string)},
                            {"det_issqn_habilitar", typeof(bool)},
                            {"det_issqn_vbc", typeof(string)},
                            {"det_issqn_valiq", typeof(string)},
                            {"det_issqn_vissqn", typeof(string)},
                            {"det_issqn_cmunfg", typeof(string)},
                            {"det_issqn_clistserv", typeof(string)},
                            {"det_issqn_vdeducao", typeof(string)},
                            {"det_issqn_voutro", typeof(string)},
                            {"det_issqn_vdescincond", typeof(string)},
                            {"det_issqn_vdesccond", typeof(string)},
                            {"det_issqn_vissret", typeof(string)},
                            {"det_issqn_indiss", typeof(string)},
                            {"det_issqn_cservico", typeof(string)},
                            {"det_issqn_cmun", typeof(string)},
                            {"det_issqn_cpais", typeof(string)},
                            {"det_issqn_nprocesso", typeof(string)},
                            {"det_issqn_indincentivo", typeof(string)},

                            { "det_impdevol_habilitar", typeof(bool) },
                            { "det_impdevol_pdevol", typeof(string) },
                            { "det_impdevol_vipidevol", typeof(string) },
                        }
                    };
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Criar Tabela Det. Erro: " + ex.Message;
                    return null;
                }
            }

            /// <summary>
            /// Passed through Converte.CGuidEmpty on set, so the stored id is always a Guid value
            /// that GerarDet can put in the Guid column.
            /// </summary>
            public Guid Det_idProd
            {
                get { return detid_prod; }
                set { detid_prod = Converte.CGuidEmpty(value); }
            }

            /// <summary>
            /// Validated item sequence number, passed to the row as an int.
            /// </summary>
            public int Det_nItem
            {
                get { return det_nitem; }
                set { det_nitem = xValida.CValidaInt(Converte.CInt(value), "Número Sequencia - Tag Det"); }
            }

            /// <summary>
            /// Product code limited to 60 characters, cleaned and validated.
            /// </summary>
            public string Det_cProd
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(det_cprod, 60)); }
                set { det_cprod = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Cod.Produto - Tag Det"); }
            }

            /// <summary>
            /// Barcode limited to 13 characters and cleaned; optional.
            /// </summary>
            public string Det_cEAN
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(det_cean, 13)); }
                set { det_cean = ZenlenexXml.LimpaString(Converte.CString(value, 13)); }
            }

            /// <summary>
            /// Description limited to 120 characters, cleaned and validated.
            /// </summary>
            public string Det_xProd
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(det_xprod, 120)); }
                set { det_xprod = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 120)), "Descrição do Produto - Tag Det"); }
            }

            /// <summary>
            /// Validated code with a limit of 8 characters.
            /// </summary>
            public string Det_NCM
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(det_ncm, 8)); }
                set { det_ncm = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 8)), "NCM - Tag Det"); }
            }

            /// <summary>
            /// Optional code limited to 7 characters.
            /// </summary>
            public string Det_CEST
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(det_cest, 7)); }
                set { det_cest = ZenlenexXml.LimpaString(Converte.CString(value, 7)); }
            }

            /// <summary>
            /// Optional code limited to 6 characters.
            /// </summary>
            public string Det_NVE
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(det_nve, 6)); }
                set { det_nve = ZenlenexXml.LimpaString(Converte.CString(value, 6)); }
            }

            /// <summary>
            /// Optional code limited to 3 characters.
            /// </summary>
            public string Det_EXTIPI
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(det_extipi, 3)); }
                set { det_extipi = ZenlenexXml.LimpaString(Converte.CString(value, 3)); }
            }

            /// <summary>
            /// Validated CFOP; the getter passes the int through Converte.CInt again before
            /// returning it.
            /// </summary>
            public int Det_CFOP
            {
                get { return Converte.CInt(det_cfop); }
                set { det_cfop = xValida.CValidaInt(Converte.CInt(value), "CFOP - Tag Det"); }
            }

            /// <summary>
            /// Commercial unit limited to 6 characters and validated.
            /// </summary>
            public string Det_uCom
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(det_ucom, 6)); }
                set { det_ucom = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 6)), "UCom - Tag Det"); }
            }

            /// <summary>
            /// Quantity kept to 4 digits. GerarDet prints it with format 0.0000, so 3 is written as
            /// 3.0000.
            /// </summary>
            public decimal Det_qCom
            {
                get { return Converte.CDecimal(det_qcom, 4); }
                set { det_qcom = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// Unit price kept to 10 digits and printed with ten decimals, so 2.5 becomes
            /// 2.5000000000.
            /// </summary>
            public decimal Det_vUnCom
            {
                get { return Converte.CDecimal(det_vuncom, 10); }
                set { det_vuncom = Converte.CDecimal(value, 10); }
            }

            /// <summary>
            /// Line value kept to 2 digits. Nothing here multiplies qCom by vUnCom, so the caller
            /// supplies a value consistent with them.
            /// </summary>
            public decimal Det_vProd
            {
                get { return Converte.CDecimal(det_vprod, 2); }
                set { det_vprod = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Taxable barcode limited to 13 characters; optional.
            /// </summary>
            public string Det_cEANTrib
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(det_ceantrib, 13)); }
                set { det_ceantrib = ZenlenexXml.LimpaString(Converte.CString(value, 13)); }
            }

            /// <summary>
            /// Taxable unit limited to 6 characters and validated.
            /// </summary>
            public string Det_uTrib
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(det_utrib, 6)); }
                set { det_utrib = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 6)), "Utrib - Tag Det"); }
            }

            /// <summary>
            /// Taxable quantity, printed with four decimals like qCom.
            /// </summary>
            public decimal Det_qTrib
            {
                get { return Converte.CDecimal(det_qtrib, 4); }
                set { det_qtrib = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// Taxable unit price, printed with ten decimals like vUnCom.
            /// </summary>
            public decimal Det_vUnTrib
            {
                get { return Converte.CDecimal(det_vuntrib, 10); }
                set { det_vuntrib = Converte.CDecimal(value, 10); }
            }

            /// <summary>
            /// Freight and the three values after it are kept to 2 digits and printed through
            /// Converte.CStringDecimal rather than a fixed ToString format.
            /// </summary>
            public decimal Det_vFrete
            {
                get { return Converte.CDecimal(det_vfrete, 2); }
                set { det_vfrete = Converte.CDecimal(value, 2); }
            }

            public decimal Det_vSeg
            {
                get { return Converte.CDecimal(det_vseg, 2); }
                set { det_vseg = Converte.CDecimal(value, 2); }
            }

            public decimal Det_vDesc
            {
                get { return Converte.CDecimal(det_vdesc, 2); }
                set { det_vdesc = Converte.CDecimal(value, 2); }
            }

            public decimal Det_vOutro
            {
                get { return Converte.CDecimal(det_voutro, 2); }
                set { det_voutro = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Passed through Converte.CInt on both get and set; written to the row as an int.
            /// </summary>
            public int Det_indTot
            {
                get { return Converte.CInt(det_indtot); }
                set { det_indtot = Converte.CInt(value); }
            }

            /// <summary>
            /// Order text limited to 15 characters, without LimpaString cleaning.
            /// </summary>
            public string Det_xPed
            {
                get { return Converte.CString(det_xped, 15); }
                set { det_xped = Converte.CString(value, 15); }
            }

            /// <summary>
            /// Order item number, passed to the row as an int.
            /// </summary>
            public int Det_nItemPed
            {
                get { return Converte.CInt(det_nitemped); }
                set { det_nitemped = Converte.CInt(value); }
            }

            /// <summary>
            /// Limited to 36 characters; not cleaned.
            /// </summary>
            public string Det_nFCI
            {
                get { return Converte.CString(det_nfci, 36); }
                set { det_nfci = Converte.CString(value, 36); }
            }

            /// <summary>
            /// Approximate tax total kept to 2 digits and printed through CStringDecimal.
            /// </summary>
            public decimal Det_vTotTrib
            {
                get { return Converte.CDecimal(det_vtottrib, 2); }
                set { det_vtottrib = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Free text limited to 500 characters and cleaned on both set and get.
            /// </summary>
            public string Det_infAdProd
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(det_infadprod, 500)); }
                set { det_infadprod = ZenlenexXml.LimpaString(Converte.CString(value, 500)); }
            }

            /// <summary>
            /// Limited to 9 characters. Whether it is empty decides if Det_UFCons is validated, so
            /// set this property before Det_UFCons.
            /// </summary>
            public string Det_cProdANP
            {
                get { return Converte.CString(det_cprodanp, 9); }
                set { det_cprodanp = Converte.CString(value, 9); }
            }

            /// <summary>
            /// Kept to 4 digits but passed to the row as a raw decimal, not as a dot-formatted
            /// string like its neighbours.
            /// </summary>
            public decimal Det_pMixGN
            {
                get { return Converte.CDecimal(det_pmixgn, 4); }
                set { det_pmixgn = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// Limited to 21 characters; optional.
            /// </summary>
            public string Det_CODIF
            {
                get { return Converte.CString(det_codif, 21); }
                set { det_codif = Converte.CString(value, 21); }
            }

            /// <summary>
            /// Kept to 4 digits and, like pMixGN, passed as a raw decimal.
            /// </summary>
            public decimal Det_qTemp
            {
                get { return Converte.CDecimal(det_qtemp, 4); }
                set { det_qtemp = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// Validation depends on call order: the setter reads det_cprodanp at the moment it
            /// runs.
            /// </summary>
            public string Det_UFCons
            {
                get { return Converte.CString(det_ufcons, 2); }
                set
                {
                    // With no ANP code stored yet, the state is only limited to 2 characters. Once
                    // the code is set, the same value is validated under Sigla da UF de Consumo.
                    if (string.IsNullOrEmpty(det_cprodanp))
                    {
                        det_ufcons = Converte.CString(value, 2);
                        return;
                    }
                    det_ufcons = xValida.CValidaString(Converte.CString(value, 2), "Sigla da UF de Consumo - Tag Det.");
                }
            }

            /// <summary>
            /// Origin digit stored as int and written with plain ToString.
            /// </summary>
            public int Det_orig
            {
                get { return det_orig; }
                set { det_orig = Converte.CInt(value); }
            }

            /// <summary>
            /// ICMS CST as int. GerarDet pads it to two digits, so 0 becomes 00 and 60 stays 60.
            /// </summary>
            public int Det_CST
            {
                get { return det_cst; }
                set { det_cst = Converte.CInt(value); }
            }

            /// <summary>
            /// Base mode written with plain ToString.
            /// </summary>
            public int Det_modBC
            {
                get { return det_modbc; }
                set { det_modbc = Converte.CInt(value); }
            }

            /// <summary>
            /// Base value kept to 2 digits and printed with format 0.00.
            /// </summary>
            public decimal Det_vBC
            {
                get { return Converte.CDecimal(det_vbc, 2); }
                set { det_vbc = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Percentages in this group keep 4 digits and print with four decimals, while money
            /// values keep 2.
            /// </summary>
            public decimal Det_pRedBC
            {
                get { return Converte.CDecimal(det_predbc, 4); }
                set { det_predbc = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// Rate printed with format 0.0000, so 18 becomes 18.0000.
            /// </summary>
            public decimal Det_pICMS
            {
                get { return Converte.CDecimal(det_picms, 4); }
                set { det_picms = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// Tax value printed with two decimals.
            /// </summary>
            public decimal Det_vICMS
            {
                get { return Converte.CDecimal(det_vicms, 2); }
                set { det_vicms = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Reason code passed through Converte.CInt on both get and set and written as an int.
            /// </summary>
            public int Det_motDesICMS
            {
                get { return Converte.CInt(det_motdesicms); }
                set { det_motdesicms = Converte.CInt(value); }
            }

            /// <summary>
            /// Relieved value, printed with two decimals.
            /// </summary>
            public decimal Det_vICMSDeson
            {
                get { return Converte.CDecimal(det_vicmsdeson, 2); }
                set { det_vicmsdeson = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Operation value, printed with two decimals.
            /// </summary>
            public decimal Det_vICMSOp
            {
                get { return Converte.CDecimal(det_vicmsop, 2); }
                set { det_vicmsop = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Deferral percentage with four digits.
            /// </summary>
            public decimal Det_pDif
            {
                get { return Converte.CDecimal(det_pdif, 4); }
                set { det_pdif = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// Backed by det_vicmspdif and written to the det_vicmsdif column. The names differ,
            /// but the position in GerarDet's array is what links them.
            /// </summary>
            public decimal Det_vICMSDif
            {
                get { return Converte.CDecimal(det_vicmspdif, 2); }
                set { det_vicmspdif = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// ST base mode written with plain ToString.
            /// </summary>
            public int Det_modBCST
            {
                get { return det_modbcst; }
                set { det_modbcst = Converte.CInt(value); }
            }

            /// <summary>
            /// Margin percentage kept to 4 digits and printed through CStringDecimal with 4.
            /// </summary>
            public decimal Det_pMVAST
            {
                get { return Converte.CDecimal(det_pmvast, 4); }
                set { det_pmvast = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// ST reduction percentage, also printed through CStringDecimal with 4.
            /// </summary>
            public decimal Det_pRedBCST
            {
                get { return Converte.CDecimal(det_predbcst, 4); }
                set { det_predbcst = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// ST base value printed with format 0.00.
            /// </summary>
            public decimal Det_vBCST
            {
                get { return Converte.CDecimal(det_vbcst, 2); }
                set { det_vbcst = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// ST rate printed with format 0.0000.
            /// </summary>
            public decimal Det_pICMSST
            {
                get { return Converte.CDecimal(det_picmsst, 4); }
                set { det_picmsst = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// ST value printed with two decimals.
            /// </summary>
            public decimal Det_vICMSST
            {
                get { return Converte.CDecimal(det_vicmsst, 2); }
                set { det_vicmsst = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// ST state limited to 2 characters and not validated.
            /// </summary>
            public string Det_UFST
            {
                get { return Converte.CString(det_ufst, 2); }
                set { det_ufst = Converte.CString(value, 2); }
            }

            /// <summary>
            /// Percentage printed through CStringDecimal with 4 digits.
            /// </summary>
            public decimal Det_pBCOp
            {
                get { return Converte.CDecimal(det_pbcop, 4); }
                set { det_pbcop = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// Retained ST values here and below keep 2 digits and print with format 0.00.
            /// </summary>
            public decimal Det_vBCSTRet
            {
                get { return Converte.CDecimal(det_vbcstret, 2); }
                set { det_vbcstret = Converte.CDecimal(value, 2); }
            }

            public decimal Det_vICMSSTRet
            {
                get { return Converte.CDecimal(det_vicmsstret, 2); }
                set { det_vicmsstret = Converte.CDecimal(value, 2); }
            }

            public decimal Det_vBCSTDest
            {
                get { return Converte.CDecimal(det_vbcstdest, 2); }
                set { det_vbcstdest = Converte.CDecimal(value, 2); }
            }

            public decimal Det_vICMSSTDest
            {
                get { return Converte.CDecimal(det_vicmsstdest, 2); }
                set { det_vicmsstdest = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Credit percentage keeps 4 digits and prints with four decimals.
            /// </summary>
            public decimal Det_pCredSN
            {
                get { return Converte.CDecimal(det_pcredsn, 4); }
                set { det_pcredsn = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// Credit value prints with two decimals.
            /// </summary>
            public decimal Det_vCredICMSSN
            {
                get { return Converte.CDecimal(det_vcredicmssn, 2); }
                set { det_vcredicmssn = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Destination-state base, 2 digits.
            /// </summary>
            public decimal Det_vBCUFDest
            {
                get { return Converte.CDecimal(det_vbcufdest, 2); }
                set { det_vbcufdest = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// This percentage and the three after it keep only 2 digits and print with format
            /// 0.00, unlike the ICMS rates above, which keep 4.
            /// </summary>
            public decimal Det_pFcpUFDest
            {
                get { return Converte.CDecimal(det_pfcpufdest, 2); }
                set { det_pfcpufdest = Converte.CDecimal(value, 2); }
            }

            public decimal Det_pIcmsUFDest
            {
                get { return Converte.CDecimal(det_picmsufdest, 2); }
                set { det_picmsufdest = Converte.CDecimal(value, 2); }
            }

            public decimal Det_pIcmsInter
            {
                get { return Converte.CDecimal(det_picmsinter, 2); }
                set { det_picmsinter = Converte.CDecimal(value, 2); }
            }

            public decimal Det_pIcmsInterPart
            {
                get { return Converte.CDecimal(det_picmsinterpart, 2); }
                set { det_picmsinterpart = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Destination and sender shares here and below are 2-digit money values.
            /// </summary>
            public decimal Det_vFcpUFDest
            {
                get { return Converte.CDecimal(det_vfcpufdest, 2); }
                set { det_vfcpufdest = Converte.CDecimal(value, 2); }
            }

            public decimal Det_vIcmsUFDest
            {
                get { return Converte.CDecimal(det_vicmsufdest, 2); }
                set { det_vicmsufdest = Converte.CDecimal(value, 2); }
            }

            public decimal Det_vIcmsUFRemet
            {
                get { return Converte.CDecimal(det_vicmsufremet, 2); }
                set { det_vicmsufremet = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Limited to 5 characters and cleaned; optional.
            /// </summary>
            public string Det_Ipi_clEnq
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(det_ipi_clenq, 5)); }
                set { det_ipi_clenq = ZenlenexXml.LimpaString(Converte.CString(value, 5)); }
            }

            /// <summary>
            /// Punctuation is stripped before the 14-character limit, as in the other CNPJ setters.
            /// </summary>
            public string Det_Ipi_CNPJProd
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(det_ipi_cnpjprod, 14)); }
                set
                {
                    value = Converte.CString(value, 30).Replace(".", "").Replace("/", "").Replace("-", "");
                    det_ipi_cnpjprod = ZenlenexXml.LimpaString(Converte.CString(value, 14));
                }
            }

            /// <summary>
            /// Seal code limited to 60 characters and cleaned.
            /// </summary>
            public string Det_Ipi_cSelo
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(det_ipi_cselo, 60)); }
                set { det_ipi_cselo = ZenlenexXml.LimpaString(Converte.CString(value, 60)); }
            }

            /// <summary>
            /// Seal quantity as int; GerarDet formats it through CStringDecimal with 0 digits.
            /// </summary>
            public int Det_Ipi_qSelo
            {
                get { return det_ipi_qselo; }
                set { det_ipi_qselo = Converte.CInt(value); }
            }

            /// <summary>
            /// The getter returns the stored field without reapplying the limit of 3.
            /// </summary>
            public string Det_Ipi_cEnq
            {
                get { return det_ipi_cenq; }
                set { det_ipi_cenq = ZenlenexXml.LimpaString(Converte.CString(value, 3)); }
            }

            /// <summary>
            /// Kept as text with a limit of 2 and written as given, so padding such as 05 must come
            /// from the caller. PIS and COFINS CST are ints and padded by GerarDet.
            /// </summary>
            public string Det_Ipi_CST
            {
                get { return det_ipi_cst; }
                set { det_ipi_cst = ZenlenexXml.LimpaString(Converte.CString(value, 2)); }
            }

            /// <summary>
            /// IPI base kept to 2 digits; GerarDet prints it with F2.
            /// </summary>
            public decimal Det_Ipi_vBC
            {
                get { return Converte.CDecimal(det_ipi_vbc, 2); }
                set { det_ipi_vbc = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// IPI rate kept to 4 digits; printed with F4.
            /// </summary>
            public decimal Det_Ipi_pIPI
            {
                get { return Converte.CDecimal(det_ipi_pipi, 4); }
                set { det_ipi_pipi = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// Unit quantity printed with F4; its column comes before vUnid in TabDet, even though
            /// the fields are declared the other way round.
            /// </summary>
            public decimal Det_Ipi_qUnid
            {
                get { return Converte.CDecimal(det_ipi_qunid, 4); }
                set { det_ipi_qunid = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// Unit value printed with F4.
            /// </summary>
            public decimal Det_Ipi_vUnid
            {
                get { return Converte.CDecimal(det_ipi_vunid, 4); }
                set { det_ipi_vunid = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// IPI value printed with F2.
            /// </summary>
            public decimal Det_Ipi_vIPI
            {
                get { return Converte.CDecimal(det_ipi_vipi, 2); }
                set { det_ipi_vipi = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Plain bool with no conversion; it is written into the bool column and also selects
            /// whether the four II values are written.
            /// </summary>
            public bool Det_Ii_habilitar
            {
                get { return det_ii_habilitar; }
                set { det_ii_habilitar = value; }
            }

            /// <summary>
            /// II values here and below keep 2 digits and print with plain ToString, but only while
            /// Det_Ii_habilitar is true.
            /// </summary>
            public decimal Det_Ii_vBC
            {
                get { return Converte.CDecimal(det_ii_vbc, 2); }
                set { det_ii_vbc = Converte.CDecimal(value, 2); }
            }

            public decimal Det_Ii_vDespAdu
            {
                get { return Converte.CDecimal(det_ii_vdespadu, 2); }
                set { det_ii_vdespadu = Converte.CDecimal(value, 2); }
            }

            public decimal Det_Ii_vII
            {
                get { return Converte.CDecimal(det_ii_vii, 2); }
                set { det_ii_vii = Converte.CDecimal(value, 2); }
            }

            public decimal Det_Ii_vIOF
            {
                get { return Converte.CDecimal(det_ii_viof, 2); }
                set { det_ii_viof = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// PIS CST as int, padded to two digits in the row.
            /// </summary>
            public int Det_Pis_cst
            {
                get { return det_pis_cst; }
                set { det_pis_cst = Converte.CInt(value); }
            }

            /// <summary>
            /// PIS base kept to 2 digits and printed with plain ToString after Converte.CDecimal,
            /// so the printed scale follows the decimal value itself.
            /// </summary>
            public decimal Det_Pis_vBC
            {
                get { return Converte.CDecimal(det_pis_vbc, 2); }
                set { det_pis_vbc = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Rate kept to 4 digits.
            /// </summary>
            public decimal Det_Pis_pPIS
            {
                get { return Converte.CDecimal(det_pis_ppis, 4); }
                set { det_pis_ppis = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// Value kept to 2 digits.
            /// </summary>
            public decimal Det_Pis_vPIS
            {
                get { return Converte.CDecimal(det_pis_vpis, 2); }
                set { det_pis_vpis = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Quantity base kept to 4 digits.
            /// </summary>
            public decimal Det_Pis_qBCProd
            {
                get { return Converte.CDecimal(det_pis_qbcprod, 4); }
                set { det_pis_qbcprod = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// Per-unit rate kept to 4 digits.
            /// </summary>
            public decimal Det_Pis_vAliqProd
            {
                get { return Converte.CDecimal(det_pis_valiqprod, 4); }
                set { det_pis_valiqprod = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// PIS ST values mirror the PIS group: bases and values 2 digits, rates and quantities
            /// 4.
            /// </summary>
            public decimal Det_PisST_vBC
            {
                get { return Converte.CDecimal(det_pisst_vbc, 2); }
                set { det_pisst_vbc = Converte.CDecimal(value, 2); }
            }

            public decimal Det_PisST_pPIS
            {
                get { return Converte.CDecimal(det_pisst_ppis, 4); }
                set { det_pisst_ppis = Converte.CDecimal(value, 4); }
            }

            public decimal Det_PisST_vPIS
            {
                get { return Converte.CDecimal(det_pisst_vpis, 2); }
                set { det_pisst_vpis = Converte.CDecimal(value, 2); }
            }

            public decimal Det_PisST_qBCProd
            {
                get { return Converte.CDecimal(det_pisst_qbcprod, 4); }
                set { det_pisst_qbcprod = Converte.CDecimal(value, 4); }
            }

            public decimal Det_PisST_vAliqProd
            {
                get { return Converte.CDecimal(det_pisst_valiqprod, 4); }
                set { det_pisst_valiqprod = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// COFINS CST as int, padded to two digits like PIS.
            /// </summary>
            public int Det_Cofins_CST
            {
                get { return det_cofins_cst; }
                set { det_cofins_cst = Converte.CInt(value); }
            }

            /// <summary>
            /// COFINS base kept to 2 digits and printed with plain ToString.
            /// </summary>
            public decimal Det_Cofins_vBC
            {
                get { return Converte.CDecimal(det_cofins_vbc, 2); }
                set { det_cofins_vbc = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Rate kept to 4 digits.
            /// </summary>
            public decimal Det_Cofins_pCOFINS
            {
                get { return Converte.CDecimal(det_cofins_pcofins, 4); }
                set { det_cofins_pcofins = Converte.CDecimal(value, 4); }
            }

            public decimal Det_Cofins_vCOFINS
            {
                get { return Converte.CDecimal(det_cofins_vcofins, 2); }
                set { det_cofins_vcofins = Converte.CDecimal(value, 2); }
            }

            public decimal Det_Cofins_qBCProd
            {
                get { return Converte.CDecimal(det_cofins_qbcprod, 4); }
                set { det_cofins_qbcprod = Converte.CDecimal(value, 4); }
            }

            public decimal Det_Cofins_vAliqProd
            {
                get { return Converte.CDecimal(det_cofins_valiqprod, 4); }
                set { det_cofins_valiqprod = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// COFINS ST values follow the same digit counts as the COFINS group.
            /// </summary>
            public decimal Det_CofinsST_vBC
            {
                get { return Converte.CDecimal(det_cofinsst_vbc, 2); }
                set { det_cofinsst_vbc = Converte.CDecimal(value, 2); }
            }

            public decimal Det_CofinsST_pCOFINS
            {
                get { return Converte.CDecimal(det_cofinsst_pcofins, 4); }
                set { det_cofinsst_pcofins = Converte.CDecimal(value, 4); }
            }

            public decimal Det_CofinsST_vCOFINS
            {
                get { return Converte.CDecimal(det_cofinsst_vcofins, 2); }
                set { det_cofinsst_vcofins = Converte.CDecimal(value, 2); }
            }

            public decimal Det_CofinsST_qBCProd
            {
                get { return Converte.CDecimal(det_cofinsst_qbcprod, 4); }
                set { det_cofinsst_qbcprod = Converte.CDecimal(value, 4); }
            }

            public decimal Det_CofinsST_vAliqProd
            {
                get { return Converte.CDecimal(det_cofinsst_valiqprod, 4); }
                set { det_cofinsst_valiqprod = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// Passed through Converte.CBool; when false, every ISSQN value column in the row is an
            /// empty string.
            /// </summary>
            public bool Det_Issqn_habilitar
            {
                get { return det_issqn_habilitar; }
                set { det_issqn_habilitar = Converte.CBool(value); }
            }

            /// <summary>
            /// The getter returns the field directly; the 2-digit conversion happens only in the
            /// setter and again in GerarDet.
            /// </summary>
            public decimal Det_Issqn_vBC
            {
                get { return det_issqn_vbc; }
                set { det_issqn_vbc = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Rate kept to 4 digits.
            /// </summary>
            public decimal Det_Issqn_vAliq
            {
                get { return Converte.CDecimal(det_issqn_valiq, 4); }
                set { det_issqn_valiq = Converte.CDecimal(value, 4); }
            }

            public decimal Det_Issqn_vISSQN
            {
                get { return Converte.CDecimal(det_issqn_vissqn, 2); }
                set { det_issqn_vissqn = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Municipality code padded to seven digits in the row, so 12345 becomes 0012345.
            /// </summary>
            public int Det_Issqn_cMunFG
            {
                get { return Converte.CInt(det_issqn_cmunfg); }
                set { det_issqn_cmunfg = Converte.CInt(value); }
            }

            /// <summary>
            /// Service list item written with plain ToString.
            /// </summary>
            public int Det_Issqn_cListServ
            {
                get { return Converte.CInt(det_issqn_clistserv); }
                set { det_issqn_clistserv = Converte.CInt(value); }
            }

            /// <summary>
            /// Deduction and the values that follow keep 2 digits.
            /// </summary>
            public decimal Det_Issqn_vDeducao
            {
                get { return Converte.CDecimal(det_issqn_vdeducao, 2); }
                set { det_issqn_vdeducao = Converte.CDecimal(value, 2); }
            }

            public decimal Det_Issqn_vOutro
            {
                get { return Converte.CDecimal(det_issqn_voutro, 2); }
                set { det_issqn_voutro = Converte.CDecimal(value, 2); }
            }

            public decimal Det_Issqn_vDescIncond
            {
                get { return Converte.CDecimal(det_issqn_vdescincond, 2); }
                set { det_issqn_vdescincond = Converte.CDecimal(value, 2); }
            }

            public decimal Det_Issqn_vDescCond
            {
                get { return Converte.CDecimal(det_issqn_vdesccond, 2); }
                set { det_issqn_vdesccond = Converte.CDecimal(value, 2); }
            }

            public decimal Det_Issqn_vISSRet
            {
                get { return Converte.CDecimal(det_issqn_vissret, 2); }
                set { det_issqn_vissret = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Indicator as int; GerarDet reads the backing field directly, which holds the same
            /// value.
            /// </summary>
            public int Det_Issqn_indISS
            {
                get { return Converte.CInt(det_issqn_indiss); }
                set { det_issqn_indiss = Converte.CInt(value); }
            }

            /// <summary>
            /// Service code limited to 20 characters on set, get and again in GerarDet.
            /// </summary>
            public string Det_Issqn_cServico
            {
                get { return Converte.CString(det_issqn_cservico, 20); }
                set { det_issqn_cservico = Converte.CString(value, 20); }
            }

            /// <summary>
            /// Municipality code padded to seven digits in the row.
            /// </summary>
            public int Det_Issqn_cMun
            {
                get { return Converte.CInt(det_issqn_cmun); }
                set { det_issqn_cmun = Converte.CInt(value); }
            }

            /// <summary>
            /// Country code padded to four digits, so 76 is written as 0076.
            /// </summary>
            public int Det_Issqn_cPais
            {
                get { return Converte.CInt(det_issqn_cpais); }
                set { det_issqn_cpais = Converte.CInt(value); }
            }

            /// <summary>
            /// Process number limited to 30 characters.
            /// </summary>
            public string Det_Issqn_nProcesso
            {
                get { return Converte.CString(det_issqn_nprocesso, 30); }
                set { det_issqn_nprocesso = Converte.CString(value, 30); }
            }

            /// <summary>
            /// Incentive indicator written with plain ToString.
            /// </summary>
            public int Det_Issqn_indIncentivo
            {
                get { return Converte.CInt(det_issqn_indincentivo); }
                set { det_issqn_indincentivo = Converte.CInt(value); }
            }

            /// <summary>
            /// Passed through Converte.CBool; controls whether the two returned-IPI values are
            /// written.
            /// </summary>
            public bool Det_ImpDevol_habilitar
            {
                get { return det_impdevol_habilitar; }
                set { det_impdevol_habilitar = Converte.CBool(value); }
            }

            /// <summary>
            /// Percentage kept to 2 digits; the getter returns the field without converting again.
            /// </summary>
            public decimal Det_ImpDevol_pDevol
            {
                get { return det_impdevol_pdevol; }
                set { det_impdevol_pdevol = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Value kept to 2 digits.
            /// </summary>
            public decimal Det_ImpDevol_vIPIDevol
            {
                get { return det_impdevol_vipidevol; }
                set { det_impdevol_vipidevol = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Appends one item row in TabDet's column order. On a recorded validation error,
            /// unless xValidar is false, it sets RetNumero and returns without adding anything.
            /// Groups behind a habilitar flag write the flag itself plus empty strings for their
            /// values when off.
            /// </summary>
            public void GerarDet(DataTable xTabDet, bool xValidar = true)
            {
                // A single rejected setter on this instance blocks every later item it would add,
                // since the validator is shared by all rows built by this object.
                if (xValidar == true && xValida.RetNumero == 1)
                {
                    RetNumero = 1;
                    RetTexto = xValida.RetTexto;
                    return;
                }

                try
                {
                    // Fixed formats such as 0.0000 use the current culture's decimal separator,
                    // which the Replace turns into a dot, so 1.5 prints as 1,5000 under a comma
                    // culture and is stored as 1.5000. Entries that use plain ToString keep the
                    // decimal's own scale, so 10m prints as 10 and 10.50m as 10.50.
                    xTabDet.Rows.Add(new object[] {
                             Det_idProd,
                             Det_nItem,
                             Det_cProd,
                             Det_cEAN,
                             Det_xProd,
                             Det_NCM,
                             Det_CEST,
                             Det_NVE,
                             Det_EXTIPI,
                             Det_CFOP,
                             Det_uCom,
                             Det_qCom.ToString("0.0000").Replace(",", "."),
                             Det_vUnCom.ToString("0.0000000000").Replace(",", "."),
                             Det_vProd.ToString("0.00").Replace(",", "."),
                             Det_cEANTrib,
                             Det_uTrib,
                             Det_qTrib.ToString("0.0000").Replace(",", "."),
                             Det_vUnTrib.ToString("0.0000000000").Replace(",", "."),
                             Converte.CStringDecimal(Det_vFrete, 2).Replace(",", "."),
                             Converte.CStringDecimal(Det_vSeg, 2).Replace(",", "."),
                             Converte.CStringDecimal(Det_vDesc, 2).Replace(",", "."),
                             Converte.CStringDecimal(Det_vOutro, 2).Replace(",", "."),
                             Det_indTot,
                             Det_xPed,
                             Det_nItemPed,
                             Det_nFCI,
                             Converte.CStringDecimal(Det_vTotTrib, 2).Replace(",", "."),
                             Det_infAdProd,
                             Det_cProdANP,
                             Det_pMixGN,
                             Det_CODIF,
                             Det_qTemp,
                             Det_UFCons,
                             Det_orig.ToString(),
                             Det_CST.ToString("00"),
                             Det_modBC.ToString(),
                             Det_vBC.ToString("0.00").Replace(",", "."),
                             Det_pRedBC.ToString("0.0000").Replace(",", "."),
                             Det_pICMS.ToString("0.0000").Replace(",", "."),
                             Det_vICMS.ToString("0.00").Replace(",", "."),
                             Det_motDesICMS,
                             Det_vICMSDeson.ToString("0.00").Replace(",", "."),
                             Det_vICMSOp.ToString("0.00").Replace(",", "."),
                             Det_pDif.ToString("0.0000").Replace(",", "."),
                             Det_vICMSDif.ToString("0.00").Replace(",", "."),
                             Det_modBCST.ToString(),
                             Converte.CStringDecimal(Det_pMVAST,4).Replace(",", "."),
                             Converte.CStringDecimal(Det_pRedBCST,4).Replace(",", "."),
                             Det_vBCST.ToString("0.00").Replace(",", "."),
                             Det_pICMSST.ToString("0.0000").Replace(",", "."),
                             Det_vICMSST.ToString("0.00").Replace(",", "."),
                             Det_UFST,
                             Converte.CStringDecimal(Det_pBCOp, 4).Replace(",", "."),
                             Det_vBCSTRet.ToString("0.00").Replace(",", "."),
                             Det_vICMSSTRet.ToString("0.00").Replace(",", "."),
                             Det_vBCSTDest.ToString("0.00").Replace(",", "."),
                             Det_vICMSSTDest.ToString("0.00").Replace(",", "."),
                             Det_pCredSN.ToString("0.0000").Replace(",", "."),
                             Det_vCredICMSSN.ToString("0.00").Replace(",", "."),
                             Det_vBCUFDest.ToString("0.00").Replace(",", "."),
                             Det_pFcpUFDest.ToString("0.00").Replace(",", "."),
                             Det_pIcmsUFDest.ToString("0.00").Replace(",", "."),
                             Det_pIcmsInter.ToString("0.00").Replace(",", "."),
                             Det_pIcmsInterPart.ToString("0.00").Replace(",", "."),
                             Det_vFcpUFDest.ToString("0.00").Replace(",", "."),
                             Det_vIcmsUFDest.ToString("0.00").Replace(",", "."),
                             Det_vIcmsUFRemet.ToString("0.00").Replace(",", "."),
                             Det_Ipi_clEnq,
                             Det_Ipi_CNPJProd,
                             Det_Ipi_cSelo,
                             Converte.CStringDecimal(Det_Ipi_qSelo,0).Replace(",", "."),
                             Det_Ipi_cEnq,
                             Det_Ipi_CST,
                             Converte.CDecimal(Det_Ipi_vBC, 2).ToString("F2").Replace(",", "."),
                             Converte.CDecimal(Det_Ipi_pIPI, 4).ToString("F4").Replace(",", "."),
                             Converte.CDecimal(Det_Ipi_qUnid, 4).ToString("F4").Replace(",", "."),
                             Converte.CDecimal(Det_Ipi_vUnid, 4).ToString("F4").Replace(",", "."),
                             Converte.CDecimal(Det_Ipi_vIPI, 2).ToString("F2").Replace(",", "."),
                             Det_Ii_habilitar,
                             Det_Ii_habilitar ? Converte.CDecimal(Det_Ii_vBC, 2).ToString().Replace(",", ".") : "",
                             Det_Ii_habilitar ? Converte.CDecimal(Det_Ii_vDespAdu, 2).ToString().Replace(",", ".") : "",
                             Det_Ii_habilitar ? Converte.CDecimal(Det_Ii_vII, 2).ToString().Replace(",", ".") : "",
                             Det_Ii_habilitar ? Converte.CDecimal(Det_Ii_vIOF, 2).ToString().Replace(",", ".") : "",
                             Det_Pis_cst.ToString("00"),
                             Converte.CDecimal(Det_Pis_vBC, 2).ToString().Replace(",", "."),
                             Converte.CDecimal(Det_Pis_pPIS, 4).ToString().Replace(",", "."),
                             Converte.CDecimal(Det_Pis_vPIS, 2).ToString().Replace(",", "."),
                             Converte.CDecimal(Det_Pis_qBCProd, 4).ToString().Replace(",", "."),
                             Converte.CDecimal(Det_Pis_vAliqProd, 4).ToString().Replace(",", "."),
                             Converte.CDecimal(Det_PisST_vBC, 2).ToString().Replace(",", "."),
                             Converte.CDecimal(Det_PisST_pPIS, 4).ToString().Replace(",", "."),
                             Converte.CDecimal(Det_PisST_vPIS, 2).ToString().Replace(",", "."),
                             Converte.CDecimal(Det_PisST_qBCProd, 4).ToString().Replace(",", "."),
                             Converte.CDecimal(Det_PisST_vAliqProd, 4).ToString().Replace(",", "."),
                             Det_Cofins_CST.ToString("00"),
                             Converte.CDecimal(Det_Cofins_vBC, 2).ToString().Replace(",", "."),
                             Converte.CDecimal(Det_Cofins_pCOFINS, 4).ToString().Replace(",", "."),
                             Converte.CDecimal(Det_Cofins_vCOFINS, 2).ToString().Replace(",", "."),
                             Converte.CDecimal(Det_Cofins_qBCProd, 4).ToString().Replace(",", "."),
                             Converte.CDecimal(Det_Cofins_vAliqProd, 4).ToString().Replace(",", "."),
                             Converte.CDecimal(Det_CofinsST_vBC, 2).ToString().Replace(",", "."),
                             Converte.CDecimal(Det_CofinsST_pCOFINS, 4).ToString().Replace(",", "."),
                             Converte.CDecimal(Det_CofinsST_vCOFINS, 2).ToString().Replace(",", "."),
                             Converte.CDecimal(Det_CofinsST_qBCProd, 4).ToString().Replace(",", "."),
                             Converte.CDecimal(Det_CofinsST_vAliqProd, 4).ToString().Replace(",", "."),
                             Det_Issqn_habilitar,
                             Det_Issqn_habilitar ? Converte.CDecimal(Det_Issqn_vBC, 2).ToString().Replace(",", ".") : "",
                             Det_Issqn_habilitar ? Converte.CDecimal(Det_Issqn_vAliq, 4).ToString().Replace(",", ".") : "",
                             Det_Issqn_habilitar ? Converte.CDecimal(Det_Issqn_vISSQN, 2).ToString().Replace(",", ".") : "",
                             Det_Issqn_habilitar ? Converte.CInt(Det_Issqn_cMunFG).ToString("0000000") : "",
                             Det_Issqn_habilitar ? Converte.CInt(Det_Issqn_cListServ).ToString() : "",
                             Det_Issqn_habilitar ? Converte.CDecimal(Det_Issqn_vDeducao, 2).ToString().Replace(",", ".") : "",
                             Det_Issqn_habilitar ? Converte.CDecimal(Det_Issqn_vOutro, 2).ToString().Replace(",", ".") : "",
                             Det_Issqn_habilitar ? Converte.CDecimal(Det_Issqn_vDescIncond, 2).ToString().Replace(",", ".") : "",
                             Det_Issqn_habilitar ? Converte.CDecimal(Det_Issqn_vDescCond, 2).ToString().Replace(",", ".") : "",
                             Det_Issqn_habilitar ? Converte.CDecimal(Det_Issqn_vISSRet, 2).ToString().Replace(",", ".") : "",
                             Det_Issqn_habilitar ? Converte.CInt(det_issqn_indiss).ToString() : "",
                             Det_Issqn_habilitar ? Converte.CString(Det_Issqn_cServico, 20) : "",
                             Det_Issqn_habilitar ? Converte.CInt(Det_Issqn_cMun).ToString("0000000") : "",
                             Det_Issqn_habilitar ? Converte.CInt(Det_Issqn_cPais).ToString("0000") : "",
                             Det_Issqn_habilitar ? Converte.CString(Det_Issqn_nProcesso, 30) : "",
                             Det_Issqn_habilitar ? Converte.CInt(Det_Issqn_indIncentivo).ToString() : "",

                             Det_ImpDevol_habilitar,
                             Det_ImpDevol_habilitar ? Converte.CDecimal(Det_ImpDevol_pDevol, 2).ToString().Replace(",", ".") : "",
                             Det_ImpDevol_habilitar ? Converte.CDecimal(Det_ImpDevol_vIPIDevol, 2).ToString().Replace(",", ".") : "",
                    });
                }
                catch (Exception ex)
                {
                    // The row is not added on failure; the caller learns of it only through
                    // RetNumero.
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela Det. Erro: " + ex.Message;
                }
            }

            /// <summary>
            /// Resets every field to its initialiser value, including det_indtot back to 1 and all
            /// three habilitar flags to false. It writes the fields directly, so no setter
            /// conversion or validation runs.
            /// </summary>
            public void LimparVariaveisDet()
            {
                detid_prod = Guid.Empty;
                det_nitem = 0;
                det_cprod = string.Empty;
                det_cean = string.Empty;
                det_xprod = string.Empty;
                det_ncm = string.Empty;
                det_cest = string.Empty;
                det_nve = string.Empty;
                det_extipi = string.Empty;
                det_cfop = 0;
                det_ucom = string.Empty;
                det_qcom = 0;
                det_vuncom = 0;
                det_vprod = 0;
                det_ceantrib = string.Empty;
                det_utrib = string.Empty;
                det_qtrib = 0;
                det_vuntrib = 0;
                det_vfrete = 0;
                det_vseg = 0;
                det_vdesc = 0;
                det_voutro = 0;
                det_indtot = 1;
                det_xped = string.Empty;
                det_nitemped = 0;
                det_nfci = string.Empty;
                det_vtottrib = 0;
                det_infadprod = string.Empty;
                det_cprodanp = string.Empty;
                det_pmixgn = 0;
                det_codif = string.Empty;
                det_qtemp = 0;
                det_ufcons = string.Empty;
                det_orig = 0;
                det_cst = 0;
                det_modbc = 0;
                det_vbc = 0;
                det_predbc = 0;
                det_picms = 0;
                det_vicms = 0;
                det_motdesicms = 0;
                det_vicmsdeson = 0;
                det_vicmsop = 0;
                det_pdif = 0;
                det_vicmspdif = 0;
                det_modbcst = 0;
                det_pmvast = 0;
                det_predbcst = 0;
                det_vbcst = 0;
                det_picmsst = 0;
                det_vicmsst = 0;
                det_ufst = string.Empty;
                det_pbcop = 0;
                det_vbcstret = 0;
                det_vicmsstret = 0;
                det_vbcstdest = 0;
                det_vicmsstdest = 0;
                det_pcredsn = 0;
                det_vcredicmssn = 0;
                det_vbcufdest = 0;
                det_pfcpufdest = 0;
                det_picmsufdest = 0;
                det_picmsinter = 0;
                det_picmsinterpart = 0;
                det_vfcpufdest = 0;
                det_vicmsufdest = 0;
                det_vicmsufremet = 0;
                det_ipi_clenq = string.Empty;
                det_ipi_cnpjprod = string.Empty;
                det_ipi_cselo = string.Empty;
                det_ipi_qselo = 0;
                det_ipi_cenq = string.Empty;
                det_ipi_cst = string.Empty;
                det_ipi_vbc = 0;
                det_ipi_pipi = 0;
                det_ipi_vunid = 0;
                det_ipi_qunid = 0;
                det_ipi_vipi = 0;
                det_ii_habilitar = false;
                det_ii_vbc = 0;
                det_ii_vdespadu = 0;
                det_ii_vii = 0;
                det_ii_viof = 0;
                det_pis_cst = 0;
                det_pis_vbc = 0;
                det_pis_ppis = 0;
                det_pis_vpis = 0;
                det_pis_qbcprod = 0;
                det_pis_valiqprod = 0;
                det_pisst_vbc = 0;
                det_pisst_ppis = 0;
                det_pisst_vpis = 0;
                det_pisst_qbcprod = 0;
                det_pisst_valiqprod = 0;
                det_cofins_cst = 0;
                det_cofins_vbc = 0;
                det_cofins_pcofins = 0;
                det_cofins_vcofins = 0;
                det_cofins_qbcprod = 0;
                det_cofins_valiqprod = 0;
                det_cofinsst_vbc = 0;
                det_cofinsst_pcofins = 0;
                det_cofinsst_vcofins = 0;
                det_cofinsst_qbcprod = 0;
                det_cofinsst_valiqprod = 0;
                det_issqn_habilitar = false;
                det_issqn_vbc = 0;
                det_issqn_valiq = 0;
                det_issqn_vissqn = 0;
                det_issqn_cmunfg = 0;
                det_issqn_clistserv = 0;
                det_issqn_vdeducao = 0;
                det_issqn_voutro = 0;
                det_issqn_vdescincond = 0;
                det_issqn_vdesccond = 0;
                det_issqn_vissret = 0;
                det_issqn_indiss = 0;
                det_issqn_cservico = string.Empty;
                det_issqn_cmun = 0;
                det_issqn_cpais = 0;
                det_issqn_nprocesso = string.Empty;
                det_issqn_indincentivo = 0;

                det_impdevol_habilitar = false;
                det_impdevol_pdevol = 0;
                det_impdevol_vipidevol = 0;

            }
        }


        /// <summary>
        /// Totals section, stored as decimals with no validation and built into a one-row table.
        /// Nothing here adds up Det rows, so the caller computes every total and assigns it.
        /// </summary>
        public class Total : Estrutura
        {
            private Valida xValida = new Valida();

            private decimal total_vbc = 0;
            private decimal total_vicms = 0;
            private decimal total_vicmsdeson = 0;
            private decimal total_vbcst = 0;
            private decimal total_vst = 0;
            private decimal total_vprod = 0;
            private decimal total_vfrete = 0;
            private decimal total_vseg = 0;
            private decimal total_vdesc = 0;
            private decimal total_vii = 0;
            private decimal total_vipi = 0;
            private decimal total_vpis = 0;
            private decimal total_vcofins = 0;
            private decimal total_voutro = 0;
            private decimal total_vnf = 0;
            private decimal total_vtottrib = 0;

            private decimal total_vfcpufdest = 0;
            private decimal total_vicmsufdest = 0;
            private decimal total_vicmsufremet = 0;

            private decimal total_issqn_vserv = 0;
            private decimal total_issqn_vbc = 0;
            private decimal total_issqn_viss = 0;
            private decimal total_issqn_vpis = 0;
            private decimal total_issqn_vcofins = 0;
            /// <summary>
            /// Not nullable: an unset competence date stays at default(DateTime), and GerarTotal
            /// still passes it to Converte.CStringDate.
            /// </summary>
            private DateTime total_issqn_dcompet;
            private decimal total_issqn_vdeducao = 0;
            private decimal total_issqn_voutro = 0;
            private decimal total_issqn_vdescincond = 0;
            private decimal total_issqn_vdesccond = 0;
            private decimal total_issqn_vissret = 0;
            /// <summary>
            /// A regime of 0 means unset: GerarTotal writes an empty string for it instead of 0.
            /// </summary>
            private int total_issqn_cregtrib = 0;
            private decimal total_rettrib_vretpis = 0;
            private decimal total_rettrib_vretcofins = 0;
            private decimal total_rettrib_vretcsll = 0;
            private decimal total_rettrib_vbcirrf = 0;
            private decimal total_rettrib_virrf = 0;
            private decimal total_rettrib_vbcretprev = 0;
            private decimal total_rettrib_vretprev = 0;

            /// <summary>
            /// Creates the empty totals table. Its column order, not the order the properties are
            /// declared in, is what GerarTotal follows.
            /// </summary>
            public DataTable TabTotal()
            {
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    return new DataTable()
                    {
                        Namespace = "tabTotal",
                        Columns = {
                            {"total_vbc", typeof(string)},
                            {"total_vicms", typeof(string)},
                            {"total_vicmsdeson", typeof(string)},
                            {"total_vbcst", typeof(string)},
                            {"total_vst", typeof(string)},
                            {"total_vprod", typeof(string)},
                            {"total_vfrete", typeof(string)},
                            {"total_vseg", typeof(string)},
                            {"total_vdesc", typeof(string)},
                            {"total_vii", typeof(string)},
                            {"total_vipi", typeof(string)},
                            {"total_vpis", typeof(string)},
                            {"total_vcofins", typeof(string)},
                            {"total_voutro", typeof(string)},
                            {"total_vnf", typeof(string)},
                            {"total_vtottrib", typeof(string)},
                            {"total_vfcpufdest", typeof(string)},
                            {"total_vicmsufdest", typeof(string)},
                            {"total_vicmsufremet", typeof(string)},
                            {"total_issqn_vserv", typeof(string)},
                            {"total_issqn_vbc", typeof(string)},
                            {"total_issqn_viss", typeof(string)},
                            {"total_issqn_vpis", typeof(string)},
                            {"total_issqn_vcofins", typeof(string)},
                            {"total_issqn_dcompet", typeof(string)},
                            {"total_issqn_vdeducao", typeof(string)},
                            {"total_issqn_voutro", typeof(string)},
                            {"total_issqn_vdescincond", typeof(string)},
                            {"total_issqn_vcdesccond", typeof(string)},
                            {"total_issqn_vissret", typeof(string)},
                            {"total_issqn_cregtrib", typeof(string)},
                            {"total_rettrib_vretpis", typeof(string)},
                            {"total_rettrib_vretcofins", typeof(string)},
                            {"total_rettrib_vretcsll", typeof(string)},
                            {"total_rettrib_vbcirrf", typeof(string)},
                            {"total_rettrib_virrf", typeof(string)},
                            {"total_rettrib_vbcretprev", typeof(string)},
                            {"total_rettrib_vretprev", typeof(string)}

                        }
                    };
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Criar Tabela Total. Erro: " + ex.Message;
                    return null;
                }
            }

            /// <summary>
            /// Every money total in this class is kept to 2 digits on both set and get.
            /// </summary>
            public decimal Total_vBC
            {
                get { return Converte.CDecimal(total_vbc, 2); }
                set { total_vbc = Converte.CDecimal(value, 2); }
            }

            public decimal Total_vICMS
            {
                get { return Converte.CDecimal(total_vicms, 2); }
                set { total_vicms = Converte.CDecimal(value, 2); }
            }

            public decimal Total_vICMSDeson
            {
                get { return Converte.CDecimal(total_vicmsdeson, 2); }
                set { total_vicmsdeson = Converte.CDecimal(value, 2); }
            }

            public decimal Total_vBCST
            {
                get { return Converte.CDecimal(total_vbcst, 2); }
                set { total_vbcst = Converte.CDecimal(value, 2); }
            }

            public decimal Total_vST
            {
                get { return Converte.CDecimal(total_vst, 2); }
                set { total_vst = Converte.CDecimal(value, 2); }
            }

            public decimal Total_vProd
            {
                get { return Converte.CDecimal(total_vprod, 2); }
                set { total_vprod = Converte.CDecimal(value, 2); }
            }

            public decimal Total_vFrete
            {
                get { return Converte.CDecimal(total_vfrete, 2); }
                set { total_vfrete = Converte.CDecimal(value, 2); }
            }

            public decimal Total_vSeg
            {
                get { return Converte.CDecimal(total_vseg, 2); }
                set { total_vseg = Converte.CDecimal(value, 2); }
            }

            public decimal Total_vDesc
            {
                get { return Converte.CDecimal(total_vdesc, 2); }
                set { total_vdesc = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Declared before vII, but its column comes after vTotTrib in TabTotal; only the row
            /// position matters.
            /// </summary>
            public decimal Total_vFcpUFDest
            {
                get { return Converte.CDecimal(total_vfcpufdest, 2); }
                set { total_vfcpufdest = Converte.CDecimal(value, 2); }
            }

            public decimal Total_vIcmsUFDest
            {
                get { return Converte.CDecimal(total_vicmsufdest, 2); }
                set { total_vicmsufdest = Converte.CDecimal(value, 2); }
            }

            public decimal Total_vIcmsUFRemet
            {
                get { return Converte.CDecimal(total_vicmsufremet, 2); }
                set { total_vicmsufremet = Converte.CDecimal(value, 2); }
            }


            public decimal Total_vII
            {
                get { return Converte.CDecimal(total_vii, 2); }
                set { total_vii = Converte.CDecimal(value, 2); }
            }

            public decimal Total_vIPI
            {
                get { return Converte.CDecimal(total_vipi, 2); }
                set { total_vipi = Converte.CDecimal(value, 2); }
            }

            public decimal Total_vPIS
            {
                get { return Converte.CDecimal(total_vpis, 2); }
                set { total_vpis = Converte.CDecimal(value, 2); }
            }

            public decimal Total_vCOFINS
            {
                get { return Converte.CDecimal(total_vcofins, 2); }
                set { total_vcofins = Converte.CDecimal(value, 2); }
            }

            public decimal Total_vOutro
            {
                get { return Converte.CDecimal(total_voutro, 2); }
                set { total_voutro = Converte.CDecimal(value, 2); }
            }

            public decimal Total_vTotTrib
            {
                get { return Converte.CDecimal(total_vtottrib, 2); }
                set { total_vtottrib = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Invoice total, set by the caller like every other total.
            /// </summary>
            public decimal Total_vNF
            {
                get { return Converte.CDecimal(total_vnf, 2); }
                set { total_vnf = Converte.CDecimal(value, 2); }
            }

            public decimal Total_Issqn_vServ
            {
                get { return Converte.CDecimal(total_issqn_vserv, 2); }
                set { total_issqn_vserv = Converte.CDecimal(value, 2); }
            }

            public decimal Total_Issqn_vBC
            {
                get { return Converte.CDecimal(total_issqn_vbc, 2); }
                set { total_issqn_vbc = Converte.CDecimal(value, 2); }
            }

            public decimal Total_Issqn_vISS
            {
                get { return Converte.CDecimal(total_issqn_viss, 2); }
                set { total_issqn_viss = Converte.CDecimal(value, 2); }
            }

            public decimal Total_Issqn_vPIS
            {
                get { return Converte.CDecimal(total_issqn_vpis, 2); }
                set { total_issqn_vpis = Converte.CDecimal(value, 2); }
            }

            public decimal Total_Issqn_vCOFINS
            {
                get { return Converte.CDecimal(total_issqn_vcofins, 2); }
                set { total_issqn_vcofins = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Passed through Converte.CDate on both get and set.
            /// </summary>
            public DateTime Total_Issqn_dCompet
            {
                get { return Converte.CDate(total_issqn_dcompet); }
                set { total_issqn_dcompet = Converte.CDate(value); }
            }

            public decimal Total_Issqn_vDeducao
            {
                get { return Converte.CDecimal(total_issqn_vdeducao, 2); }
                set { total_issqn_vdeducao = Converte.CDecimal(value, 2); }
            }

            public decimal Total_Issqn_vOutro
            {
                get { return Converte.CDecimal(total_issqn_voutro, 2); }
                set { total_issqn_voutro = Converte.CDecimal(value, 2); }
            }

            public decimal Total_Issqn_vDescIncond
            {
                get { return Converte.CDecimal(total_issqn_vdescincond, 2); }
                set { total_issqn_vdescincond = Converte.CDecimal(value, 2); }
            }

            public decimal Total_Issqn_vDescCond
            {
                get { return Converte.CDecimal(total_issqn_vdesccond, 2); }
                set { total_issqn_vdesccond = Converte.CDecimal(value, 2); }
            }

            public decimal Total_Issqn_vISSRet
            {
                get { return Converte.CDecimal(total_issqn_vissret, 2); }
                set { total_issqn_vissret = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Converted with Converte.CInt on both get and set; 0 leaves the column blank in the
            /// row.
            /// </summary>
            public int Total_Issqn_cRegTrib
            {
                get { return Converte.CInt(total_issqn_cregtrib); }
                set { total_issqn_cregtrib = Converte.CInt(value); }
            }

            /// <summary>
            /// Retained-tax values here and below keep 2 digits and print through CStringDecimal.
            /// </summary>
            public decimal Total_RetTrib_vRetPis
            {
                get { return Converte.CDecimal(total_rettrib_vretpis, 2); }
                set { total_rettrib_vretpis = Converte.CDecimal(value, 2); }
            }

            public decimal Total_RetTrib_vRetCofins
            {
                get { return Converte.CDecimal(total_rettrib_vretcofins, 2); }
                set { total_rettrib_vretcofins = Converte.CDecimal(value, 2); }
            }

            public decimal Total_RetTrib_vRetCSLL
            {
                get { return Converte.CDecimal(total_rettrib_vretcsll, 2); }
                set { total_rettrib_vretcsll = Converte.CDecimal(value, 2); }
            }

            public decimal Total_RetTrib_vBCIRFF
            {
                get { return Converte.CDecimal(total_rettrib_vbcirrf, 2); }
                set { total_rettrib_vbcirrf = Converte.CDecimal(value, 2); }
            }

            public decimal Total_RetTrib_vIRFF
            {
                get { return Converte.CDecimal(total_rettrib_virrf, 2); }
                set { total_rettrib_virrf = Converte.CDecimal(value, 2); }
            }

            public decimal Total_RetTrib_vBCRetPrev
            {
                get { return Converte.CDecimal(total_rettrib_vbcretprev, 2); }
                set { total_rettrib_vbcretprev = Converte.CDecimal(value, 2); }
            }

            public decimal Total_RetTrib_vRetPrev
            {
                get { return Converte.CDecimal(total_rettrib_vretprev, 2); }
                set { total_rettrib_vretprev = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Builds and returns the one-row totals table. There is no xValidar parameter and no
            /// validator check. The main totals print with ToString("0.00"), while ISSQN and
            /// retained-tax values go through Converte.CStringDecimal, each with commas turned into
            /// dots.
            /// </summary>
            public DataTable GerarTotal()
            {
                try
                {
                    // TabTotal clears RetNumero, so only a creation failure stops the method here.
                    DataTable xTab_Total = TabTotal();
                    if (RetNumero == 1)
                    {
                        return null;
                    }
                    // The order follows TabTotal, which puts vII right after vDesc and the three
                    // state shares after vTotTrib. A cRegTrib of 0 becomes an empty string, while
                    // 3 becomes 3.
                    xTab_Total.Rows.Add(new object[] {
                             Total_vBC.ToString("0.00").Replace(",", "."),
                             Total_vICMS.ToString("0.00").Replace(",", "."),
                             Total_vICMSDeson.ToString("0.00").Replace(",", "."),
                             Total_vBCST.ToString("0.00").Replace(",", "."),
                             Total_vST.ToString("0.00").Replace(",", "."),
                             Total_vProd.ToString("0.00").Replace(",", "."),
                             Total_vFrete.ToString("0.00").Replace(",", "."),
                             Total_vSeg.ToString("0.00").Replace(",", "."),
                             Total_vDesc.ToString("0.00").Replace(",", "."),
                             Total_vII.ToString("0.00").Replace(",", "."),
                             Total_vIPI.ToString("0.00").Replace(",", "."),
                             Total_vPIS.ToString("0.00").Replace(",", "."),
                             Total_vCOFINS.ToString("0.00").Replace(",", "."),
                             Total_vOutro.ToString("0.00").Replace(",", "."),
                             Total_vNF.ToString("0.00").Replace(",", "."),
                             Total_vTotTrib.ToString("0.00").Replace(",", "."),
                             Total_vFcpUFDest.ToString("0.00").Replace(",", "."),
                             Total_vIcmsUFDest.ToString("0.00").Replace(",", "."),
                             Total_vIcmsUFRemet.ToString("0.00").Replace(",", "."),
                             Converte.CStringDecimal(Total_Issqn_vServ, 2).Replace(",", "."),
                             Converte.CStringDecimal(Total_Issqn_vBC, 2).Replace(",", "."),
                             Converte.CStringDecimal(Total_Issqn_vISS, 2).Replace(",", "."),
                             Converte.CStringDecimal(Total_Issqn_vPIS, 2).Replace(",", "."),
                             Converte.CStringDecimal(Total_Issqn_vCOFINS, 2).Replace(",", "."),
                             Converte.CStringDate(Total_Issqn_dCompet, Converte.TipoData.TD_AAAAMMDD, "-"),
                             Converte.CStringDecimal(Total_Issqn_vDeducao, 2).Replace(",", "."),
                             Converte.CStringDecimal(Total_Issqn_vOutro, 2).Replace(",", "."),
                             Converte.CStringDecimal(Total_Issqn_vDescIncond, 2).Replace(",", "."),
                             Converte.CStringDecimal(Total_Issqn_vDescCond, 2).Replace(",", "."),
                             Converte.CStringDecimal(Total_Issqn_vISSRet, 2).Replace(",", "."),
                             Total_Issqn_cRegTrib == 0 ? "" : Total_Issqn_cRegTrib.ToString(),
                             Converte.CStringDecimal(Total_RetTrib_vRetPis, 2).Replace(",", "."),
                             Converte.CStringDecimal(Total_RetTrib_vRetCofins, 2).Replace(",", "."),
                             Converte.CStringDecimal(Total_RetTrib_vRetCSLL, 2).Replace(",", "."),
                             Converte.CStringDecimal(Total_RetTrib_vBCIRFF, 2).Replace(",", "."),
                             Converte.CStringDecimal(Total_RetTrib_vIRFF, 2).Replace(",", "."),
                             Converte.CStringDecimal(Total_RetTrib_vBCRetPrev, 2).Replace(",", "."),
                             Converte.CStringDecimal(Total_RetTrib_vRetPrev, 2).Replace(",", ".")
                    });
                    // A new table is created on every call.
                    return xTab_Total;
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela Total. Erro: " + ex.Message;
                    return null;
                }
            }
        }


        /// <summary>
        /// Carrier section built as one row. No setter validates, and the IE getter substitutes
        /// ISENTO when the stored value is empty.
        /// </summary>
        public class Transp : Estrutura
        {
            private Valida xValida = new Valida();
            /// <summary>
            /// Freight mode starts at 0 and is written to the row as an int.
            /// </summary>
            private int transp_modfrete = 0;
            private string transp_cnpj = string.Empty;
            private string transp_cpf = string.Empty;
            private string transp_xnome = string.Empty;
            private string transp_ie = string.Empty;
            private string transp_xender = string.Empty;
            private string transp_xmun = string.Empty;
            private string transp_uf = string.Empty;
            private string veic_placa = string.Empty;
            private string veic_uf = string.Empty;
            private string veic_rntc = string.Empty;


            /// <summary>
            /// Creates the empty carrier table; the vehicle columns come after the carrier columns.
            /// </summary>
            public DataTable TabTransp()
            {
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    return new DataTable()
                    {
                        Namespace = "tabTransp",
                        Columns = {
                            {"transp_modfrete", typeof(string)},
                            {"transp_cnpj", typeof(string)},
                            {"transp_cpf", typeof(string)},
                            {"transp_xnome", typeof(string)},
                            {"transp_ie", typeof(string)},
                            {"transp_xender", typeof(string)},
                            {"transp_xmun", typeof(string)},
                            {"transp_uf", typeof(string)},
                            {"veic_placa", typeof(string)},
                            {"veic_uf", typeof(string)},
                            {"veic_rntc", typeof(string)},
                        }
                    };
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Criar Tabela Transp. Erro: " + ex.Message;
                    return null;
                }
            }

            /// <summary>
            /// Freight mode converted with Converte.CInt and not validated.
            /// </summary>
            public int Transp_modFrete
            {
                get { return transp_modfrete; }
                set { transp_modfrete = Converte.CInt(value); }
            }

            /// <summary>
            /// Unlike the other CNPJ setters, it keeps punctuation, so formatting characters count
            /// toward the limit of 14; callers pass digits only.
            /// </summary>
            public string Transp_CNPJ
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(transp_cnpj, 14)); }
                set { transp_cnpj = ZenlenexXml.LimpaString(Converte.CString(value, 14)); }
            }

            /// <summary>
            /// CPF limited to 11 characters, also without punctuation removal.
            /// </summary>
            public string Transp_CPF
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(transp_cpf, 11)); }
                set { transp_cpf = ZenlenexXml.LimpaString(Converte.CString(value, 11)); }
            }

            /// <summary>
            /// Name limited to 60 characters and cleaned.
            /// </summary>
            public string Transp_xNome
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(transp_xnome, 60)); }
                set { transp_xnome = ZenlenexXml.LimpaString(Converte.CString(value, 60)); }
            }

            /// <summary>
            /// Reading the property stores ISENTO into an empty field, so the row never gets an
            /// empty IE and the field keeps ISENTO afterwards.
            /// </summary>
            public string Transp_IE
            {
                get
                {
                    if (transp_ie.ToString() == string.Empty)
                    {
                        transp_ie = "ISENTO";
                    }
                    return transp_ie;
                }
                // The setter limits the value to 14 characters but does not clean it, unlike the
                // other carrier texts.
                set { transp_ie = Converte.CString(value, 14); }
            }

            /// <summary>
            /// Address limited to 60 characters and cleaned.
            /// </summary>
            public string Transp_xEnder
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(transp_xender, 60)); }
                set { transp_xender = ZenlenexXml.LimpaString(Converte.CString(value, 60)); }
            }

            public string Transp_xMun
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(transp_xmun, 60)); }
                set { transp_xmun = ZenlenexXml.LimpaString(Converte.CString(value, 60)); }
            }

            public string Transp_UF
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(transp_uf, 2)); }
                set { transp_uf = ZenlenexXml.LimpaString(Converte.CString(value, 2)); }
            }

            /// <summary>
            /// Plate limited to 8 characters and cleaned.
            /// </summary>
            public string Veic_placa
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(veic_placa, 8)); }
                set { veic_placa = ZenlenexXml.LimpaString(Converte.CString(value, 8)); }
            }

            /// <summary>
            /// Vehicle state limited to 2 characters.
            /// </summary>
            public string Veic_UF
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(veic_uf, 2)); }
                set { veic_uf = ZenlenexXml.LimpaString(Converte.CString(value, 2)); }
            }

            /// <summary>
            /// Limited to 20 characters and cleaned.
            /// </summary>
            public string Veic_RNTC
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(veic_rntc, 20)); }
                set { veic_rntc = ZenlenexXml.LimpaString(Converte.CString(value, 20)); }
            }

            /// <summary>
            /// Método para gerar os dados da TAG TRANSP de acordo com os campos informados.
            /// </summary>
            public DataTable GerarTransp()
            {
                try
                {
                    // TabTransp resets RetNumero, so only a creation failure makes this return
                    // null.
                    DataTable xTab_Transp = TabTransp();
                    if (RetNumero == 1)
                    {
                        return null;
                    }
                    // modFrete is passed as an int; every other value is already a string. Reading
                    // Transp_IE here may store ISENTO in the field.
                    xTab_Transp.Rows.Add(new object[] {
                             Transp_modFrete,
                             Transp_CNPJ,
                             Transp_CPF,
                             Transp_xNome,
                             Transp_IE,
                             Transp_xEnder,
                             Transp_xMun,
                             Transp_UF,
                             Veic_placa,
                             Veic_UF,
                             Veic_RNTC


                    });
                    return xTab_Transp;
                }
                catch (Exception ex)
                {
                    // The table is discarded on failure and null is returned.
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela Transp. Erro: " + ex.Message;
                    return null;
                }
            }
        }


        /// <summary>
        /// Volumes: each GerarVol call appends one row to a caller-owned table, and
        /// LimparVariaveisVol resets the fields between volumes.
        /// </summary>
        public class Vol : Estrutura
        {
            private Valida xValida = new Valida();
            /// <summary>
            /// The initial count is 0, but LimparVariaveisVol sets it to 1, so a fresh instance and
            /// a cleared one differ here.
            /// </summary>
            private int vol_qvol = 0;
            private string vol_esp = string.Empty;
            private string vol_marca = string.Empty;
            private string vol_nvol = string.Empty;
            private decimal vol_pesol = 0;
            private decimal vol_pesob = 0;

            /// <summary>
            /// Creates the empty volume table; the caller keeps it and passes it to GerarVol for
            /// each volume.
            /// </summary>
            public DataTable TabVol()
            {
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    return new DataTable()
                    {
                        Namespace = "tabVol",
                        Columns = {
                            { "vol_qvol", typeof(string) },
                            { "vol_esp", typeof(string) },
                            { "vol_marca", typeof(string) },
                            { "vol_nvol", typeof(string) },
                            { "vol_pesol", typeof(string) },
                            { "vol_pesob", typeof(string) },
                        }
                    };
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Criar Tabela Vol. Erro: " + ex.Message;
                    return null;
                }
            }

            /// <summary>
            /// Count converted with Converte.CInt; no lower bound is enforced.
            /// </summary>
            public int Vol_qVol
            {
                get { return vol_qvol; }
                set
                {
                    vol_qvol = Converte.CInt(value);
                }
            }

            /// <summary>
            /// Species limited to 60 characters and cleaned.
            /// </summary>
            public string Vol_esp
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(vol_esp, 60)); }
                set { vol_esp = ZenlenexXml.LimpaString(Converte.CString(value, 60)); }
            }

            /// <summary>
            /// Brand limited to 60 characters and cleaned.
            /// </summary>
            public string Vol_marca
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(vol_marca, 60)); }
                set { vol_marca = ZenlenexXml.LimpaString(Converte.CString(value, 60)); }
            }

            /// <summary>
            /// Numbering limited to 60 characters and cleaned.
            /// </summary>
            public string Vol_nVol
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(vol_nvol, 60)); }
                set { vol_nvol = ZenlenexXml.LimpaString(Converte.CString(value, 60)); }
            }

            /// <summary>
            /// Net weight kept to 3 digits.
            /// </summary>
            public decimal Vol_pesoL
            {
                get { return Converte.CDecimal(vol_pesol, 3); }
                set { vol_pesol = Converte.CDecimal(value, 3); }
            }

            /// <summary>
            /// Gross weight kept to 3 digits.
            /// </summary>
            public decimal Vol_pesoB
            {
                get { return Converte.CDecimal(vol_pesob, 3); }
                set { vol_pesob = Converte.CDecimal(value, 3); }
            }

            /// <summary>
            /// Método para gerar os dados da tabela VOL de acordo com os campos informados
            /// </summary>
            public void GerarVol(DataTable xTab_Vol)
            {
                // The count goes through CStringDecimal with 0 digits and the weights with 3, each
                // with commas turned into dots. Nothing is returned; failures show only in
                // RetNumero.
                try
                {
                    xTab_Vol.Rows.Add(new object[] {
                             Converte.CStringDecimal(Vol_qVol,0).Replace(",",".") ,
                             Vol_esp,
                             Vol_marca,
                             Vol_nVol,
                             Converte.CStringDecimal(Vol_pesoL,3).Replace(",",".") ,
                             Converte.CStringDecimal(Vol_pesoB,3).Replace(",",".")
                    });
                }
                catch (Exception ex)
                {
                    // The row is not added on failure.
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela Vol. Erro: " + ex.Message;
                }
            }

            /// <summary>
            /// Goes through the setters, so the same conversions apply, and it puts the count at 1
            /// rather than the initial 0.
            /// </summary>
            public void LimparVariaveisVol()
            {
                Vol_qVol = 1;
                Vol_esp = string.Empty;
                Vol_marca = string.Empty;
                Vol_nVol = string.Empty;
                Vol_pesoL = 0;
                Vol_pesoB = 0;
            }
        }


        /// <summary>
        /// Billing summary built as one row; the discount column is derived from the original and
        /// net values rather than stored.
        /// </summary>
        public class Cobr : Estrutura
        {
            private Valida xValida = new Valida();
            private string cobr_nfat = string.Empty;
            private decimal cobr_vorig = 0;
            private decimal cobr_vliq = 0;

            /// <summary>
            /// Four columns for three properties: cobr_vdesc has no backing field and is filled by
            /// GerarCob's subtraction.
            /// </summary>
            public DataTable TabCob()
            {
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    return new DataTable()
                    {
                        Namespace = "tabCob",
                        Columns = {
                            {"cobr_nfat", typeof(string)},
                            {"cobr_vorig", typeof(string)},
                            {"cobr_vdesc", typeof(string)},
                            {"cobr_vliq", typeof(string)}
                        }
                    };
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Criar Tabela Cob. Erro: " + ex.Message;
                    return null;
                }
            }

            /// <summary>
            /// Invoice number limited to 60 characters and not cleaned; the getter returns the
            /// field as stored.
            /// </summary>
            public string Cobr_nFat
            {
                get { return cobr_nfat; }
                set { cobr_nfat = Converte.CString(value, 60); }
            }

            /// <summary>
            /// Original value kept to 2 digits.
            /// </summary>
            public decimal Cobr_vOrig
            {
                get { return Converte.CDecimal(cobr_vorig, 2); }
                set { cobr_vorig = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Net value kept to 2 digits.
            /// </summary>
            public decimal Cobr_vLiq
            {
                get { return Converte.CDecimal(cobr_vliq, 2); }
                set { cobr_vliq = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Builds and returns the one-row billing table, or null with RetTexto set.
            /// </summary>
            public DataTable GerarCob()
            {
                try
                {
                    DataTable xTab_Cob = TabCob();
                    if (RetNumero == 1)
                    {
                        return null;
                    }
                    // The discount is vOrig minus vLiq, so 150.00 and 135.50 give 14.50. A vLiq
                    // above vOrig yields a negative discount, and equal values give 0.00.
                    xTab_Cob.Rows.Add(new object[] {

                             Cobr_nFat,
                             Cobr_vOrig.ToString("0.00").Replace(",", "."),
                             Converte.CDecimal(Cobr_vOrig - Cobr_vLiq, 2).ToString("0.00").Replace(",", "."),
                             Cobr_vLiq.ToString("0.00").Replace(",", ".")
                    });
                    return xTab_Cob;
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela Cob. Erro: " + ex.Message;
                    return null;
                }

            }
        }


        /// <summary>
        /// Installments: each GerarDup call appends one row to a caller-owned table, with the due
        /// date formatted by Converte.CStringDate.
        /// </summary>
        public class Dup : Estrutura
        {
            private Valida xValida = new Valida();
            private string dup_ndup = string.Empty;
            /// <summary>
            /// Not nullable; an unset due date stays at default(DateTime).
            /// </summary>
            private DateTime dup_dvenc;
            private decimal dup_vdup = 0;
            /// <summary>
            /// Creates the empty installment table with three string columns in the order GerarDup
            /// writes them.
            /// </summary>
            public DataTable TabDup()
            {
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    return new DataTable()
                    {
                        Namespace = "tabDup",
                        Columns = {
                            {"dup_ndup", typeof(string)},
                            {"dup_dvenc", typeof(string)},
                            {"dup_vdup", typeof(string)}
                        }
                    };
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Criar Tabela Dup. Erro: " + ex.Message;
                    return null;
                }
            }

            /// <summary>
            /// Installment number limited to 60 characters on both set and get.
            /// </summary>
            public string Dup_nDup
            {
                get { return Converte.CString(dup_ndup, 60); }
                set { dup_ndup = Converte.CString(value, 60); }
            }

            /// <summary>
            /// Passed through Converte.CDate on set; the getter returns the field.
            /// </summary>
            public DateTime Dup_dVenc
            {
                get { return dup_dvenc; }
                set { dup_dvenc = Converte.CDate(value); }
            }

            /// <summary>
            /// Value kept to 2 digits and printed with format 0.00.
            /// </summary>
            public decimal Dup_vDup
            {
                get { return Converte.CDecimal(dup_vdup, 2); }
                set { dup_vdup = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Adds one row with the number, the date formatted as TD_AAAAMMDD with a dash
            /// separator, and the value with a dot separator.
            /// </summary>
            public void GerarDup(DataTable xTab_Dup)
            {
                try
                {
                    xTab_Dup.Rows.Add(new object[]
                    {
                        Dup_nDup.ToString(),
                        Converte.CStringDate(Dup_dVenc, Converte.TipoData.TD_AAAAMMDD, "-"),
                        Dup_vDup.ToString("0.00").Replace(",", ".")
                    });
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela Dup. Erro: " + ex.Message;
                }
            }

            /// <summary>
            /// Resets the number and value through their setters but leaves Dup_dVenc at its last
            /// value, so each installment needs its own due date set before GerarDup.
            /// </summary>
            public void LimparVariaveisDup()
            {
                Dup_nDup = string.Empty;
                Dup_vDup = 0;
            }
        }


        /// <summary>
        /// Additional information in two free-text fields, cleaned through LimpaString, built into
        /// a one-row table.
        /// </summary>
        public class InfAdic : Estrutura
        {
            private Valida xValida = new Valida();
            private string infadic_infadfisco = string.Empty;
            private string infadic_infcpl = string.Empty;

            public DataTable TabInfAdic()
            {
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    return new DataTable()
                    {
                        Namespace = "tabInfAdic",
                        Columns = {
                            {"infadic_infadfisco", typeof(string)},
                            {"infadic_infcpl", typeof(string)}
                        }
                    };
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Criar Tabela InfAdic. Erro: " + ex.Message;
                    return null;
                }
            }

            /// <summary>
            /// Limited to 2000 characters and cleaned on set; the getter returns the stored text.
            /// </summary>
            public string Infadic_infAdFisco
            {
                get { return infadic_infadfisco; }
                set { infadic_infadfisco = ZenlenexXml.LimpaString(Converte.CString(value, 2000)); }
            }

            /// <summary>
            /// Limited to 5000 characters and cleaned on set.
            /// </summary>
            public string Infadic_infCpl
            {
                get { return infadic_infcpl; }
                set { infadic_infcpl = ZenlenexXml.LimpaString(Converte.CString(value, 5000)); }
            }

            /// <summary>
            /// Builds and returns the one-row table with both texts, empty ones included.
            /// </summary>
            public DataTable GerarInfAdic()
            {
                try
                {
                    DataTable xTab_InfAdi = TabInfAdic();
                    if (RetNumero == 1)
                    {
                        return null;
                    }


                    xTab_InfAdi.Rows.Add(new object[] {

                             Infadic_infAdFisco,
                             Infadic_infCpl
                    });
                    return xTab_InfAdi;
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela InfAdic. Erro: " + ex.Message;
                    return null;
                }
            }
        }


        /// <summary>
        /// Import declarations: each GerarDI call appends one row to a caller-owned table with the
        /// product Guid and the declaration's own Guid. Adi rows carry a Guid of the same kind in
        /// adi_iddi, so equal values tie additions to a DI row.
        /// </summary>
        public class DI : Estrutura
        {
            private Valida xValida = new Valida();
            private Guid di_idprod = Guid.Empty;
            private Guid di_iddi = Guid.Empty;
            private string di_ndi = string.Empty;
            /// <summary>
            /// Same as default(DateTime); LimparVariaveisDI restores this value.
            /// </summary>
            private DateTime di_ddi = new DateTime();
            private string di_xlocdesemb = string.Empty;
            private string di_ufdesemb = string.Empty;
            private DateTime di_ddesemb = new DateTime();
            private int di_tpviatransp = 0;
            private decimal di_vafrmm = 0;
            private int di_tpintermedio = 0;
            private string di_cnpj = string.Empty;
            private string di_ufterceiro = string.Empty;
            private string di_cexportador = string.Empty;

            /// <summary>
            /// Creates the empty declaration table; the two Guid columns come first and are typed
            /// Guid.
            /// </summary>
            public DataTable TabDI()
            {
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    return new DataTable()
                    {
                        Namespace = "tabDI",
                        Columns = {
                            {"di_idprod", typeof(Guid)},
                            {"di_iddi", typeof(Guid)},
                            {"di_ndi", typeof(string)},
                            {"di_ddi", typeof(string)},
                            {"di_xlocdesemb", typeof(string)},
                            {"di_ufdesemb", typeof(string)},
                            {"di_ddesemb", typeof(string)},
                            {"di_tpviatransp", typeof(string)},
                            {"di_vafrmm", typeof(string)},
                            {"di_tpintermedio", typeof(string)},
                            {"di_cnpj", typeof(string)},
                            {"di_ufterceiro", typeof(string)},
                            {"di_cexportador", typeof(string)}
                        }
                    };
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Criar Tabela DI. Erro: " + ex.Message;
                    return null;
                }
            }

            /// <summary>
            /// Passed through Converte.CGuidEmpty on set.
            /// </summary>
            public Guid Di_idProd
            {
                get { return di_idprod; }
                set { di_idprod = Converte.CGuidEmpty(value); }
            }

            /// <summary>
            /// The declaration's own id, which Adi rows can repeat in adi_iddi.
            /// </summary>
            public Guid Di_idDI
            {
                get { return di_iddi; }
                set { di_iddi = Converte.CGuidEmpty(value); }
            }

            /// <summary>
            /// Declaration number limited to 10 characters on both set and get.
            /// </summary>
            public string Di_nDI
            {
                get { return Converte.CString(di_ndi, 10); }
                set { di_ndi = Converte.CString(value, 10); }
            }

            /// <summary>
            /// Passed through Converte.CDate; GerarDI formats it with TD_AAAAMMDD and a dash.
            /// </summary>
            public DateTime Di_dDI
            {
                get { return di_ddi; }
                set { di_ddi = Converte.CDate(value); }
            }

            /// <summary>
            /// Place limited to 60 characters, not cleaned.
            /// </summary>
            public string Di_xLocDesemb
            {
                get { return Converte.CString(di_xlocdesemb, 60); }
                set { di_xlocdesemb = Converte.CString(value, 60); }
            }

            /// <summary>
            /// State limited to 2 characters.
            /// </summary>
            public string Di_UFDesemb
            {
                get { return Converte.CString(di_ufdesemb, 2); }
                set { di_ufdesemb = Converte.CString(value, 2); }
            }

            /// <summary>
            /// Clearance date, formatted like Di_dDI.
            /// </summary>
            public DateTime Di_dDesemb
            {
                get { return di_ddesemb; }
                set { di_ddesemb = Converte.CDate(value); }
            }

            /// <summary>
            /// Validated under Via de Transporte, so GerarDI blocks the row after a rejection.
            /// </summary>
            public int Di_tpViaTransp
            {
                get { return di_tpviatransp; }
                set { di_tpviatransp = xValida.CValidaInt(Converte.CInt(value), "Via de Transporte - Tag DI"); }
            }

            /// <summary>
            /// Kept to 2 digits and printed with plain ToString, so its scale follows the decimal
            /// value.
            /// </summary>
            public decimal Di_vAFRMM
            {
                get { return di_vafrmm; }
                set { di_vafrmm = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Validated under Tipo de Intermédio.
            /// </summary>
            public int Di_tpIntermedio
            {
                get { return di_tpintermedio; }
                set { di_tpintermedio = xValida.CValidaInt(Converte.CInt(value), "Tipo de Intermédio - Tag DI"); }
            }

            /// <summary>
            /// Punctuation is stripped before the 14-character limit, as in the other CNPJ setters.
            /// </summary>
            public string Di_CNPJ
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(di_cnpj, 14)); }
                set
                {
                    value = Converte.CString(value, 30).Replace(".", "").Replace("/", "").Replace("-", "");
                    di_cnpj = ZenlenexXml.LimpaString(Converte.CString(value, 14));
                }
            }

            /// <summary>
            /// State limited to 2 characters.
            /// </summary>
            public string Di_UFTerceiro
            {
                get { return Converte.CString(di_ufterceiro, 2); }
                set { di_ufterceiro = Converte.CString(value, 2); }
            }

            /// <summary>
            /// Exporter code limited to 60 characters.
            /// </summary>
            public string Di_cExportador
            {
                get { return Converte.CString(di_cexportador, 60); }
                set { di_cexportador = Converte.CString(value, 60); }
            }

            /// <summary>
            /// Appends one declaration row, or returns early when the validator reports an error
            /// and xValidar is true. It reads the backing fields directly, which hold the values as
            /// the setters stored them.
            /// </summary>
            public void GerarDI(DataTable xTab_Di, bool xValidar = true)
            {
                if (xValidar == true && xValida.RetNumero == 1)
                {
                    RetNumero = 1;
                    RetTexto = xValida.RetTexto;
                    return;
                }

                try
                {
                    // Both dates use TD_AAAAMMDD with a dash separator; numbers use plain ToString
                    // and the AFRMM value turns commas into dots.
                    xTab_Di.Rows.Add(new object[] {
                             Di_idProd,
                             Di_idDI,
                             di_ndi.ToString(),
                             Converte.CStringDate(di_ddi,Converte.TipoData.TD_AAAAMMDD,"-"),
                             di_xlocdesemb,
                             di_ufdesemb,
                             Converte.CStringDate(di_ddesemb,Converte.TipoData.TD_AAAAMMDD,"-"),
                             di_tpviatransp.ToString(),
                             Converte.CDecimal(di_vafrmm, 2).ToString().Replace(",", "."),
                             di_tpintermedio.ToString(),
                             di_cnpj,
                             di_ufterceiro,
                             di_cexportador
                    });
                }
                catch (Exception ex)
                {
                    // The row is not added on failure; nothing is returned.
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela DI. Erro: " + ex.Message;
                }
            }

            /// <summary>
            /// Clears every field, both Guids included, by writing the fields directly.
            /// </summary>
            public void LimparVariaveisDI()
            {
                di_idprod = Guid.Empty;
                di_iddi = Guid.Empty;
                di_ndi = string.Empty;
                di_ddi = new DateTime();
                di_xlocdesemb = string.Empty;
                di_ufdesemb = string.Empty;
                di_ddesemb = new DateTime();
                di_tpviatransp = 0;
                di_vafrmm = 0;
                di_tpintermedio = 0;
                di_cnpj = string.Empty;
                di_ufterceiro = string.Empty;
                di_cexportador = string.Empty;
            }
        }


        /// <summary>
        /// Additions to an import declaration: each GerarAdi call appends one row whose Guid
        /// matches a DI row's di_iddi.
        /// </summary>
        public class Adi : Estrutura
        {
            private Valida xValida = new Valida();
            /// <summary>
            /// Link to the DI row; LimparVariaveisAdi leaves it unchanged.
            /// </summary>
            private Guid adi_iddi = Guid.Empty;
            private int adi_nadicao = 0;
            private int adi_nseqadic = 0;
            private string adi_cfabricante = string.Empty;
            private decimal adi_vdescdi = 0;
            private string adi_ndraw = string.Empty;

            /// <summary>
            /// Creates the empty additions table; adi_iddi is typed Guid.
            /// </summary>
            public DataTable TabAdi()
            {
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    return new DataTable()
                    {
                        Namespace = "tabAdi",
                        Columns = {
                            {"adi_iddi", typeof(Guid)},
                            {"adi_nadicao", typeof(string)},
                            {"adi_nseqadic", typeof(string)},
                            {"adi_cfabricante", typeof(string)},
                            {"adi_vdescdi", typeof(string)},
                            {"adi_ndraw", typeof(string)}
                        }
                    };
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Criar Tabela Adi. Erro: " + ex.Message;
                    return null;
                }
            }

            /// <summary>
            /// Passed through Converte.CGuidEmpty on set.
            /// </summary>
            public Guid Adi_idDI
            {
                get { return adi_iddi; }
                set { adi_iddi = Converte.CGuidEmpty(value); }
            }

            /// <summary>
            /// Addition number converted with Converte.CInt.
            /// </summary>
            public int Adi_nAdicao
            {
                get { return adi_nadicao; }
                set { adi_nadicao = Converte.CInt(value); }
            }

            /// <summary>
            /// Sequence number within the addition.
            /// </summary>
            public int Adi_nSeqAdicC
            {
                get { return adi_nseqadic; }
                set { adi_nseqadic = Converte.CInt(value); }
            }

            /// <summary>
            /// Manufacturer code limited to 60 characters.
            /// </summary>
            public string Adi_cFabricante
            {
                get { return Converte.CString(adi_cfabricante, 60); }
                set { adi_cfabricante = Converte.CString(value, 60); }
            }

            /// <summary>
            /// Discount kept to 2 digits and printed with format 0.00.
            /// </summary>
            public decimal Adi_vDescDI
            {
                get { return Converte.CDecimal(adi_vdescdi, 2); }
                set { adi_vdescdi = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Drawback number limited to 11 characters.
            /// </summary>
            public string Adi_nDraw
            {
                get { return Converte.CString(adi_ndraw, 11); }
                set { adi_ndraw = Converte.CString(value, 11); }
            }

            /// <summary>
            /// Writes the backing fields in TabAdi's column order; nothing is returned, and
            /// failures show only in RetNumero.
            /// </summary>
            public void GerarAdi(DataTable xTab_Adi)
            {
                try
                {
                    xTab_Adi.Rows.Add(new object[] {
                             adi_iddi,
                             adi_nadicao.ToString(),
                             adi_nseqadic.ToString(),
                             adi_cfabricante,
                             adi_vdescdi.ToString("0.00").Replace(",", "."),
                             adi_ndraw
                    });
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela ADI. Erro: " + ex.Message;
                }
            }

            /// <summary>
            /// Goes through the setters and leaves Adi_idDI untouched, so several additions in a
            /// row stay linked to the same declaration until the caller assigns a new Guid.
            /// </summary>
            public void LimparVariaveisAdi()
            {
                Adi_nAdicao = 0;
                Adi_nSeqAdicC = 0;
                Adi_cFabricante = string.Empty;
                Adi_vDescDI = 0;
                Adi_nDraw = string.Empty;
            }
        }


        /// <summary>
        /// Export details for an item: each GerarDetExport call appends one row keyed by the
        /// product Guid.
        /// </summary>
        public class DetExport : Estrutura
        {
            private Valida xValida = new Valida();
            private Guid dex_idprod = Guid.Empty;
            private string dex_ndraw = string.Empty;
            private string dex_nre = string.Empty;
            private string dex_chnfe = string.Empty;
            private decimal dex_qexport = 0;

            /// <summary>
            /// Creates the empty table; dex_idprod is typed Guid.
            /// </summary>
            public DataTable TabDetExport()
            {
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    return new DataTable()
                    {
                        Namespace = "tabDetExport",
                        Columns = {
                            {"dex_idprod", typeof(Guid)},
                            {"dex_ndraw", typeof(string)},
                            {"dex_nre", typeof(string)},
                            {"dex_chnfe", typeof(string)},
                            {"dex_qexport", typeof(string)}
                        }
                    };
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Criar Tabela DetExport. Erro: " + ex.Message;
                    return null;
                }
            }

            /// <summary>
            /// Passed through Converte.CGuidEmpty on set.
            /// </summary>
            public Guid Dex_idProd
            {
                get { return dex_idprod; }
                set { dex_idprod = Converte.CGuidEmpty(value); }
            }

            /// <summary>
            /// No length limit is passed here, unlike Adi_nDraw's limit of 11.
            /// </summary>
            public string Dex_nDraw
            {
                get { return Converte.CString(dex_ndraw); }
                set { dex_ndraw = Converte.CString(value); }
            }

            /// <summary>
            /// Registry number limited to 12 characters.
            /// </summary>
            public string Dex_nRE
            {
                get { return Converte.CString(dex_nre, 12); }
                set { dex_nre = Converte.CString(value, 12); }
            }

            /// <summary>
            /// Access key limited to 44 characters.
            /// </summary>
            public string Dex_chNFe
            {
                get { return Converte.CString(dex_chnfe, 44); }
                set { dex_chnfe = Converte.CString(value, 44); }
            }

            /// <summary>
            /// Quantity kept to 4 digits; GerarDetExport prints it with plain ToString and a dot.
            /// </summary>
            public decimal Dex_qExport
            {
                get { return Converte.CDecimal(dex_qexport, 4); }
                set { dex_qexport = Converte.CDecimal(value, 4); }
            }

            /// <summary>
            /// Writes the backing fields directly in TabDetExport's order.
            /// </summary>
            public void GerarDetExport(DataTable xTabDestExport)
            {
                try
                {
                    xTabDestExport.Rows.Add(new object[] {
                             dex_idprod,
                             dex_ndraw,
                             dex_nre.ToString(),
                             dex_chnfe,
                             dex_qexport.ToString().Replace(",", ".")
                    });
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela DetExport. Erro: " + ex.Message;
                }
            }

            /// <summary>
            /// Clears all five fields, the product Guid included.
            /// </summary>
            public void LimparVariaveisDetExport()
            {
                dex_idprod = Guid.Empty;
                dex_ndraw = string.Empty;
                dex_nre = string.Empty;
                dex_chnfe = string.Empty;
                dex_qexport = 0;
            }
        }


        /// <summary>
        /// Payments: each GerarPag call appends one row. The row's Guid in pag_idpag has the same
        /// type as card_idpag in Card, so equal values relate a card to its payment.
        /// </summary>
        public class Pag : Estrutura
        {
            private Valida xValida = new Valida();
            private Guid pag_idpag = Guid.Empty;
            private int pag_tpag = 0;
            private decimal pag_vpag = 0;

            /// <summary>
            /// Sets both Namespace and TableName to tagPag, unlike the tab-prefixed sections that
            /// set only Namespace.
            /// </summary>
            public DataTable TabPag()
            {
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    return new DataTable()
                    {
                        Namespace = "tagPag",
                        TableName = "tagPag",
                        Columns = {
                            {"pag_idpag", typeof(Guid)},
                            {"pag_tpag", typeof(string)},
                            {"pag_vpag", typeof(string)}
                        }
                    };
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Criar Tabela Pag. Erro: " + ex.Message;
                    return null;
                }
            }

            /// <summary>
            /// Passed through Converte.CGuidEmpty on both get and set.
            /// </summary>
            public Guid Pag_idPag
            {
                get { return Converte.CGuidEmpty(pag_idpag); }
                set { pag_idpag = Converte.CGuidEmpty(value); }
            }

            /// <summary>
            /// Payment type converted with Converte.CInt on both get and set.
            /// </summary>
            public int Pag_tPag
            {
                get { return Converte.CInt(pag_tpag); }
                set { pag_tpag = Converte.CInt(value); }
            }

            /// <summary>
            /// Value kept to 2 digits.
            /// </summary>
            public decimal Pag_vPag
            {
                get { return Converte.CDecimal(pag_vpag, 2); }
                set { pag_vpag = Converte.CDecimal(value, 2); }
            }

            /// <summary>
            /// Writes the backing fields; the value uses plain ToString, so its printed scale
            /// follows the decimal, with commas turned into dots.
            /// </summary>
            public void GerarPag(DataTable xTagPag)
            {
                try
                {
                    xTagPag.Rows.Add(new object[] { pag_idpag, pag_tpag.ToString(), pag_vpag.ToString().Replace(",", ".") });
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela Pag. Erro: " + ex.Message;
                }
            }
            /// <summary>
            /// Clears the Guid, type and value for the next payment.
            /// </summary>
            public void LimparVariaveisPag()
            {
                pag_idpag = Guid.Empty;
                pag_tpag = 0;
                pag_vpag = 0;
            }
        }


        /// <summary>
        /// Card details: each GerarCard call appends one row tied to a payment through card_idpag.
        /// </summary>
        public class Card : Estrutura
        {
            private Valida xValida = new Valida();
            private Guid card_idpag = Guid.Empty;
            private string card_cnpj = string.Empty;
            private string card_tband = string.Empty;
            private string card_caut = string.Empty;

            /// <summary>
            /// Sets both Namespace and TableName to tagCard.
            /// </summary>
            public DataTable TabCard()
            {
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    return new DataTable()
                    {
                        Namespace = "tagCard",
                        TableName = "tagCard",
                        Columns = {
                            {"card_idpag", typeof(Guid)},
                            {"card_cnpj", typeof(string)},
                            {"card_tband", typeof(string)},
                            {"card_caut", typeof(string)}
                        }
                    };
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Criar Tabela Pag. Erro: " + ex.Message;
                    return null;
                }
            }

            /// <summary>
            /// Passed through Converte.CGuidEmpty on both get and set.
            /// </summary>
            public Guid Card_idPag
            {
                get { return Converte.CGuidEmpty(card_idpag); }
                set { card_idpag = Converte.CGuidEmpty(value); }
            }

            /// <summary>
            /// Punctuation is stripped before the 14-character limit, and the value is validated
            /// under CNPJ - Tag Card.
            /// </summary>
            public string Card_CNPJ
            {
                get { return ZenlenexXml.LimpaString(Converte.CString(card_cnpj, 14)); }
                set
                {
                    value = Converte.CString(value, 30).Replace(".", "").Replace("/", "").Replace("-", "");
                    card_cnpj = xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 14)), "CNPJ - Tag Card");
                }
            }

            /// <summary>
            /// No length limit is passed for the brand.
            /// </summary>
            public string Card_tBand
            {
                get { return Converte.CString(card_tband); }
                set { card_tband = Converte.CString(value); }
            }

            /// <summary>
            /// Authorisation code limited to 20 characters.
            /// </summary>
            public string Card_cAut
            {
                get { return Converte.CString(card_caut, 20); }
                set { card_caut = Converte.CString(value, 20); }
            }

            /// <summary>
            /// Appends one card row, or returns early when the validator reports an error and
            /// xValidar is true.
            /// </summary>
            public void GerarCard(DataTable xTagCard, bool xValidar = true)
            {
                if (xValidar == true && xValida.RetNumero == 1)
                {
                    RetNumero = 1;
                    RetTexto = xValida.RetTexto;
                    return;
                }

                try
                {
                    // Writes the backing fields directly in TabCard's order.
                    xTagCard.Rows.Add(new object[] { card_idpag, card_cnpj, card_tband.ToString(), card_caut });
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela Card. Erro: " + ex.Message;
                }
            }

            /// <summary>
            /// Clears every field, the payment link included, so the next card must be given its
            /// payment Guid again.
            /// </summary>
            public void LimparVariaveisCard()
            {
                card_idpag = Guid.Empty;
                card_cnpj = string.Empty;
                card_tband = string.Empty;
                card_caut = string.Empty;
            }
        }


        /// <summary>
        /// Export location section built as one row; the setters clean and limit the values but
        /// validate nothing.
        /// </summary>
        public class Exporta : Estrutura
        {
            private Valida xValida = new Valida();
            private string exp_ufsaidapais = string.Empty;
            private string exp_xlocexporta = string.Empty;
            private string exp_xlocdespacho = string.Empty;

            /// <summary>
            /// Creates the empty export table with three string columns.
            /// </summary>
            public DataTable TabExporta()
            {
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    return new DataTable()
                    {
                        Namespace = "tabExporta",
                        Columns = {
                            {"exp_ufsaidapais", typeof(string)},
                            {"exp_xlocexporta", typeof(string)},
                            {"exp_xlocdespacho", typeof(string)}
                        }
                    };
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Criar Tabela Exporta. Erro: " + ex.Message;
                    return null;
                }
            }

            /// <summary>
            /// Limited to 2 characters and cleaned on set; the getter returns the stored field.
            /// </summary>
            public string Exp_UFSaidaPais
            {
                get { return exp_ufsaidapais; }
                set { exp_ufsaidapais = ZenlenexXml.LimpaString(Converte.CString(value, 2)); }
            }

            /// <summary>
            /// Limited to 60 characters and cleaned.
            /// </summary>
            public string Exp_xLocExporta
            {
                get { return exp_xlocexporta; }
                set { exp_xlocexporta = ZenlenexXml.LimpaString(Converte.CString(value, 60)); }
            }

            /// <summary>
            /// Limited to 60 characters and cleaned.
            /// </summary>
            public string Exp_xLocDespacho
            {
                get { return exp_xlocdespacho; }
                set { exp_xlocdespacho = ZenlenexXml.LimpaString(Converte.CString(value, 60)); }
            }

            /// <summary>
            /// Builds and returns the one-row table from the backing fields, or null with RetTexto
            /// set.
            /// </summary>
            public DataTable GerarExporta()
            {
                try
                {
                    DataTable xTab_Exporta = TabExporta();
                    if (RetNumero == 1)
                    {
                        return null;
                    }
                    xTab_Exporta.Rows.Add(new object[] {

                             exp_ufsaidapais,
                             exp_xlocexporta,
                             exp_xlocdespacho
                    });
                    return xTab_Exporta;
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela Exporta. Erro: " + ex.Message;
                    return null;
                }
            }
        }


        /// <summary>
        /// Purchase references built as one row, with cleaned and limited texts and no validation.
        /// </summary>
        public class Compra : Estrutura
        {
            private Valida xValida = new Valida();
            private string com_xnemp = string.Empty;
            private string com_xped = string.Empty;
            private string com_xcont = string.Empty;

            /// <summary>
            /// Creates the empty purchase table in the order GerarCompra writes.
            /// </summary>
            public DataTable TabCompra()
            {
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    return new DataTable()
                    {
                        Namespace = "tabCompra",
                        Columns = {
                            {"com_xnemp", typeof(string)},
                            {"com_xped", typeof(string)},
                            {"com_xcont", typeof(string)}
                        }
                    };
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Criar Tabela Compra. Erro: " + ex.Message;
                    return null;
                }
            }

            /// <summary>
            /// Limited to 22 characters and cleaned.
            /// </summary>
            public string Com_XNEmp
            {
                get { return com_xnemp; }
                set { com_xnemp = ZenlenexXml.LimpaString(Converte.CString(value, 22)); }
            }

            /// <summary>
            /// Limited to 60 characters and cleaned.
            /// </summary>
            public string Com_XPed
            {
                get { return com_xped; }
                set { com_xped = ZenlenexXml.LimpaString(Converte.CString(value, 60)); }
            }

            /// <summary>
            /// Limited to 60 characters and cleaned.
            /// </summary>
            public string Com_XCont
            {
                get { return com_xcont; }
                set { com_xcont = ZenlenexXml.LimpaString(Converte.CString(value, 60)); }
            }

            /// <summary>
            /// Builds and returns the one-row table, or null with RetTexto set.
            /// </summary>
            public DataTable GerarCompra()
            {
                try
                {
                    DataTable xTab_Compra = TabCompra();
                    if (RetNumero == 1)
                    {
                        return null;
                    }
                    xTab_Compra.Rows.Add(new object[] {

                             com_xnemp,
                             com_xped,
                             com_xcont
                    });
                    return xTab_Compra;
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela Compra. Erro: " + ex.Message;
                    return null;
                }
            }
        }


        /// <summary>
        /// Supplementary data holding the QR code text in a one-row table. Unlike the other
        /// sections, it has no Valida instance and its single column has no section prefix.
        /// </summary>
        public class InfNFeSupl : Estrutura
        {
            private string sup_qrcode = string.Empty;

            /// <summary>
            /// The Namespace here starts with a capital T, unlike the other tab-prefixed sections.
            /// </summary>
            public DataTable TabSupl()
            {
                RetNumero = 0;
                RetTexto = string.Empty;

                try
                {
                    return new DataTable()
                    {
                        Namespace = "TabSupl",
                        Columns =
                        {
                            { "qrCode", typeof(string) }
                        }
                    };
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Criar Tabela Suplementar. Erro: " + ex.Message;
                    return null;
                }
            }

            /// <summary>
            /// Limited to 600 characters and not cleaned.
            /// </summary>
            public string Sup_QrCODE
            {
                get { return sup_qrcode; }
                set { sup_qrcode = Converte.CString(value, 600); }
            }

            /// <summary>
            /// Builds and returns the one-row table with the QR code text, or null with RetTexto
            /// set.
            /// </summary>
            public DataTable GerarInfSup()
            {
                try
                {
                    DataTable xTab_Suplementar = TabSupl();
                    if (RetNumero == 1)
                    {
                        return null;
                    }
                    xTab_Suplementar.Rows.Add(new object[] { sup_qrcode });
                    return xTab_Suplementar;
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Preencher Tabela Suplementar. Erro: " + ex.Message;
                    return null;
                }
            }
        }
    }
}
