/*
 * Turns the sections of a fiscal note into System.Data tables whose columns are mostly strings,
 * one nested class per section, each deriving from Estrutura and so carrying its own RetNumero and
 * RetTexto status. Callers set a section's properties, then call its Gerar method. The setters
 * pass values through Converte, often through ZenlenexXml.LimpaString and, for required fields,
 * through the class's own Valida instance. Single-row sections build and return their own table.
 * Repeatable ones append a row to a table the caller made with the Tab method, and a Limpar method
 * resets fields between rows. Tab and Gerar methods catch exceptions and report them as RetNumero
 * 1 plus a message.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using Zenlenex_Framework.Util;

namespace FenmeVex.v400.Esquema.PL009v
{
	/// <summary>
	/// The attributes publish Estrutura to COM: AutoDual generates a dual class interface from its
	/// public members, and the ProgId gives COM clients a name to create it by. Every section below
	/// is a nested class deriving from Estrutura, so each section instance has its own pair of
	/// status properties rather than sharing one.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ProgId("FenmeVex.v400.Esquema.PL009v.Estrutura")]
	[ComVisible(true)]
	public class Estrutura : Arquivos
	{
		public Estrutura()
		{
		}


		/// <summary>
		/// Message for the last failure of this instance. Tab methods reset it to empty. It is
		/// filled either with the exception text after a section-specific phrase, or with the
		/// message copied from the section's xValida.
		/// </summary>
		public string RetTexto { get; set; }

		/// <summary>
		/// Status of the last Tab or Gerar call on this instance: 0 after a Tab method starts, 1
		/// after a failure. Gerar methods read it right after calling their Tab method, so they
		/// never add a row to the null table that a failed Tab returns.
		/// </summary>
		public int RetNumero { get; set; }

		/// <summary>
		/// Identification section, one row per note. Properties hold the header values, and several
		/// setters report to this instance's xValida. GerarIde checks that validator, formats the
		/// dates and returns a fresh single-row tabIde table.
		/// </summary>
		public class Ide : Estrutura
		{
			public Ide()
			{
			}

			/// <summary>
			/// Validator owned by this section only. Its setters call CValidaInt or CValidaString
			/// on it with a label naming the field, and GerarIde reads its RetNumero and RetTexto.
			/// </summary>
			private Valida xValida = new Valida();

			/// <summary>
			/// Builds the empty tabIde schema of 23 string columns. Their order is a contract with
			/// GerarIde: DataRowCollection.Add assigns array values by position, so a column
			/// inserted here must get a value at the same index there. Returns null with RetNumero
			/// 1 if construction throws.
			/// </summary>
			public DataTable TabIde()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					// The section name goes into Namespace. TableName keeps its empty default,
					// unlike TabPag and TabCard, which set both.
					DataTable dataTable = new DataTable
					{
						Namespace = "tabIde"
					};
					dataTable.Columns.Add("ide_id", typeof(string));
					dataTable.Columns.Add("ide_versao", typeof(string));
					dataTable.Columns.Add("ide_cuf", typeof(string));
					dataTable.Columns.Add("ide_cnf", typeof(string));
					dataTable.Columns.Add("ide_natop", typeof(string));
					dataTable.Columns.Add("ide_mod", typeof(string));
					dataTable.Columns.Add("ide_serie", typeof(string));
					dataTable.Columns.Add("ide_nnf", typeof(string));
					dataTable.Columns.Add("ide_dhemi", typeof(string));
					dataTable.Columns.Add("ide_dhsaient", typeof(string));
					dataTable.Columns.Add("ide_tpnf", typeof(string));
					dataTable.Columns.Add("ide_iddest", typeof(string));
					dataTable.Columns.Add("ide_cmunfg", typeof(string));
					dataTable.Columns.Add("ide_tpimp", typeof(string));
					dataTable.Columns.Add("ide_tpemis", typeof(string));
					dataTable.Columns.Add("ide_cdv", typeof(string));
					dataTable.Columns.Add("ide_tpamb", typeof(string));
					dataTable.Columns.Add("ide_finnfe", typeof(string));
					dataTable.Columns.Add("ide_indfinal", typeof(string));
					dataTable.Columns.Add("ide_indpres", typeof(string));
					dataTable.Columns.Add("ide_verproc", typeof(string));
					dataTable.Columns.Add("ide_dhcont", typeof(string));
					dataTable.Columns.Add("ide_xjust", typeof(string));
					// The table has columns but no rows; GerarIde adds the single row.
					return dataTable;
				}
				catch (Exception exception)
				{
					// Failure path shared by the Tab methods: status 1, a message naming the
					// table, and a null result that the Gerar methods detect through RetNumero.
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela Ide. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// Get and set both apply Converte.CString with 44, so text read back has had the same
			/// call applied whichever side last touched it.
			/// </summary>
			public string Ide_Id
			{
				get
				{
					return Converte.CString(this.ide_id, 44);
				}
				set
				{
					this.ide_id = Converte.CString(value, 44);
				}
			}

			/// <summary>
			/// Same pattern with 4 as the length argument, and no validation.
			/// </summary>
			public string Ide_Versao
			{
				get
				{
					return Converte.CString(this.ide_versao, 4);
				}
				set
				{
					this.ide_versao = Converte.CString(value, 4);
				}
			}

			/// <summary>
			/// The setter runs Converte.CInt and then xValida.CValidaInt with the label "Código UF
			/// - Tag Ide"; the getter returns the stored int. Nothing pads it, so GerarIde writes
			/// the plain decimal digits.
			/// </summary>
			public int Ide_cUf
			{
				get
				{
					return this.ide_cuf;
				}
				set
				{
					this.ide_cuf = this.xValida.CValidaInt(Converte.CInt(value), "Código UF - Tag Ide");
				}
			}

			/// <summary>
			/// Not a tabIde column. GerarIde hands the backing field to Converte.CStringDateGmt as
			/// the third argument when formatting dhEmi, dhSaiEnt and dhCont, so changing it shifts
			/// the text of all three dates together. The field starts at 3.
			/// </summary>
			public int Ide_GMT
			{
				get
				{
					return Converte.CInt(this.ide_gmt);
				}
				set
				{
					this.ide_gmt = Converte.CInt(value);
				}
			}

			/// <summary>
			/// Kept as an int, so leading zeros in the caller's value are not preserved. GerarIde
			/// restores eight digits with the "00000000" format: 4521 becomes "00004521", and
			/// 12345678 stays unchanged.
			/// </summary>
			public int Ide_cNf
			{
				get
				{
					return this.ide_cnf;
				}
				set
				{
					this.ide_cnf = this.xValida.CValidaInt(Converte.CInt(value), "Código NF - Tag Ide");
				}
			}

			/// <summary>
			/// The setter applies CString with 60, cleans with LimpaString and then validates. The
			/// getter returns the stored result unchanged, so this work happens once, at
			/// assignment.
			/// </summary>
			public string Ide_natOp
			{
				get
				{
					return this.ide_natop;
				}
				set
				{
					this.ide_natop = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Natureza da Operação - Tag Ide");
				}
			}

			/// <summary>
			/// Passed through CString with 2 and cleaned on both assignment and read. It is not
			/// validated, so an empty value reaches the row as an empty string.
			/// </summary>
			public string Ide_mod
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.ide_mod, 2));
				}
				set
				{
					this.ide_mod = ZenlenexXml.LimpaString(Converte.CString(value, 2));
				}
			}

			/// <summary>
			/// No validation. The field starts at 1, so a note whose serie is never set gets "1" in
			/// ide_serie.
			/// </summary>
			public int Ide_serie
			{
				get
				{
					return this.ide_serie;
				}
				set
				{
					this.ide_serie = Converte.CInt(value);
				}
			}

			/// <summary>
			/// Validated with the label "Numero da Nota" and written without padding.
			/// </summary>
			public int Ide_nnf
			{
				get
				{
					return this.ide_nnf;
				}
				set
				{
					this.ide_nnf = this.xValida.CValidaInt(Converte.CInt(value), "Numero da Nota");
				}
			}

			/// <summary>
			/// Not nullable. If the caller never assigns it, GerarIde still formats DateTime's
			/// default value rather than leaving the column empty.
			/// </summary>
			public DateTime Ide_dhEmi
			{
				get
				{
					return this.ide_dhemi;
				}
				set
				{
					this.ide_dhemi = value;
				}
			}

			/// <summary>
			/// Nullable: a null value makes GerarIde leave ide_dhsaient as an empty string instead
			/// of formatting a date.
			/// </summary>
			public DateTime? Ide_dhSaiEnt
			{
				get
				{
					return this.ide_dhsaient;
				}
				set
				{
					this.ide_dhsaient = value;
				}
			}

			/// <summary>
			/// Plain conversion without validation; starts at 1.
			/// </summary>
			public int Ide_tpNF
			{
				get
				{
					return this.ide_tpnf;
				}
				set
				{
					this.ide_tpnf = Converte.CInt(value);
				}
			}

			/// <summary>
			/// Validated. It starts at 1, so an untouched instance still passes a value to the row.
			/// </summary>
			public int Ide_idDest
			{
				get
				{
					return this.ide_iddest;
				}
				set
				{
					this.ide_iddest = this.xValida.CValidaInt(Converte.CInt(value), "Indicador de Destinatário - Tag Ide");
				}
			}

			/// <summary>
			/// Validated. It starts at 0, which is what GerarIde writes if the setter is never
			/// called.
			/// </summary>
			public int Ide_cMunFG
			{
				get
				{
					return this.ide_cmunfg;
				}
				set
				{
					this.ide_cmunfg = this.xValida.CValidaInt(Converte.CInt(value), "Codigo Municipio - Tag Ide");
				}
			}

			/// <summary>
			/// Starts at 1, with no validation.
			/// </summary>
			public int Ide_tpImp
			{
				get
				{
					return this.ide_tpimp;
				}
				set
				{
					this.ide_tpimp = Converte.CInt(value);
				}
			}

			/// <summary>
			/// Validated; starts at 0.
			/// </summary>
			public int Ide_tpEmis
			{
				get
				{
					return this.ide_tpemis;
				}
				set
				{
					this.ide_tpemis = this.xValida.CValidaInt(Converte.CInt(value), "Tipo de Emissão - Tag Ide");
				}
			}

			/// <summary>
			/// Taken as given after Converte.CInt; nothing in this class derives it from Ide_Id.
			/// </summary>
			public int Ide_cDV
			{
				get
				{
					return this.ide_cdv;
				}
				set
				{
					this.ide_cdv = Converte.CInt(value);
				}
			}

			/// <summary>
			/// Validated; starts at 0.
			/// </summary>
			public int Ide_tpAmb
			{
				get
				{
					return this.ide_tpamb;
				}
				set
				{
					this.ide_tpamb = this.xValida.CValidaInt(Converte.CInt(value), "Identificação do Ambiente - Tag Ide");
				}
			}

			/// <summary>
			/// Validated; starts at 0.
			/// </summary>
			public int Ide_finNfe
			{
				get
				{
					return this.ide_finnfe;
				}
				set
				{
					this.ide_finnfe = this.xValida.CValidaInt(Converte.CInt(value), "Finalidade de Emissão - Tag Ide");
				}
			}

			/// <summary>
			/// Not validated; starts at 0.
			/// </summary>
			public int Ide_indFinal
			{
				get
				{
					return this.ide_indfinal;
				}
				set
				{
					this.ide_indfinal = Converte.CInt(value);
				}
			}

			/// <summary>
			/// Not validated; starts at 0.
			/// </summary>
			public int Ide_indPres
			{
				get
				{
					return this.ide_indpres;
				}
				set
				{
					this.ide_indpres = Converte.CInt(value);
				}
			}

			/// <summary>
			/// Passed through CString with 20 and cleaned both when set and when read.
			/// </summary>
			public string Ide_verProc
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.ide_verproc, 20));
				}
				set
				{
					this.ide_verproc = ZenlenexXml.LimpaString(Converte.CString(value, 20));
				}
			}

			/// <summary>
			/// Same null handling as Ide_dhSaiEnt: null gives an empty ide_dhcont column.
			/// </summary>
			public DateTime? Ide_dhCont
			{
				get
				{
					return this.ide_dhcont;
				}
				set
				{
					this.ide_dhcont = value;
				}
			}

			/// <summary>
			/// Uses 256 as the length argument and is cleaned on both sides; written as-is to
			/// ide_xjust.
			/// </summary>
			public string Ide_xJust
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.ide_xjust, 256));
				}
				set
				{
					this.ide_xjust = ZenlenexXml.LimpaString(Converte.CString(value, 256));
				}
			}

			/// <summary>
			/// Backing fields start from these values, and GerarIde writes them when the matching
			/// setter was never called. So serie, tpnf, iddest and tpimp show 1 unless overridden,
			/// and the dates use offset argument 3.
			/// </summary>
			private string ide_id = string.Empty;

			private string ide_versao = string.Empty;

			private int ide_cuf;

			private int ide_gmt = 3;

			private int ide_cnf = 0;

			private string ide_natop = string.Empty;

			private string ide_mod = string.Empty;

			private int ide_serie = 1;

			private int ide_nnf = 0;

			/// <summary>
			/// Left unassigned, so it holds default(DateTime) until Ide_dhEmi is set.
			/// </summary>
			private DateTime ide_dhemi;

			/// <summary>
			/// Null by default, so ide_dhsaient stays empty unless a date is assigned.
			/// </summary>
			private DateTime? ide_dhsaient = null;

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

			private DateTime? ide_dhcont = null;

			private string ide_xjust = string.Empty;

			/// <summary>
			/// Produces a new single-row tabIde table. When xValidar is true, a failure held by
			/// xValida stops it before the table exists. Passing false skips that check, so a row
			/// is built even from values the validator reported. Returns null on any failure, with
			/// RetNumero and RetTexto describing it.
			/// </summary>
			public DataTable GerarIde(bool xValidar = true)
			{
				// Cleared first so a failure from an earlier call does not linger; the checks
				// below set it again when needed.
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				// Copies the validator's status and message to this instance, so callers only need
				// to read Ide's RetNumero and RetTexto.
				if (xValidar && this.xValida.RetNumero == 1)
				{
					this.RetNumero = 1;
					this.RetTexto = this.xValida.RetTexto;
					return null;
				}
				try
				{
					// TabIde resets RetNumero and RetTexto again. A failure there is caught by the
					// RetNumero test after the dates.
					DataTable dataTable = this.TabIde();
					string xDh = string.Empty;
					string xDhS = string.Empty;
					string xDhCont = string.Empty;
					// Dates are turned into text here so every tabIde column stays a string. The
					// emission date is always formatted, using "-" as separator and ide_gmt as the
					// offset argument.
					xDh = Converte.CStringDateGmt(this.Ide_dhEmi, "-", this.ide_gmt);
					// Optional dates are unwrapped with Converte.CDate(value, false) before
					// formatting, and stay empty strings when null.
					if (this.Ide_dhSaiEnt != null)
					{
						xDhS = Converte.CStringDateGmt(Converte.CDate(this.Ide_dhSaiEnt, false), "-", this.ide_gmt);
					}
					// Same treatment for dhCont as for dhSaiEnt above.
					if (this.Ide_dhCont != null)
					{
						xDhCont = Converte.CStringDateGmt(Converte.CDate(this.Ide_dhCont, false), "-", this.ide_gmt);
					}
					// Reached with RetNumero 1 only when TabIde failed and returned null;
					// returning here avoids calling Rows.Add on that null reference.
					if (this.RetNumero == 1)
					{
						return null;
					}
					// Values follow TabIde's column order. cNf is the only padded number; the
					// other ints use default ToString. Strings are read through their getters, so
					// their getter-side CString and LimpaString calls also apply here.
					dataTable.Rows.Add(new object[]
					{
						this.Ide_Id.ToString(),
						this.Ide_Versao.ToString(),
						this.Ide_cUf.ToString(),
						this.Ide_cNf.ToString("00000000"),
						this.Ide_natOp.ToString(),
						this.Ide_mod.ToString(),
						this.Ide_serie.ToString(),
						this.Ide_nnf.ToString(),
						xDh,
						xDhS,
						this.Ide_tpNF.ToString(),
						this.Ide_idDest.ToString(),
						this.Ide_cMunFG.ToString(),
						this.Ide_tpImp.ToString(),
						this.Ide_tpEmis.ToString(),
						this.Ide_cDV.ToString(),
						this.Ide_tpAmb.ToString(),
						this.Ide_finNfe.ToString(),
						this.Ide_indFinal.ToString(),
						this.Ide_indPres.ToString(),
						this.Ide_verProc.ToString(),
						xDhCont,
						this.Ide_xJust.ToString()
					});
					return dataTable;
				}
				catch (Exception exception)
				{
					// Exceptions from property getters or date formatting end here; the table
					// built so far is dropped and null is returned.
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela Ide. Erro: " + exception.Message;
					return null;
				}
			}
		}

		/// <summary>
		/// Referenced documents, several rows per note. The caller creates one table with TabNFRef.
		/// For each reference it sets Nfref_tipo and the fields that type needs, then calls
		/// GerarNFRef and LimparVariaveisNFRef. Every row has 19 columns, but only the group
		/// matching Nfref_tipo is filled.
		/// </summary>
		public class NFRef : Estrutura
		{
			public NFRef()
			{
			}

			private Valida xValida = new Valida();

			/// <summary>
			/// Schema of 19 string columns in five groups: the NFe key, the nf group used for
			/// Manual, the nfp group used for Produtor, the CTe key and the ECF group. GerarNFRef
			/// fills them by position, so the group order here must match its array.
			/// </summary>
			public DataTable TabNFRef()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tabNFRef"
					};
					// Filled only for TpDoc.NFe; every other type leaves it as "".
					dataTable.Columns.Add("nfref_nfe_refnfe", typeof(string));
					dataTable.Columns.Add("nfref_nf_cuf", typeof(string));
					dataTable.Columns.Add("nfref_nf_aamm", typeof(string));
					dataTable.Columns.Add("nfref_nf_cnpj", typeof(string));
					dataTable.Columns.Add("nfref_nf_mod", typeof(string));
					dataTable.Columns.Add("nfref_nf_serie", typeof(string));
					dataTable.Columns.Add("nfref_nf_nnf", typeof(string));
					dataTable.Columns.Add("nfref_nfp_cuf", typeof(string));
					dataTable.Columns.Add("nfref_nfp_aamm", typeof(string));
					dataTable.Columns.Add("nfref_nfp_cnpj", typeof(string));
					dataTable.Columns.Add("nfref_nfp_cpf", typeof(string));
					dataTable.Columns.Add("nfref_nfp_ie", typeof(string));
					dataTable.Columns.Add("nfref_nfp_mod", typeof(string));
					dataTable.Columns.Add("nfref_nfp_serie", typeof(string));
					dataTable.Columns.Add("nfref_nfp_nnf", typeof(string));
					dataTable.Columns.Add("nfref_cte_refcte", typeof(string));
					dataTable.Columns.Add("nfref_ecf_mod", typeof(string));
					dataTable.Columns.Add("nfref_ecf_necf", typeof(string));
					dataTable.Columns.Add("nfref_ecf_ncoo", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela NFRef. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// Chooses the column group GerarNFRef fills. An instance that never sets it behaves as
			/// TpDoc.NFe, the enum's zero value.
			/// </summary>
			public Estrutura.NFRef.TpDoc Nfref_tipo
			{
				get
				{
					return this.nfref_tipo;
				}
				set
				{
					this.nfref_tipo = value;
				}
			}

			/// <summary>
			/// Shared by two types: NFe writes it to the first column, CTe to nfref_cte_refcte. The
			/// getter returns the stored text unchanged.
			/// </summary>
			public string Nfref_chave
			{
				get
				{
					return this.nfref_chave;
				}
				set
				{
					this.nfref_chave = Converte.CString(value, 44);
				}
			}

			/// <summary>
			/// Used by both the Manual and Produtor groups. Starts at 35, and LimparVariaveisNFRef
			/// puts 35 back.
			/// </summary>
			public int Nfref_cUF
			{
				get
				{
					return this.nfref_cuf;
				}
				set
				{
					this.nfref_cuf = Converte.CInt(value);
				}
			}

			/// <summary>
			/// Passed through Converte.CString with 4; written to the aamm column of the Manual or
			/// the Produtor group.
			/// </summary>
			public string Nfref_AAMM
			{
				get
				{
					return this.nfref_aamm;
				}
				set
				{
					this.nfref_aamm = Converte.CString(value, 4);
				}
			}

			/// <summary>
			/// Holds the document for Manual and Produtor references. GerarNFRef chooses between
			/// the CNPJ and CPF columns by the cleaned length, so the stripping in this setter
			/// decides which column the value reaches.
			/// </summary>
			public string Nfref_doc
			{
				get
				{
					return this.nfref_doc;
				}
				set
				{
					// Punctuation is removed after a first CString pass with 30 and before the
					// final one with 14. The Replace calls turn "12.345.678/0001-90" into the
					// 14-character "12345678000190".
					value = Converte.CString(value, 30).Replace(".", "").Replace("/", "").Replace("-", "");
					// LimpaString runs last, on text already stripped of ".", "/" and "-".
					this.nfref_doc = ZenlenexXml.LimpaString(Converte.CString(value, 14));
				}
			}

			/// <summary>
			/// Produtor references only; the Manual group has no IE column.
			/// </summary>
			public string Nfref_IE
			{
				get
				{
					return this.nfref_ie;
				}
				set
				{
					this.nfref_ie = Converte.CString(value, 14);
				}
			}

			/// <summary>
			/// One field serves the Manual, Produtor and ECF groups; the active Nfref_tipo decides
			/// which of its three columns receives it.
			/// </summary>
			public string Nfref_mod
			{
				get
				{
					return this.nfref_mod;
				}
				set
				{
					this.nfref_mod = Converte.CString(value, 2);
				}
			}

			/// <summary>
			/// Shared by the Manual and Produtor groups and written with default int formatting.
			/// </summary>
			public int Nfref_serie
			{
				get
				{
					return this.nfref_serie;
				}
				set
				{
					this.nfref_serie = Converte.CInt(value);
				}
			}

			/// <summary>
			/// Shared the same way as Nfref_serie.
			/// </summary>
			public int Nfref_nNF
			{
				get
				{
					return this.nfref_nnf;
				}
				set
				{
					this.nfref_nnf = Converte.CInt(value);
				}
			}

			/// <summary>
			/// Used only by the ECF group, like Nfref_nCOO below.
			/// </summary>
			public int Nfref_nECF
			{
				get
				{
					return this.nfref_necf;
				}
				set
				{
					this.nfref_necf = Converte.CInt(value);
				}
			}

			public int Nfref_nCOO
			{
				get
				{
					return this.nfref_ncoo;
				}
				set
				{
					this.nfref_ncoo = Converte.CInt(value);
				}
			}

			/// <summary>
			/// No initializer, so it starts as TpDoc.NFe; LimparVariaveisNFRef resets it to the
			/// same value.
			/// </summary>
			private Estrutura.NFRef.TpDoc nfref_tipo;

			private string nfref_chave = string.Empty;

			/// <summary>
			/// Initial cUF of 35, matched by the reset method so reused and new instances behave
			/// alike.
			/// </summary>
			private int nfref_cuf = 35;

			private string nfref_aamm = string.Empty;

			private string nfref_doc = string.Empty;

			private string nfref_ie = string.Empty;

			private string nfref_mod = "";

			private int nfref_serie;

			private int nfref_nnf;

			private int nfref_necf;

			private int nfref_ncoo;

			/// <summary>
			/// Appends one row to the caller's table and returns nothing, so the outcome is read
			/// from RetNumero. It does not reset RetNumero on entry, so a 1 left by an earlier
			/// failure stays until TabNFRef runs again. There is no xValidar gate.
			/// </summary>
			public void GerarNFRef(DataTable xTab_Nfref)
			{
				try
				{
					// The document goes to exactly one of these for Manual and Produtor
					// references, and to neither for NFe, CTe and ECF references.
					string xCpf = string.Empty;
					string xCnpj = string.Empty;
					// Manual references always take the document as CNPJ. Produtor references
					// treat exactly 14 characters as a CNPJ and any other length as a CPF: an
					// 11-character "12345678909" lands in xCpf, and so does an empty document, as
					// "".
					if (this.Nfref_tipo == Estrutura.NFRef.TpDoc.Manual)
					{
						xCnpj = this.Nfref_doc;
					}
					else if (this.Nfref_tipo == Estrutura.NFRef.TpDoc.Produtor)
					{
						if (this.Nfref_doc.Length == 14)
						{
							xCnpj = this.Nfref_doc;
						}
						else
						{
							xCpf = this.Nfref_doc;
						}
					}
					// Each position tests Nfref_tipo, so one group receives data and the rest get
					// "". With TpDoc.ECF only the last three columns hold Nfref_mod, nECF and
					// nCOO, and the sixteen before them are empty. With TpDoc.NFe only the first
					// column is set.
					xTab_Nfref.Rows.Add(new object[]
					{
						(this.Nfref_tipo == Estrutura.NFRef.TpDoc.NFe) ? this.nfref_chave : "",
						(this.Nfref_tipo == Estrutura.NFRef.TpDoc.Manual) ? this.Nfref_cUF.ToString() : "",
						(this.Nfref_tipo == Estrutura.NFRef.TpDoc.Manual) ? this.Nfref_AAMM : "",
						(this.Nfref_tipo == Estrutura.NFRef.TpDoc.Manual) ? xCnpj : "",
						(this.Nfref_tipo == Estrutura.NFRef.TpDoc.Manual) ? this.Nfref_mod : "",
						(this.Nfref_tipo == Estrutura.NFRef.TpDoc.Manual) ? this.Nfref_serie.ToString() : "",
						(this.Nfref_tipo == Estrutura.NFRef.TpDoc.Manual) ? this.Nfref_nNF.ToString() : "",
						(this.Nfref_tipo == Estrutura.NFRef.TpDoc.Produtor) ? this.Nfref_cUF.ToString() : "",
						(this.Nfref_tipo == Estrutura.NFRef.TpDoc.Produtor) ? this.Nfref_AAMM : "",
						(this.Nfref_tipo == Estrutura.NFRef.TpDoc.Produtor) ? xCnpj : "",
						(this.Nfref_tipo == Estrutura.NFRef.TpDoc.Produtor) ? xCpf : "",
						(this.Nfref_tipo == Estrutura.NFRef.TpDoc.Produtor) ? this.Nfref_IE : "",
						(this.Nfref_tipo == Estrutura.NFRef.TpDoc.Produtor) ? this.Nfref_mod : "",
						(this.Nfref_tipo == Estrutura.NFRef.TpDoc.Produtor) ? this.Nfref_serie.ToString() : "",
						(this.Nfref_tipo == Estrutura.NFRef.TpDoc.Produtor) ? this.Nfref_nNF.ToString() : "",
						(this.Nfref_tipo == Estrutura.NFRef.TpDoc.CTe) ? this.Nfref_chave.ToString() : "",
						(this.Nfref_tipo == Estrutura.NFRef.TpDoc.ECF) ? this.Nfref_mod.ToString() : "",
						(this.Nfref_tipo == Estrutura.NFRef.TpDoc.ECF) ? this.Nfref_nECF.ToString() : "",
						(this.Nfref_tipo == Estrutura.NFRef.TpDoc.ECF) ? this.Nfref_nCOO.ToString() : ""
					});
				}
				catch (Exception exception)
				{
					// Status 1 and the exception message. GerarNFRef has no return value, so this
					// is its only failure signal.
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela NFRef. Erro:" + exception.Message;
				}
			}

			/// <summary>
			/// Puts each field back to its declared initial value by direct assignment, skipping
			/// the setters. Call it between references so shared fields such as cUF, AAMM or mod
			/// from the previous reference do not reach the next row.
			/// </summary>
			public void LimparVariaveisNFRef()
			{
				this.nfref_tipo = Estrutura.NFRef.TpDoc.NFe;
				this.nfref_chave = string.Empty;
				this.nfref_cuf = 35;
				this.nfref_aamm = string.Empty;
				this.nfref_doc = string.Empty;
				this.nfref_ie = string.Empty;
				this.nfref_mod = "";
				this.nfref_serie = 0;
				this.nfref_nnf = 0;
				this.nfref_necf = 0;
				this.nfref_ncoo = 0;
			}

			/// <summary>
			/// Reference kinds. The first member, NFe, is also the default of an unset Nfref_tipo.
			/// </summary>
			public enum TpDoc
			{
				NFe,
				CTe,
				ECF,
				Manual,
				Produtor
			}
		}

		/// <summary>
		/// Issuer section, one row. Most text setters apply CString, clean and validate, and
		/// GerarEmit checks xValida before building a fresh tabEmit table.
		/// </summary>
		public class Emit : Estrutura
		{
			public Emit()
			{
			}

			/// <summary>
			/// This section's own validator, used by the required-field setters and read by
			/// GerarEmit.
			/// </summary>
			private Valida xValida = new Valida();

			/// <summary>
			/// 19 string columns matched by position in GerarEmit. Its failure message puts a line
			/// break before the exception text instead of "Erro:".
			/// </summary>
			public DataTable TabEmit()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tabEmit"
					};
					dataTable.Columns.Add("emit_cnpj", typeof(string));
					dataTable.Columns.Add("emit_xnome", typeof(string));
					dataTable.Columns.Add("emit_xfant", typeof(string));
					dataTable.Columns.Add("emit_xlgr", typeof(string));
					dataTable.Columns.Add("emit_nro", typeof(string));
					dataTable.Columns.Add("emit_xcpl", typeof(string));
					dataTable.Columns.Add("emit_xbairro", typeof(string));
					dataTable.Columns.Add("emit_cmun", typeof(string));
					dataTable.Columns.Add("emit_xmun", typeof(string));
					dataTable.Columns.Add("emit_uf", typeof(string));
					dataTable.Columns.Add("emit_cep", typeof(string));
					dataTable.Columns.Add("emit_cpais", typeof(string));
					dataTable.Columns.Add("emit_xpais", typeof(string));
					dataTable.Columns.Add("emit_fone", typeof(string));
					dataTable.Columns.Add("emit_ie", typeof(string));
					dataTable.Columns.Add("emit_iest", typeof(string));
					dataTable.Columns.Add("emit_im", typeof(string));
					dataTable.Columns.Add("emit_cnae", typeof(string));
					dataTable.Columns.Add("emit_crt", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela Emit. \r\n" + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// Punctuation is removed in the setter, and the getter applies CString with 14 and
			/// LimpaString again when the row is built.
			/// </summary>
			public string Emit_CNPJ
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.emit_cnpj, 14));
				}
				set
				{
					// Removes ".", "/" and "-" after a CString pass with 30, so a formatted value
					// such as "12.345.678/0001-90" is down to 14 characters before the next step.
					value = Converte.CString(value, 30).Replace(".", "").Replace("/", "").Replace("-", "");
					// Validated with the label "CNPJ - Tag Emitente" after cleaning, so the
					// validator sees the stripped text.
					this.emit_cnpj = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 14)), "CNPJ - Tag Emitente");
				}
			}

			/// <summary>
			/// CString with 60, clean, validate; the getter repeats the CString and clean.
			/// </summary>
			public string Emit_xNome
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.emit_xnome, 60));
				}
				set
				{
					this.emit_xnome = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Razão Social - Tag Emitente");
				}
			}

			/// <summary>
			/// Optional: cleaned but not validated.
			/// </summary>
			public string Emit_xFant
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.emit_xfant, 60));
				}
				set
				{
					this.emit_xfant = ZenlenexXml.LimpaString(Converte.CString(value, 60));
				}
			}

			public string Emit_xLgr
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.emit_xlgr, 60));
				}
				set
				{
					this.emit_xlgr = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Endereço - Tag Emitente");
				}
			}

			public string Emit_nro
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.emit_nro, 60));
				}
				set
				{
					this.emit_nro = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Endereço Numero - Tag Emitente");
				}
			}

			public string Emit_xCpl
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.emit_xcpl, 60));
				}
				set
				{
					this.emit_xcpl = ZenlenexXml.LimpaString(Converte.CString(value, 60));
				}
			}

			public string Emit_xBairro
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.emit_xbairro, 60));
				}
				set
				{
					this.emit_xbairro = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Bairro - Tag Emitente");
				}
			}

			/// <summary>
			/// Validated int. GerarEmit pads it to seven digits, so 1234 becomes "0001234".
			/// </summary>
			public int Emit_cMun
			{
				get
				{
					return this.emit_cmun;
				}
				set
				{
					this.emit_cmun = this.xValida.CValidaInt(Converte.CInt(value), "Cod.Municipio - Tag Emitente");
				}
			}

			public string Emit_xMun
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.emit_xmun, 60));
				}
				set
				{
					this.emit_xmun = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Municipio - Tag Emitente");
				}
			}

			/// <summary>
			/// Passed through CString with 2 and validated; written as text.
			/// </summary>
			public string Emit_UF
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.emit_uf, 2));
				}
				set
				{
					this.emit_uf = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 2)), "UF - Tag Emitente");
				}
			}

			/// <summary>
			/// Validated int. GerarEmit pads it to eight digits, so 1234567 becomes "01234567".
			/// </summary>
			public int Emit_CEP
			{
				get
				{
					return this.emit_cep;
				}
				set
				{
					this.emit_cep = this.xValida.CValidaInt(Converte.CInt(value), "Cep - Tag Emitente");
				}
			}

			/// <summary>
			/// Validated. Starts at 1058 and reaches emit_cpais as an int without padding, stored
			/// as text by the string column.
			/// </summary>
			public int Emit_cPais
			{
				get
				{
					return this.emit_cpais;
				}
				set
				{
					this.emit_cpais = this.xValida.CValidaInt(Converte.CInt(value), "Cod.Pais - Tag Emitente");
				}
			}

			/// <summary>
			/// Validated after CString with 60, but not passed through LimpaString, unlike the
			/// other text fields of this class. Starts as "Brasil".
			/// </summary>
			public string Emit_xPais
			{
				get
				{
					return Converte.CString(this.emit_xpais, 60);
				}
				set
				{
					this.emit_xpais = this.xValida.CValidaString(Converte.CString(value, 60), "Nome Pais - Tag Emitente");
				}
			}

			/// <summary>
			/// The setter only strips characters. The getter applies Converte.CString with 14 when
			/// the row is built, so the field itself may hold longer text.
			/// </summary>
			public string Emit_fone
			{
				get
				{
					return Converte.CString(this.emit_fone, 14);
				}
				set
				{
					// Removal order: "(", ")", "xx", spaces, "Ramal:", "-". For example "(11)
					// 5555-1234" becomes "1155551234". Other characters, letters included, are
					// kept.
					this.emit_fone = Converte.CString(value).Replace("(", "").Replace(")", "").Replace("xx", "").Replace(" ", "").Replace("Ramal:", "").Replace("-", "");
				}
			}

			/// <summary>
			/// Reading this property while the field is empty stores "ISENTO" in the field before
			/// returning it. The first read therefore changes state, and that value stays until the
			/// setter is called again.
			/// </summary>
			public string Emit_IE
			{
				get
				{
					if (string.IsNullOrEmpty(this.emit_ie))
					{
						this.emit_ie = "ISENTO";
					}
					return ZenlenexXml.LimpaString(this.emit_ie);
				}
				set
				{
					// An input that the CString call with 15 turns into null or empty clears the
					// field, which makes the next read return "ISENTO".
					if (string.IsNullOrEmpty(Converte.CString(value, 15)))
					{
						this.emit_ie = string.Empty;
						return;
					}
					this.emit_ie = ZenlenexXml.LimpaString(Converte.CString(value, 15));
				}
			}

			/// <summary>
			/// Optional; passed through CString with 14 and cleaned on both sides.
			/// </summary>
			public string Emit_IEST
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.emit_iest, 14));
				}
				set
				{
					this.emit_iest = ZenlenexXml.LimpaString(Converte.CString(value, 14));
				}
			}

			public string Emit_IM
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.emit_im, 15));
				}
				set
				{
					this.emit_im = ZenlenexXml.LimpaString(Converte.CString(value, 15));
				}
			}

			public string Emit_CNAE
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.emit_cnae, 7));
				}
				set
				{
					this.emit_cnae = ZenlenexXml.LimpaString(Converte.CString(value, 7));
				}
			}

			/// <summary>
			/// Stored without validation. Starts at 1 and is written as an int into the string
			/// column emit_crt.
			/// </summary>
			public int Emit_CRT
			{
				get
				{
					return this.emit_crt;
				}
				set
				{
					this.emit_crt = Converte.CInt(value);
				}
			}

			/// <summary>
			/// Initial values. The country fields default to 1058 and "Brasil", CRT to 1, and the
			/// rest to empty or zero.
			/// </summary>
			private string emit_cnpj = string.Empty;

			private string emit_xnome = string.Empty;

			private string emit_xfant = string.Empty;

			private string emit_xlgr = string.Empty;

			private string emit_nro = string.Empty;

			private string emit_xcpl = string.Empty;

			private string emit_xbairro = string.Empty;

			private int emit_cmun;

			private string emit_xmun = string.Empty;

			private string emit_uf = string.Empty;

			private int emit_cep;

			private int emit_cpais = 1058;

			private string emit_xpais = "Brasil";

			private string emit_fone = string.Empty;

			private string emit_ie = string.Empty;

			private string emit_iest = string.Empty;

			private string emit_im = string.Empty;

			private string emit_cnae = string.Empty;

			private int emit_crt = 1;

			/// <summary>
			/// Builds the single-row tabEmit table. The validator gate runs first when xValidar is
			/// true. RetNumero is cleared only afterwards, inside TabEmit, so a 1 from an earlier
			/// call does not stop this one. Returns null on any failure.
			/// </summary>
			public DataTable GerarEmit(bool xValidar = true)
			{
				// Copies the validator's status and message and returns before any table is
				// created.
				if (xValidar && this.xValida.RetNumero == 1)
				{
					this.RetNumero = 1;
					this.RetTexto = this.xValida.RetTexto;
					return null;
				}
				try
				{
					// Also resets RetNumero and RetTexto; a failure there returns null through the
					// test below.
					DataTable dataTable = this.TabEmit();
					if (this.RetNumero == 1)
					{
						return null;
					}
					// Positional values for the 19 columns. cMun and CEP are zero-padded to 7 and
					// 8 digits; cPais and CRT go in as ints. Text values pass through their
					// getters, so Emit_IE yields "ISENTO" here when no IE was set.
					dataTable.Rows.Add(new object[]
					{
						this.Emit_CNPJ,
						this.Emit_xNome,
						this.Emit_xFant,
						this.Emit_xLgr,
						this.Emit_nro,
						this.Emit_xCpl,
						this.Emit_xBairro,
						this.Emit_cMun.ToString("0000000"),
						this.Emit_xMun,
						this.Emit_UF,
						this.Emit_CEP.ToString("00000000"),
						this.Emit_cPais,
						this.Emit_xPais,
						this.Emit_fone,
						this.Emit_IE,
						this.Emit_IEST,
						this.Emit_IM,
						this.Emit_CNAE,
						this.Emit_CRT
					});
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela Emit. Erro: " + exception.Message;
					return null;
				}
			}
		}

		/// <summary>
		/// Recipient section, one optional row, governed by Dest_habilitar. Document fields are
		/// cleaned but not validated. Name, address, location, indIEDest and country fields are
		/// validated.
		/// </summary>
		public class Dest : Estrutura
		{
			public Dest()
			{
			}

			private Valida xValida = new Valida();

			/// <summary>
			/// 20 string columns matched by position in GerarDest.
			/// </summary>
			public DataTable TabDest()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tabDest"
					};
					dataTable.Columns.Add("dest_cnpj", typeof(string));
					dataTable.Columns.Add("dest_cpf", typeof(string));
					dataTable.Columns.Add("dest_idestrangeiro", typeof(string));
					dataTable.Columns.Add("dest_xnome", typeof(string));
					dataTable.Columns.Add("dest_xlgr", typeof(string));
					dataTable.Columns.Add("dest_nro", typeof(string));
					dataTable.Columns.Add("dest_xcpl", typeof(string));
					dataTable.Columns.Add("dest_xbairro", typeof(string));
					dataTable.Columns.Add("dest_cmun", typeof(string));
					dataTable.Columns.Add("dest_xmun", typeof(string));
					dataTable.Columns.Add("dest_uf", typeof(string));
					dataTable.Columns.Add("dest_cep", typeof(string));
					dataTable.Columns.Add("dest_cpais", typeof(string));
					dataTable.Columns.Add("dest_xpais", typeof(string));
					dataTable.Columns.Add("dest_fone", typeof(string));
					dataTable.Columns.Add("dest_indiedest", typeof(string));
					dataTable.Columns.Add("dest_ie", typeof(string));
					dataTable.Columns.Add("dest_isuf", typeof(string));
					dataTable.Columns.Add("dest_im", typeof(string));
					dataTable.Columns.Add("dest_email", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela Dest. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// Same punctuation stripping as Emit_CNPJ but without validation, so an empty value is
			/// accepted.
			/// </summary>
			public string Dest_CNPJ
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.dest_cnpj, 14));
				}
				set
				{
					value = Converte.CString(value, 30).Replace(".", "").Replace("/", "").Replace("-", "");
					this.dest_cnpj = ZenlenexXml.LimpaString(Converte.CString(value, 14));
				}
			}

			/// <summary>
			/// Stripped like the CNPJ, then passed through CString with 11.
			/// </summary>
			public string Dest_CPF
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.dest_cpf, 11));
				}
				set
				{
					value = Converte.CString(value, 30).Replace(".", "").Replace("/", "").Replace("-", "");
					this.dest_cpf = ZenlenexXml.LimpaString(Converte.CString(value, 11));
				}
			}

			/// <summary>
			/// Stripped of ".", "/" and "-" like the other documents, then passed through CString
			/// with 20.
			/// </summary>
			public string Dest_idEstrangeiro
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.dest_idestrangeiro, 20));
				}
				set
				{
					value = Converte.CString(value, 30).Replace(".", "").Replace("/", "").Replace("-", "");
					this.dest_idestrangeiro = ZenlenexXml.LimpaString(Converte.CString(value, 20));
				}
			}

			/// <summary>
			/// Required field: CString with 60, cleaned, and validated with the label "Razão Social
			/// - Tag Destinatario".
			/// </summary>
			public string Dest_xNome
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.dest_xnome, 60));
				}
				set
				{
					this.dest_xnome = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Razão Social - Tag Destinatario");
				}
			}

			public string Dest_xLgr
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.dest_xlgr, 60));
				}
				set
				{
					this.dest_xlgr = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Endereço - Tag Destinatario");
				}
			}

			public string Dest_nro
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.dest_nro, 60));
				}
				set
				{
					this.dest_nro = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Endereço Número - Tag Destinatario");
				}
			}

			public string Dest_xCpl
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.dest_xcpl, 60));
				}
				set
				{
					this.dest_xcpl = ZenlenexXml.LimpaString(Converte.CString(value, 60));
				}
			}

			public string Dest_xBairro
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.dest_xbairro, 60));
				}
				set
				{
					this.dest_xbairro = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Bairro - Tag Destinatario");
				}
			}

			public int Dest_cMun
			{
				get
				{
					return this.dest_cmun;
				}
				set
				{
					this.dest_cmun = this.xValida.CValidaInt(Converte.CInt(value), "Cod.Municipio - Tag Destinatario");
				}
			}

			public string Dest_xMun
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.dest_xmun, 60));
				}
				set
				{
					this.dest_xmun = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Nome Municipio - Tag Destinatario");
				}
			}

			public string Dest_UF
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.dest_uf, 2));
				}
				set
				{
					this.dest_uf = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 2)), "UF - Tag Destinatario");
				}
			}

			/// <summary>
			/// Not validated, unlike Emit_CEP. GerarDest pads it to eight digits, so 0 becomes
			/// "00000000".
			/// </summary>
			public int Dest_CEP
			{
				get
				{
					return this.dest_cep;
				}
				set
				{
					this.dest_cep = Converte.CInt(value);
				}
			}

			public int Dest_cPais
			{
				get
				{
					return this.dest_cpais;
				}
				set
				{
					this.dest_cpais = this.xValida.CValidaInt(Converte.CInt(value), "Cod.Pais - Destinatario");
				}
			}

			public string Dest_xPais
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.dest_xpais, 60));
				}
				set
				{
					this.dest_xpais = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Nome Pais - Tag Destinatario");
				}
			}

			/// <summary>
			/// Same character stripping as Emit_fone, with the 14 passed to CString only on read.
			/// </summary>
			public string Dest_fone
			{
				get
				{
					return Converte.CString(this.dest_fone, 14);
				}
				set
				{
					this.dest_fone = Converte.CString(value).Replace("(", "").Replace(")", "").Replace("xx", "").Replace(" ", "").Replace("Ramal:", "").Replace("-", "");
				}
			}

			/// <summary>
			/// Validated int, written without padding.
			/// </summary>
			public int Dest_indIEDest
			{
				get
				{
					return this.dest_indiedest;
				}
				set
				{
					this.dest_indiedest = this.xValida.CValidaInt(Converte.CInt(value), "Indicador IE - Tag Destinatario");
				}
			}

			/// <summary>
			/// Unlike Emit_IE, the getter does not substitute "ISENTO" for an empty value, so an
			/// empty IE stays empty in dest_ie.
			/// </summary>
			public string Dest_IE
			{
				get
				{
					return ZenlenexXml.LimpaString(this.dest_ie);
				}
				set
				{
					// Null or empty input after CString with 15 clears the field instead of
					// storing a cleaned form.
					if (string.IsNullOrEmpty(Converte.CString(value, 15)))
					{
						this.dest_ie = string.Empty;
						return;
					}
					this.dest_ie = ZenlenexXml.LimpaString(Converte.CString(value, 15));
				}
			}

			public string Dest_ISUF
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.dest_isuf, 9));
				}
				set
				{
					this.dest_isuf = ZenlenexXml.LimpaString(Converte.CString(value, 9));
				}
			}

			public string Dest_IM
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.dest_im, 15));
				}
				set
				{
					this.dest_im = ZenlenexXml.LimpaString(Converte.CString(value, 15));
				}
			}

			public string Dest_email
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.dest_email, 60));
				}
				set
				{
					this.dest_email = ZenlenexXml.LimpaString(Converte.CString(value, 60));
				}
			}

			/// <summary>
			/// Starts false, so GerarDest returns a table without rows until the caller sets it to
			/// true.
			/// </summary>
			public bool Dest_habilitar
			{
				get
				{
					return this.dest_habilitar;
				}
				set
				{
					this.dest_habilitar = value;
				}
			}

			private string dest_cnpj = string.Empty;

			private string dest_cpf = string.Empty;

			private string dest_idestrangeiro = string.Empty;

			private string dest_xnome = string.Empty;

			private string dest_xlgr = string.Empty;

			private string dest_nro = string.Empty;

			private string dest_xcpl = string.Empty;

			private string dest_xbairro = string.Empty;

			private int dest_cmun;

			private string dest_xmun = string.Empty;

			private string dest_uf = string.Empty;

			private int dest_cep;

			/// <summary>
			/// Country defaults are 1058 and "BRASIL", the name in upper case, unlike the issuer's
			/// "Brasil".
			/// </summary>
			private int dest_cpais = 1058;

			private string dest_xpais = "BRASIL";

			private string dest_fone = string.Empty;

			private int dest_indiedest;

			private string dest_ie = string.Empty;

			private string dest_isuf = string.Empty;

			private string dest_im = string.Empty;

			private string dest_email = string.Empty;

			private bool dest_habilitar;

			/// <summary>
			/// Builds tabDest, then adds a row only when Dest_habilitar is true. The validator gate
			/// sits after the habilitar test, so a validator failure blocks the result only for an
			/// enabled recipient. cMun, cPais and indIEDest are written as ints without padding;
			/// CEP is padded to eight digits.
			/// </summary>
			public DataTable GerarDest(bool xValidar = true)
			{
				try
				{
					// Resets status; a failed schema build returns null here, before the habilitar
					// test.
					DataTable dataTable = this.TabDest();
					if (this.RetNumero == 1)
					{
						return null;
					}
					// A disabled recipient yields the schema with no rows rather than null, so
					// callers can tell an absent recipient from a failure.
					if (!this.Dest_habilitar)
					{
						return dataTable;
					}
					// Checked only for enabled recipients.
					if (xValidar && this.xValida.RetNumero == 1)
					{
						this.RetNumero = 1;
						this.RetTexto = this.xValida.RetTexto;
						return null;
					}
					// 20 values in column order. Text values pass through their getters' CString
					// and LimpaString calls.
					dataTable.Rows.Add(new object[]
					{
						this.Dest_CNPJ,
						this.Dest_CPF,
						this.Dest_idEstrangeiro,
						this.Dest_xNome,
						this.Dest_xLgr,
						this.Dest_nro,
						this.Dest_xCpl,
						this.Dest_xBairro,
						this.Dest_cMun,
						this.Dest_xMun,
						this.Dest_UF,
						this.Dest_CEP.ToString("00000000"),
						this.Dest_cPais,
						this.Dest_xPais,
						this.Dest_fone,
						this.Dest_indIEDest,
						this.Dest_IE,
						this.Dest_ISUF,
						this.Dest_IM,
						this.Dest_email
					});
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela Dest. Erro: " + exception.Message;
					return null;
				}
			}
		}

		/// <summary>
		/// List of CNPJ or CPF entries, several per note. The caller makes one table with
		/// TabAutXml. For each document it sets Aut_doc, calls GerarAutXml and then
		/// LimparVariaveisAutXml.
		/// </summary>
		public class AutXml : Estrutura
		{
			public AutXml()
			{
			}

			private Valida xValida = new Valida();

			/// <summary>
			/// Two string columns, cnpj then cpf; each row fills one of them.
			/// </summary>
			public DataTable TabAutXml()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tabAutXml"
					};
					dataTable.Columns.Add("aut_cnpj", typeof(string));
					dataTable.Columns.Add("aut_cpf", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela AutXml. \r\n" + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// Punctuation is stripped, then the value goes through CString with 14, is cleaned,
			/// and is validated with "CNPJ/CPF - Tag AutXml". The length of the result later picks
			/// the column.
			/// </summary>
			public string Aut_doc
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.aut_doc, 14));
				}
				set
				{
					value = Converte.CString(value, 30).Replace(".", "").Replace("/", "").Replace("-", "");
					this.aut_doc = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 14)), "CNPJ/CPF - Tag AutXml");
				}
			}

			private string aut_doc = string.Empty;

			/// <summary>
			/// Appends one row to the caller's table and returns that same table, or null after a
			/// validator failure or exception. RetNumero is not reset here.
			/// </summary>
			public DataTable GerarAutXml(DataTable xTabAutXml, bool xValidar = true)
			{
				if (xValidar && this.xValida.RetNumero == 1)
				{
					this.RetNumero = 1;
					this.RetTexto = this.xValida.RetTexto;
					return null;
				}
				try
				{
					// For each row, one of these stays empty.
					string xCpf = string.Empty;
					string xCnpj = string.Empty;
					// A 14-character document goes to the CNPJ column and anything shorter to the
					// CPF column. The row below is ordered cnpj, cpf, so xCnpj comes first.
					if (this.Aut_doc.Length == 14)
					{
						xCnpj = this.Aut_doc;
					}
					else
					{
						xCpf = this.Aut_doc;
					}
					// This method does not clear RetNumero, so a 1 left by an earlier failed call
					// also ends this one with null and no row, until TabAutXml resets it.
					if (this.RetNumero == 1)
					{
						return null;
					}
					// The row goes into the caller's table in place, and the return value is that
					// same reference.
					xTabAutXml.Rows.Add(new object[]
					{
						xCnpj,
						xCpf
					});
					return xTabAutXml;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela AutXml. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// Uses the Aut_doc setter instead of the field, so the empty string goes through the
			/// stripping calls and xValida.CValidaString like any assigned value.
			/// </summary>
			public void LimparVariaveisAutXml()
			{
				this.Aut_doc = string.Empty;
			}
		}

		/// <summary>
		/// Product items, one row per item. The caller creates the table with TabDet; for each item
		/// it sets properties, calls GerarDet and then LimparVariaveisDet. Three boolean flags (II,
		/// ISSQN, ImpDevol) decide whether their value columns are filled or left as empty strings.
		/// </summary>
		public class Det : Estrutura
		{
			public Det()
			{
			}

			private Valida xValida = new Valida();

			/// <summary>
			/// Schema of 150 columns: det_idprod as Guid, the three habilitar flags as bool, and
			/// the other 146 as strings. GerarDet fills them by position, so a column change here
			/// needs the matching value at the same index there.
			/// </summary>
			public DataTable TabDet()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tabDet"
					};
					// Guid column. The DI and DetExport tables have a Guid column of the same
					// type, so callers can match rows only by giving them equal values.
					dataTable.Columns.Add("det_idprod", typeof(Guid));
					dataTable.Columns.Add("det_nitem", typeof(string));
					dataTable.Columns.Add("det_cprod", typeof(string));
					dataTable.Columns.Add("det_cean", typeof(string));
					dataTable.Columns.Add("det_xprod", typeof(string));
					dataTable.Columns.Add("det_ncm", typeof(string));
					dataTable.Columns.Add("det_cest", typeof(string));
					dataTable.Columns.Add("det_indescala", typeof(string));
					dataTable.Columns.Add("det_cnpjfab", typeof(string));
					dataTable.Columns.Add("det_cbenef", typeof(string));
					dataTable.Columns.Add("det_nve", typeof(string));
					dataTable.Columns.Add("det_extipi", typeof(string));
					dataTable.Columns.Add("det_cfop", typeof(string));
					dataTable.Columns.Add("det_ucom", typeof(string));
					dataTable.Columns.Add("det_qcom", typeof(string));
					dataTable.Columns.Add("det_vuncom", typeof(string));
					dataTable.Columns.Add("det_vprod", typeof(string));
					dataTable.Columns.Add("det_ceantrib", typeof(string));
					dataTable.Columns.Add("det_utrib", typeof(string));
					dataTable.Columns.Add("det_qtrib", typeof(string));
					dataTable.Columns.Add("det_vuntrib", typeof(string));
					dataTable.Columns.Add("det_vfrete", typeof(string));
					dataTable.Columns.Add("det_vseg", typeof(string));
					dataTable.Columns.Add("det_vdesc", typeof(string));
					dataTable.Columns.Add("det_voutro", typeof(string));
					dataTable.Columns.Add("det_indtot", typeof(string));
					dataTable.Columns.Add("det_xped", typeof(string));
					dataTable.Columns.Add("det_nitemped", typeof(string));
					dataTable.Columns.Add("det_nfci", typeof(string));
					dataTable.Columns.Add("det_vtottrib", typeof(string));
					dataTable.Columns.Add("det_infadprod", typeof(string));
					dataTable.Columns.Add("det_comb_cprodanp", typeof(string));
					dataTable.Columns.Add("det_comb_descanp", typeof(string));
					dataTable.Columns.Add("det_comb_pglp", typeof(string));
					dataTable.Columns.Add("det_comb_pgnn", typeof(string));
					dataTable.Columns.Add("det_comb_pgni", typeof(string));
					dataTable.Columns.Add("det_comb_vpart", typeof(string));
					dataTable.Columns.Add("det_comb_codif", typeof(string));
					dataTable.Columns.Add("det_comb_qtemp", typeof(string));
					dataTable.Columns.Add("det_comb_ufcons", typeof(string));
					dataTable.Columns.Add("det_comb_qbcprod", typeof(string));
					dataTable.Columns.Add("det_comb_valiqprod", typeof(string));
					dataTable.Columns.Add("det_comb_vcide", typeof(string));
					dataTable.Columns.Add("det_orig", typeof(string));
					dataTable.Columns.Add("det_cst", typeof(string));
					dataTable.Columns.Add("det_modbc", typeof(string));
					dataTable.Columns.Add("det_vbc", typeof(string));
					dataTable.Columns.Add("det_predbc", typeof(string));
					dataTable.Columns.Add("det_picms", typeof(string));
					dataTable.Columns.Add("det_vicms", typeof(string));
					dataTable.Columns.Add("det_motdesicms", typeof(string));
					dataTable.Columns.Add("det_vicmsdeson", typeof(string));
					dataTable.Columns.Add("det_vicmsop", typeof(string));
					dataTable.Columns.Add("det_pdif", typeof(string));
					dataTable.Columns.Add("det_vicmsdif", typeof(string));
					dataTable.Columns.Add("det_modbcst", typeof(string));
					dataTable.Columns.Add("det_pmvast", typeof(string));
					dataTable.Columns.Add("det_predbcst", typeof(string));
					dataTable.Columns.Add("det_vbcst", typeof(string));
					dataTable.Columns.Add("det_picmsst", typeof(string));
					dataTable.Columns.Add("det_vicmsst", typeof(string));
					dataTable.Columns.Add("det_ufst", typeof(string));
					dataTable.Columns.Add("det_pbcop", typeof(string));
					dataTable.Columns.Add("det_vbcstret", typeof(string));
					dataTable.Columns.Add("det_vicmsstret", typeof(string));
					dataTable.Columns.Add("det_vbcstdest", typeof(string));
					dataTable.Columns.Add("det_vicmsstdest", typeof(string));
					dataTable.Columns.Add("det_pcredsn", typeof(string));
					dataTable.Columns.Add("det_vcredicmssn", typeof(string));
					dataTable.Columns.Add("det_vbcfcp", typeof(string));
					dataTable.Columns.Add("det_pfcp", typeof(string));
					dataTable.Columns.Add("det_vfcp", typeof(string));
					dataTable.Columns.Add("det_vbcfcpst", typeof(string));
					dataTable.Columns.Add("det_pfcpst", typeof(string));
					dataTable.Columns.Add("det_vfcpst", typeof(string));
					dataTable.Columns.Add("det_pst", typeof(string));
					dataTable.Columns.Add("det_vbcfcpstret", typeof(string));
					dataTable.Columns.Add("det_pfcpstret", typeof(string));
					dataTable.Columns.Add("det_vfcpstret", typeof(string));
					dataTable.Columns.Add("det_vicmssubstituto", typeof(string));
					dataTable.Columns.Add("det_predbcefet", typeof(string));
					dataTable.Columns.Add("det_vbcefet", typeof(string));
					dataTable.Columns.Add("det_picmsefet", typeof(string));
					dataTable.Columns.Add("det_vicmsefet", typeof(string));
					dataTable.Columns.Add("det_vbcufdest", typeof(string));
					dataTable.Columns.Add("det_pfcpufdest", typeof(string));
					dataTable.Columns.Add("det_picmsufdest", typeof(string));
					dataTable.Columns.Add("det_picmsinter", typeof(string));
					dataTable.Columns.Add("det_picmsinterpart", typeof(string));
					dataTable.Columns.Add("det_vfcpufdest", typeof(string));
					dataTable.Columns.Add("det_vicmsufdest", typeof(string));
					dataTable.Columns.Add("det_vicmsufremet", typeof(string));
					dataTable.Columns.Add("det_vbcfcpufdest", typeof(string));
					dataTable.Columns.Add("det_ipi_cnpjprod", typeof(string));
					dataTable.Columns.Add("det_ipi_cselo", typeof(string));
					dataTable.Columns.Add("det_ipi_qselo", typeof(string));
					dataTable.Columns.Add("det_ipi_cenq", typeof(string));
					dataTable.Columns.Add("det_ipi_cst", typeof(string));
					dataTable.Columns.Add("det_ipi_vbc", typeof(string));
					dataTable.Columns.Add("det_ipi_pipi", typeof(string));
					dataTable.Columns.Add("det_ipi_qunid", typeof(string));
					dataTable.Columns.Add("det_ipi_vunid", typeof(string));
					dataTable.Columns.Add("det_ipi_vipi", typeof(string));
					// Bool flag columns such as this one precede the group they govern. The
					// group's values are "" when the flag is false.
					dataTable.Columns.Add("det_ii_habilitar", typeof(bool));
					dataTable.Columns.Add("det_ii_vbc", typeof(string));
					dataTable.Columns.Add("det_ii_vdespadu", typeof(string));
					dataTable.Columns.Add("det_ii_vii", typeof(string));
					dataTable.Columns.Add("det_ii_viof", typeof(string));
					dataTable.Columns.Add("det_pis_cst", typeof(string));
					dataTable.Columns.Add("det_pis_vbc", typeof(string));
					dataTable.Columns.Add("det_pis_ppis", typeof(string));
					dataTable.Columns.Add("det_pis_vpis", typeof(string));
					dataTable.Columns.Add("det_pis_qbcprod", typeof(string));
					dataTable.Columns.Add("det_pis_valiqprod", typeof(string));
					dataTable.Columns.Add("det_pisst_vbc", typeof(string));
					dataTable.Columns.Add("det_pisst_ppis", typeof(string));
					dataTable.Columns.Add("det_pisst_vpis", typeof(string));
					dataTable.Columns.Add("det_pisst_qbcprod", typeof(string));
					dataTable.Columns.Add("det_pisst_valiqprod", typeof(string));
					dataTable.Columns.Add("det_cofins_cst", typeof(string));
					dataTable.Columns.Add("det_cofins_vbc", typeof(string));
					dataTable.Columns.Add("det_cofins_pcofins", typeof(string));
					dataTable.Columns.Add("det_cofins_vcofins", typeof(string));
					dataTable.Columns.Add("det_cofins_qbcprod", typeof(string));
					dataTable.Columns.Add("det_cofins_valiqprod", typeof(string));
					dataTable.Columns.Add("det_cofinsst_vbc", typeof(string));
					dataTable.Columns.Add("det_cofinsst_pcofins", typeof(string));
					dataTable.Columns.Add("det_cofinsst_vcofins", typeof(string));
					dataTable.Columns.Add("det_cofinsst_qbcprod", typeof(string));
					dataTable.Columns.Add("det_cofinsst_valiqprod", typeof(string));
					dataTable.Columns.Add("det_issqn_habilitar", typeof(bool));
					dataTable.Columns.Add("det_issqn_vbc", typeof(string));
					dataTable.Columns.Add("det_issqn_valiq", typeof(string));
					dataTable.Columns.Add("det_issqn_vissqn", typeof(string));
					dataTable.Columns.Add("det_issqn_cmunfg", typeof(string));
					dataTable.Columns.Add("det_issqn_clistserv", typeof(string));
					dataTable.Columns.Add("det_issqn_vdeducao", typeof(string));
					dataTable.Columns.Add("det_issqn_voutro", typeof(string));
					dataTable.Columns.Add("det_issqn_vdescincond", typeof(string));
					dataTable.Columns.Add("det_issqn_vdesccond", typeof(string));
					dataTable.Columns.Add("det_issqn_vissret", typeof(string));
					dataTable.Columns.Add("det_issqn_indiss", typeof(string));
					dataTable.Columns.Add("det_issqn_cservico", typeof(string));
					dataTable.Columns.Add("det_issqn_cmun", typeof(string));
					dataTable.Columns.Add("det_issqn_cpais", typeof(string));
					dataTable.Columns.Add("det_issqn_nprocesso", typeof(string));
					dataTable.Columns.Add("det_issqn_indincentivo", typeof(string));
					dataTable.Columns.Add("det_impdevol_habilitar", typeof(bool));
					dataTable.Columns.Add("det_impdevol_pdevol", typeof(string));
					dataTable.Columns.Add("det_impdevol_vipidevol", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela Det. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// Converte.CGuidEmpty is applied on set; the getter returns the field as stored.
			/// </summary>
			public Guid Det_idProd
			{
				get
				{
					return this.detid_prod;
				}
				set
				{
					this.detid_prod = Converte.CGuidEmpty(value);
				}
			}

			/// <summary>
			/// Validated item number, written as an int into the string column det_nitem.
			/// </summary>
			public int Det_nItem
			{
				get
				{
					return this.det_nitem;
				}
				set
				{
					this.det_nitem = this.xValida.CValidaInt(Converte.CInt(value), "Número Sequencia - Tag Det");
				}
			}

			/// <summary>
			/// Required: CString with 60, cleaned and validated.
			/// </summary>
			public string Det_cProd
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.det_cprod, 60));
				}
				set
				{
					this.det_cprod = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 60)), "Cod.Produto - Tag Det");
				}
			}

			/// <summary>
			/// Optional; CString with 13 and cleaned on both sides.
			/// </summary>
			public string Det_cEAN
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.det_cean, 13));
				}
				set
				{
					this.det_cean = ZenlenexXml.LimpaString(Converte.CString(value, 13));
				}
			}

			/// <summary>
			/// Required; CString with 120, cleaned and validated.
			/// </summary>
			public string Det_xProd
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.det_xprod, 120));
				}
				set
				{
					this.det_xprod = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 120)), "Descrição do Produto - Tag Det");
				}
			}

			/// <summary>
			/// Required; CString with 8, cleaned and validated.
			/// </summary>
			public string Det_NCM
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.det_ncm, 8));
				}
				set
				{
					this.det_ncm = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 8)), "NCM - Tag Det");
				}
			}

			public string Det_CEST
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.det_cest, 7));
				}
				set
				{
					this.det_cest = ZenlenexXml.LimpaString(Converte.CString(value, 7));
				}
			}

			public string Det_indEscala
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.det_indescala, 1));
				}
				set
				{
					this.det_indescala = ZenlenexXml.LimpaString(Converte.CString(value, 1));
				}
			}

			public string Det_CNPJFab
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.det_cnpjfab, 14));
				}
				set
				{
					this.det_cnpjfab = ZenlenexXml.LimpaString(Converte.CString(value, 14));
				}
			}

			public string Det_cBenef
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.det_cbenef, 10));
				}
				set
				{
					this.det_cbenef = ZenlenexXml.LimpaString(Converte.CString(value, 10));
				}
			}

			public string Det_NVE
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.det_nve, 6));
				}
				set
				{
					this.det_nve = ZenlenexXml.LimpaString(Converte.CString(value, 6));
				}
			}

			public string Det_EXTIPI
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.det_extipi, 3));
				}
				set
				{
					this.det_extipi = ZenlenexXml.LimpaString(Converte.CString(value, 3));
				}
			}

			/// <summary>
			/// Validated on set; the getter runs Converte.CInt again on the stored int.
			/// </summary>
			public int Det_CFOP
			{
				get
				{
					return Converte.CInt(this.det_cfop);
				}
				set
				{
					this.det_cfop = this.xValida.CValidaInt(Converte.CInt(value), "CFOP - Tag Det");
				}
			}

			public string Det_uCom
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.det_ucom, 6));
				}
				set
				{
					this.det_ucom = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 6)), "UCom - Tag Det");
				}
			}

			/// <summary>
			/// The digit count passed to Converte.CDecimal matches the format GerarDet prints. It
			/// is 4 here, for "0.0000". It is 10 for the unit values, printed with "0.0000000000",
			/// and 2 for money fields, printed with "0.00".
			/// </summary>
			public decimal Det_qCom
			{
				get
				{
					return Converte.CDecimal(this.det_qcom, 4);
				}
				set
				{
					this.det_qcom = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_vUnCom
			{
				get
				{
					return Converte.CDecimal(this.det_vuncom, 10);
				}
				set
				{
					this.det_vuncom = Converte.CDecimal(value, 10);
				}
			}

			public decimal Det_vProd
			{
				get
				{
					return Converte.CDecimal(this.det_vprod, 2);
				}
				set
				{
					this.det_vprod = Converte.CDecimal(value, 2);
				}
			}

			public string Det_cEANTrib
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.det_ceantrib, 13));
				}
				set
				{
					this.det_ceantrib = ZenlenexXml.LimpaString(Converte.CString(value, 13));
				}
			}

			public string Det_uTrib
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.det_utrib, 6));
				}
				set
				{
					this.det_utrib = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 6)), "Utrib - Tag Det");
				}
			}

			public decimal Det_qTrib
			{
				get
				{
					return Converte.CDecimal(this.det_qtrib, 4);
				}
				set
				{
					this.det_qtrib = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_vUnTrib
			{
				get
				{
					return Converte.CDecimal(this.det_vuntrib, 10);
				}
				set
				{
					this.det_vuntrib = Converte.CDecimal(value, 10);
				}
			}

			public decimal Det_vFrete
			{
				get
				{
					return Converte.CDecimal(this.det_vfrete, 2);
				}
				set
				{
					this.det_vfrete = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_vSeg
			{
				get
				{
					return Converte.CDecimal(this.det_vseg, 2);
				}
				set
				{
					this.det_vseg = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_vDesc
			{
				get
				{
					return Converte.CDecimal(this.det_vdesc, 2);
				}
				set
				{
					this.det_vdesc = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_vOutro
			{
				get
				{
					return Converte.CDecimal(this.det_voutro, 2);
				}
				set
				{
					this.det_voutro = Converte.CDecimal(value, 2);
				}
			}

			public int Det_indTot
			{
				get
				{
					return Converte.CInt(this.det_indtot);
				}
				set
				{
					this.det_indtot = Converte.CInt(value);
				}
			}

			/// <summary>
			/// Optional order reference: CString with 15, not cleaned.
			/// </summary>
			public string Det_xPed
			{
				get
				{
					return Converte.CString(this.det_xped, 15);
				}
				set
				{
					this.det_xped = Converte.CString(value, 15);
				}
			}

			public int Det_nItemPed
			{
				get
				{
					return Converte.CInt(this.det_nitemped);
				}
				set
				{
					this.det_nitemped = Converte.CInt(value);
				}
			}

			/// <summary>
			/// CString with 36 on both sides, not cleaned.
			/// </summary>
			public string Det_nFCI
			{
				get
				{
					return Converte.CString(this.det_nfci, 36);
				}
				set
				{
					this.det_nfci = Converte.CString(value, 36);
				}
			}

			public decimal Det_vTotTrib
			{
				get
				{
					return Converte.CDecimal(this.det_vtottrib, 2);
				}
				set
				{
					this.det_vtottrib = Converte.CDecimal(value, 2);
				}
			}

			public string Det_infAdProd
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.det_infadprod, 500));
				}
				set
				{
					this.det_infadprod = ZenlenexXml.LimpaString(Converte.CString(value, 500));
				}
			}

			/// <summary>
			/// Also controls Det_Comb_UFCons: while this field is empty, the UF setter skips
			/// validation, so set this property before the UF.
			/// </summary>
			public string Det_Comb_cProdANP
			{
				get
				{
					return Converte.CString(this.det_comb_cprodanp, 9);
				}
				set
				{
					this.det_comb_cprodanp = Converte.CString(value, 9);
				}
			}

			public string Det_Comb_descANP
			{
				get
				{
					return Converte.CString(this.det_comb_descanp, 95);
				}
				set
				{
					this.det_comb_descanp = Converte.CString(value, 95);
				}
			}

			public decimal Det_Comb_pGLP
			{
				get
				{
					return Converte.CDecimal(this.det_comb_pglp, 4);
				}
				set
				{
					this.det_comb_pglp = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_Comb_pGNn
			{
				get
				{
					return Converte.CDecimal(this.det_comb_pgnn, 4);
				}
				set
				{
					this.det_comb_pgnn = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_Comb_pGNi
			{
				get
				{
					return Converte.CDecimal(this.det_comb_pgni, 4);
				}
				set
				{
					this.det_comb_pgni = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_Comb_vPart
			{
				get
				{
					return Converte.CDecimal(this.det_comb_vpart, 2);
				}
				set
				{
					this.det_comb_vpart = Converte.CDecimal(value, 2);
				}
			}

			public string Det_Comb_CODIF
			{
				get
				{
					return Converte.CString(this.det_comb_codif, 21);
				}
				set
				{
					this.det_comb_codif = Converte.CString(value, 21);
				}
			}

			public decimal Det_Comb_qTemp
			{
				get
				{
					return Converte.CDecimal(this.det_comb_qtemp, 4);
				}
				set
				{
					this.det_comb_qtemp = Converte.CDecimal(value, 4);
				}
			}

			/// <summary>
			/// Validation depends on state. With no Det_Comb_cProdANP stored, any value only goes
			/// through CString with 2; with one stored, the value is validated. Assigning the UF
			/// before the product code therefore skips the check.
			/// </summary>
			public string Det_Comb_UFCons
			{
				get
				{
					return Converte.CString(this.det_comb_ufcons, 2);
				}
				set
				{
					// Reads the backing field, so the result depends on the order in which the
					// caller assigns the two properties.
					if (string.IsNullOrEmpty(this.det_comb_cprodanp))
					{
						this.det_comb_ufcons = Converte.CString(value, 2);
						return;
					}
					// The label "Sigla da UF de Consumo - Tag Det." identifies this field in
					// xValida's message.
					this.det_comb_ufcons = this.xValida.CValidaString(Converte.CString(value, 2), "Sigla da UF de Consumo - Tag Det.");
				}
			}

			public decimal Det_Comb_qBCProd
			{
				get
				{
					return Converte.CDecimal(this.det_comb_qbcprod, 4);
				}
				set
				{
					this.det_comb_qbcprod = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_Comb_vAliqProd
			{
				get
				{
					return Converte.CDecimal(this.det_comb_valiqprod, 4);
				}
				set
				{
					this.det_comb_valiqprod = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_Comb_vCIDE
			{
				get
				{
					return Converte.CDecimal(this.det_comb_vcide, 4);
				}
				set
				{
					this.det_comb_vcide = Converte.CDecimal(value, 4);
				}
			}

			/// <summary>
			/// Stored without validation and written by GerarDet with default int formatting.
			/// </summary>
			public int Det_orig
			{
				get
				{
					return this.det_orig;
				}
				set
				{
					this.det_orig = Converte.CInt(value);
				}
			}

			/// <summary>
			/// GerarDet formats it with "00", so 0 becomes "00" and 40 stays "40".
			/// </summary>
			public int Det_CST
			{
				get
				{
					return this.det_cst;
				}
				set
				{
					this.det_cst = Converte.CInt(value);
				}
			}

			public int Det_modBC
			{
				get
				{
					return this.det_modbc;
				}
				set
				{
					this.det_modbc = Converte.CInt(value);
				}
			}

			/// <summary>
			/// Two decimal places; the percentage fields next to it use four.
			/// </summary>
			public decimal Det_vBC
			{
				get
				{
					return Converte.CDecimal(this.det_vbc, 2);
				}
				set
				{
					this.det_vbc = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_pRedBC
			{
				get
				{
					return Converte.CDecimal(this.det_predbc, 4);
				}
				set
				{
					this.det_predbc = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_pICMS
			{
				get
				{
					return Converte.CDecimal(this.det_picms, 4);
				}
				set
				{
					this.det_picms = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_vICMS
			{
				get
				{
					return Converte.CDecimal(this.det_vicms, 2);
				}
				set
				{
					this.det_vicms = Converte.CDecimal(value, 2);
				}
			}

			public int Det_motDesICMS
			{
				get
				{
					return Converte.CInt(this.det_motdesicms);
				}
				set
				{
					this.det_motdesicms = Converte.CInt(value);
				}
			}

			public decimal Det_vICMSDeson
			{
				get
				{
					return Converte.CDecimal(this.det_vicmsdeson, 2);
				}
				set
				{
					this.det_vicmsdeson = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_vICMSOp
			{
				get
				{
					return Converte.CDecimal(this.det_vicmsop, 2);
				}
				set
				{
					this.det_vicmsop = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_pDif
			{
				get
				{
					return Converte.CDecimal(this.det_pdif, 4);
				}
				set
				{
					this.det_pdif = Converte.CDecimal(value, 4);
				}
			}

			/// <summary>
			/// The property is named vICMSDif but backed by det_vicmspdif; GerarDet writes it into
			/// det_vicmsdif.
			/// </summary>
			public decimal Det_vICMSDif
			{
				get
				{
					return Converte.CDecimal(this.det_vicmspdif, 2);
				}
				set
				{
					this.det_vicmspdif = Converte.CDecimal(value, 2);
				}
			}

			public int Det_modBCST
			{
				get
				{
					return this.det_modbcst;
				}
				set
				{
					this.det_modbcst = Converte.CInt(value);
				}
			}

			public decimal Det_pMVAST
			{
				get
				{
					return Converte.CDecimal(this.det_pmvast, 4);
				}
				set
				{
					this.det_pmvast = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_pRedBCST
			{
				get
				{
					return Converte.CDecimal(this.det_predbcst, 4);
				}
				set
				{
					this.det_predbcst = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_vBCST
			{
				get
				{
					return Converte.CDecimal(this.det_vbcst, 2);
				}
				set
				{
					this.det_vbcst = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_pICMSST
			{
				get
				{
					return Converte.CDecimal(this.det_picmsst, 4);
				}
				set
				{
					this.det_picmsst = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_vICMSST
			{
				get
				{
					return Converte.CDecimal(this.det_vicmsst, 2);
				}
				set
				{
					this.det_vicmsst = Converte.CDecimal(value, 2);
				}
			}

			public string Det_UFST
			{
				get
				{
					return Converte.CString(this.det_ufst, 2);
				}
				set
				{
					this.det_ufst = Converte.CString(value, 2);
				}
			}

			public decimal Det_pBCOp
			{
				get
				{
					return Converte.CDecimal(this.det_pbcop, 4);
				}
				set
				{
					this.det_pbcop = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_vBCSTRet
			{
				get
				{
					return Converte.CDecimal(this.det_vbcstret, 2);
				}
				set
				{
					this.det_vbcstret = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_vICMSSTRet
			{
				get
				{
					return Converte.CDecimal(this.det_vicmsstret, 2);
				}
				set
				{
					this.det_vicmsstret = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_vBCSTDest
			{
				get
				{
					return Converte.CDecimal(this.det_vbcstdest, 2);
				}
				set
				{
					this.det_vbcstdest = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_vICMSSTDest
			{
				get
				{
					return Converte.CDecimal(this.det_vicmsstdest, 2);
				}
				set
				{
					this.det_vicmsstdest = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_pCredSN
			{
				get
				{
					return Converte.CDecimal(this.det_pcredsn, 4);
				}
				set
				{
					this.det_pcredsn = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_vCredICMSSN
			{
				get
				{
					return Converte.CDecimal(this.det_vcredicmssn, 2);
				}
				set
				{
					this.det_vcredicmssn = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_vBCFCP
			{
				get
				{
					return Converte.CDecimal(this.det_vbcfcp, 2);
				}
				set
				{
					this.det_vbcfcp = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_pFCP
			{
				get
				{
					return Converte.CDecimal(this.det_pfcp, 4);
				}
				set
				{
					this.det_pfcp = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_vFCP
			{
				get
				{
					return Converte.CDecimal(this.det_vfcp, 2);
				}
				set
				{
					this.det_vfcp = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_vBCFCPST
			{
				get
				{
					return Converte.CDecimal(this.det_vbcfcpst, 2);
				}
				set
				{
					this.det_vbcfcpst = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_pFCPST
			{
				get
				{
					return Converte.CDecimal(this.det_pfcpst, 4);
				}
				set
				{
					this.det_pfcpst = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_vFCPST
			{
				get
				{
					return Converte.CDecimal(this.det_vfcpst, 2);
				}
				set
				{
					this.det_vfcpst = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_pST
			{
				get
				{
					return Converte.CDecimal(this.det_pst, 4);
				}
				set
				{
					this.det_pst = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_vBCFCPSTRet
			{
				get
				{
					return Converte.CDecimal(this.det_vbcfcpstret, 2);
				}
				set
				{
					this.det_vbcfcpstret = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_pFCPSTRet
			{
				get
				{
					return Converte.CDecimal(this.det_pfcpstret, 4);
				}
				set
				{
					this.det_pfcpstret = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_vFCPSTRet
			{
				get
				{
					return Converte.CDecimal(this.det_vfcpstret, 2);
				}
				set
				{
					this.det_vfcpstret = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_vICMSSubstituto
			{
				get
				{
					return Converte.CDecimal(this.det_vicmssubstituto, 2);
				}
				set
				{
					this.det_vicmssubstituto = Converte.CDecimal(value, 2);
				}
			}

			/// <summary>
			/// This percentage uses 2 decimals, unlike pRedBC's 4, and GerarDet prints it with
			/// "0.00" to match.
			/// </summary>
			public decimal Det_pRedBCEfet
			{
				get
				{
					return Converte.CDecimal(this.det_predbcefet, 2);
				}
				set
				{
					this.det_predbcefet = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_vBCEfet
			{
				get
				{
					return Converte.CDecimal(this.det_vbcefet, 2);
				}
				set
				{
					this.det_vbcefet = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_pICMSEfet
			{
				get
				{
					return Converte.CDecimal(this.det_picmsefet, 2);
				}
				set
				{
					this.det_picmsefet = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_vICMSEfet
			{
				get
				{
					return Converte.CDecimal(this.det_vicmsefet, 2);
				}
				set
				{
					this.det_vicmsefet = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_vBCUFDest
			{
				get
				{
					return Converte.CDecimal(this.det_vbcufdest, 2);
				}
				set
				{
					this.det_vbcufdest = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_pFcpUFDest
			{
				get
				{
					return Converte.CDecimal(this.det_pfcpufdest, 2);
				}
				set
				{
					this.det_pfcpufdest = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_pIcmsUFDest
			{
				get
				{
					return Converte.CDecimal(this.det_picmsufdest, 2);
				}
				set
				{
					this.det_picmsufdest = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_pIcmsInter
			{
				get
				{
					return Converte.CDecimal(this.det_picmsinter, 2);
				}
				set
				{
					this.det_picmsinter = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_pIcmsInterPart
			{
				get
				{
					return Converte.CDecimal(this.det_picmsinterpart, 2);
				}
				set
				{
					this.det_picmsinterpart = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_vFcpUFDest
			{
				get
				{
					return Converte.CDecimal(this.det_vfcpufdest, 2);
				}
				set
				{
					this.det_vfcpufdest = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_vIcmsUFDest
			{
				get
				{
					return Converte.CDecimal(this.det_vicmsufdest, 2);
				}
				set
				{
					this.det_vicmsufdest = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_vIcmsUFRemet
			{
				get
				{
					return Converte.CDecimal(this.det_vicmsufremet, 2);
				}
				set
				{
					this.det_vicmsufremet = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_vBCFCPUFDest
			{
				get
				{
					return Converte.CDecimal(this.det_vbcfcpufdest, 2);
				}
				set
				{
					this.det_vbcfcpufdest = Converte.CDecimal(value, 2);
				}
			}

			/// <summary>
			/// Stripped of ".", "/" and "-" before CString with 14, like the other CNPJ setters.
			/// </summary>
			public string Det_Ipi_CNPJProd
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.det_ipi_cnpjprod, 14));
				}
				set
				{
					value = Converte.CString(value, 30).Replace(".", "").Replace("/", "").Replace("-", "");
					this.det_ipi_cnpjprod = ZenlenexXml.LimpaString(Converte.CString(value, 14));
				}
			}

			public string Det_Ipi_cSelo
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.det_ipi_cselo, 60));
				}
				set
				{
					this.det_ipi_cselo = ZenlenexXml.LimpaString(Converte.CString(value, 60));
				}
			}

			public int Det_Ipi_qSelo
			{
				get
				{
					return this.det_ipi_qselo;
				}
				set
				{
					this.det_ipi_qselo = Converte.CInt(value);
				}
			}

			/// <summary>
			/// Cleaned on set; the getter returns the stored text without another pass.
			/// </summary>
			public string Det_Ipi_cEnq
			{
				get
				{
					return this.det_ipi_cenq;
				}
				set
				{
					this.det_ipi_cenq = ZenlenexXml.LimpaString(Converte.CString(value, 3));
				}
			}

			/// <summary>
			/// The IPI CST is a string, while the ICMS, PIS and COFINS CSTs are ints formatted with
			/// "00", so this one is written exactly as stored.
			/// </summary>
			public string Det_Ipi_CST
			{
				get
				{
					return this.det_ipi_cst;
				}
				set
				{
					this.det_ipi_cst = ZenlenexXml.LimpaString(Converte.CString(value, 2));
				}
			}

			public decimal Det_Ipi_vBC
			{
				get
				{
					return Converte.CDecimal(this.det_ipi_vbc, 2);
				}
				set
				{
					this.det_ipi_vbc = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_Ipi_pIPI
			{
				get
				{
					return Converte.CDecimal(this.det_ipi_pipi, 4);
				}
				set
				{
					this.det_ipi_pipi = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_Ipi_qUnid
			{
				get
				{
					return Converte.CDecimal(this.det_ipi_qunid, 4);
				}
				set
				{
					this.det_ipi_qunid = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_Ipi_vUnid
			{
				get
				{
					return Converte.CDecimal(this.det_ipi_vunid, 4);
				}
				set
				{
					this.det_ipi_vunid = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_Ipi_vIPI
			{
				get
				{
					return Converte.CDecimal(this.det_ipi_vipi, 2);
				}
				set
				{
					this.det_ipi_vipi = Converte.CDecimal(value, 2);
				}
			}

			/// <summary>
			/// When false, GerarDet writes "" for vBC, vDespAdu, vII and vIOF whatever their
			/// values.
			/// </summary>
			public bool Det_Ii_habilitar
			{
				get
				{
					return this.det_ii_habilitar;
				}
				set
				{
					this.det_ii_habilitar = value;
				}
			}

			public decimal Det_Ii_vBC
			{
				get
				{
					return Converte.CDecimal(this.det_ii_vbc, 2);
				}
				set
				{
					this.det_ii_vbc = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_Ii_vDespAdu
			{
				get
				{
					return Converte.CDecimal(this.det_ii_vdespadu, 2);
				}
				set
				{
					this.det_ii_vdespadu = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_Ii_vII
			{
				get
				{
					return Converte.CDecimal(this.det_ii_vii, 2);
				}
				set
				{
					this.det_ii_vii = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_Ii_vIOF
			{
				get
				{
					return Converte.CDecimal(this.det_ii_viof, 2);
				}
				set
				{
					this.det_ii_viof = Converte.CDecimal(value, 2);
				}
			}

			/// <summary>
			/// An int formatted with "00" by GerarDet. The PIS amounts that follow are printed with
			/// plain ToString after Converte.CDecimal, not with a fixed format.
			/// </summary>
			public int Det_Pis_cst
			{
				get
				{
					return this.det_pis_cst;
				}
				set
				{
					this.det_pis_cst = Converte.CInt(value);
				}
			}

			public decimal Det_Pis_vBC
			{
				get
				{
					return Converte.CDecimal(this.det_pis_vbc, 2);
				}
				set
				{
					this.det_pis_vbc = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_Pis_pPIS
			{
				get
				{
					return Converte.CDecimal(this.det_pis_ppis, 4);
				}
				set
				{
					this.det_pis_ppis = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_Pis_vPIS
			{
				get
				{
					return Converte.CDecimal(this.det_pis_vpis, 2);
				}
				set
				{
					this.det_pis_vpis = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_Pis_qBCProd
			{
				get
				{
					return Converte.CDecimal(this.det_pis_qbcprod, 4);
				}
				set
				{
					this.det_pis_qbcprod = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_Pis_vAliqProd
			{
				get
				{
					return Converte.CDecimal(this.det_pis_valiqprod, 4);
				}
				set
				{
					this.det_pis_valiqprod = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_PisST_vBC
			{
				get
				{
					return Converte.CDecimal(this.det_pisst_vbc, 2);
				}
				set
				{
					this.det_pisst_vbc = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_PisST_pPIS
			{
				get
				{
					return Converte.CDecimal(this.det_pisst_ppis, 4);
				}
				set
				{
					this.det_pisst_ppis = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_PisST_vPIS
			{
				get
				{
					return Converte.CDecimal(this.det_pisst_vpis, 2);
				}
				set
				{
					this.det_pisst_vpis = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_PisST_qBCProd
			{
				get
				{
					return Converte.CDecimal(this.det_pisst_qbcprod, 4);
				}
				set
				{
					this.det_pisst_qbcprod = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_PisST_vAliqProd
			{
				get
				{
					return Converte.CDecimal(this.det_pisst_valiqprod, 4);
				}
				set
				{
					this.det_pisst_valiqprod = Converte.CDecimal(value, 4);
				}
			}

			public int Det_Cofins_CST
			{
				get
				{
					return this.det_cofins_cst;
				}
				set
				{
					this.det_cofins_cst = Converte.CInt(value);
				}
			}

			public decimal Det_Cofins_vBC
			{
				get
				{
					return Converte.CDecimal(this.det_cofins_vbc, 2);
				}
				set
				{
					this.det_cofins_vbc = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_Cofins_pCOFINS
			{
				get
				{
					return Converte.CDecimal(this.det_cofins_pcofins, 4);
				}
				set
				{
					this.det_cofins_pcofins = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_Cofins_vCOFINS
			{
				get
				{
					return Converte.CDecimal(this.det_cofins_vcofins, 2);
				}
				set
				{
					this.det_cofins_vcofins = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_Cofins_qBCProd
			{
				get
				{
					return Converte.CDecimal(this.det_cofins_qbcprod, 4);
				}
				set
				{
					this.det_cofins_qbcprod = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_Cofins_vAliqProd
			{
				get
				{
					return Converte.CDecimal(this.det_cofins_valiqprod, 4);
				}
				set
				{
					this.det_cofins_valiqprod = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_CofinsST_vBC
			{
				get
				{
					return Converte.CDecimal(this.det_cofinsst_vbc, 2);
				}
				set
				{
					this.det_cofinsst_vbc = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_CofinsST_pCOFINS
			{
				get
				{
					return Converte.CDecimal(this.det_cofinsst_pcofins, 4);
				}
				set
				{
					this.det_cofinsst_pcofins = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_CofinsST_vCOFINS
			{
				get
				{
					return Converte.CDecimal(this.det_cofinsst_vcofins, 2);
				}
				set
				{
					this.det_cofinsst_vcofins = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_CofinsST_qBCProd
			{
				get
				{
					return Converte.CDecimal(this.det_cofinsst_qbcprod, 4);
				}
				set
				{
					this.det_cofinsst_qbcprod = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_CofinsST_vAliqProd
			{
				get
				{
					return Converte.CDecimal(this.det_cofinsst_valiqprod, 4);
				}
				set
				{
					this.det_cofinsst_valiqprod = Converte.CDecimal(value, 4);
				}
			}

			/// <summary>
			/// Goes through Converte.CBool and governs the 16 ISSQN value columns in GerarDet.
			/// </summary>
			public bool Det_Issqn_habilitar
			{
				get
				{
					return this.det_issqn_habilitar;
				}
				set
				{
					this.det_issqn_habilitar = Converte.CBool(value);
				}
			}

			/// <summary>
			/// The getter returns the stored value directly, while the other ISSQN decimals pass
			/// through Converte.CDecimal on read.
			/// </summary>
			public decimal Det_Issqn_vBC
			{
				get
				{
					return this.det_issqn_vbc;
				}
				set
				{
					this.det_issqn_vbc = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_Issqn_vAliq
			{
				get
				{
					return Converte.CDecimal(this.det_issqn_valiq, 4);
				}
				set
				{
					this.det_issqn_valiq = Converte.CDecimal(value, 4);
				}
			}

			public decimal Det_Issqn_vISSQN
			{
				get
				{
					return Converte.CDecimal(this.det_issqn_vissqn, 2);
				}
				set
				{
					this.det_issqn_vissqn = Converte.CDecimal(value, 2);
				}
			}

			/// <summary>
			/// GerarDet pads it to seven digits when ISSQN is enabled.
			/// </summary>
			public int Det_Issqn_cMunFG
			{
				get
				{
					return Converte.CInt(this.det_issqn_cmunfg);
				}
				set
				{
					this.det_issqn_cmunfg = Converte.CInt(value);
				}
			}

			public int Det_Issqn_cListServ
			{
				get
				{
					return Converte.CInt(this.det_issqn_clistserv);
				}
				set
				{
					this.det_issqn_clistserv = Converte.CInt(value);
				}
			}

			public decimal Det_Issqn_vDeducao
			{
				get
				{
					return Converte.CDecimal(this.det_issqn_vdeducao, 2);
				}
				set
				{
					this.det_issqn_vdeducao = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_Issqn_vOutro
			{
				get
				{
					return Converte.CDecimal(this.det_issqn_voutro, 2);
				}
				set
				{
					this.det_issqn_voutro = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_Issqn_vDescIncond
			{
				get
				{
					return Converte.CDecimal(this.det_issqn_vdescincond, 2);
				}
				set
				{
					this.det_issqn_vdescincond = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_Issqn_vDescCond
			{
				get
				{
					return Converte.CDecimal(this.det_issqn_vdesccond, 2);
				}
				set
				{
					this.det_issqn_vdesccond = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_Issqn_vISSRet
			{
				get
				{
					return Converte.CDecimal(this.det_issqn_vissret, 2);
				}
				set
				{
					this.det_issqn_vissret = Converte.CDecimal(value, 2);
				}
			}

			/// <summary>
			/// GerarDet reads the backing field det_issqn_indiss instead of this property; both
			/// give the same value because the getter only converts.
			/// </summary>
			public int Det_Issqn_indISS
			{
				get
				{
					return Converte.CInt(this.det_issqn_indiss);
				}
				set
				{
					this.det_issqn_indiss = Converte.CInt(value);
				}
			}

			public string Det_Issqn_cServico
			{
				get
				{
					return Converte.CString(this.det_issqn_cservico, 20);
				}
				set
				{
					this.det_issqn_cservico = Converte.CString(value, 20);
				}
			}

			public int Det_Issqn_cMun
			{
				get
				{
					return Converte.CInt(this.det_issqn_cmun);
				}
				set
				{
					this.det_issqn_cmun = Converte.CInt(value);
				}
			}

			public int Det_Issqn_cPais
			{
				get
				{
					return Converte.CInt(this.det_issqn_cpais);
				}
				set
				{
					this.det_issqn_cpais = Converte.CInt(value);
				}
			}

			public string Det_Issqn_nProcesso
			{
				get
				{
					return Converte.CString(this.det_issqn_nprocesso, 30);
				}
				set
				{
					this.det_issqn_nprocesso = Converte.CString(value, 30);
				}
			}

			public int Det_Issqn_indIncentivo
			{
				get
				{
					return Converte.CInt(this.det_issqn_indincentivo);
				}
				set
				{
					this.det_issqn_indincentivo = Converte.CInt(value);
				}
			}

			/// <summary>
			/// Governs the two ImpDevol columns the same way the other habilitar flags govern
			/// theirs.
			/// </summary>
			public bool Det_ImpDevol_habilitar
			{
				get
				{
					return this.det_impdevol_habilitar;
				}
				set
				{
					this.det_impdevol_habilitar = Converte.CBool(value);
				}
			}

			/// <summary>
			/// The getter returns the stored value; GerarDet applies Converte.CDecimal with 2
			/// before printing.
			/// </summary>
			public decimal Det_ImpDevol_pDevol
			{
				get
				{
					return this.det_impdevol_pdevol;
				}
				set
				{
					this.det_impdevol_pdevol = Converte.CDecimal(value, 2);
				}
			}

			public decimal Det_ImpDevol_vIPIDevol
			{
				get
				{
					return this.det_impdevol_vipidevol;
				}
				set
				{
					this.det_impdevol_vipidevol = Converte.CDecimal(value, 2);
				}
			}

			/// <summary>
			/// Initial values that GerarDet writes for anything not set; LimparVariaveisDet
			/// restores the same set.
			/// </summary>
			private Guid detid_prod = Guid.Empty;

			private int det_nitem;

			private string det_cprod = string.Empty;

			private string det_cean = string.Empty;

			private string det_xprod = string.Empty;

			private string det_ncm = string.Empty;

			private string det_cest = string.Empty;

			private string det_indescala = string.Empty;

			private string det_cnpjfab = string.Empty;

			private string det_cbenef = string.Empty;

			private string det_nve = string.Empty;

			private string det_extipi = string.Empty;

			private int det_cfop;

			private string det_ucom = string.Empty;

			private decimal det_qcom;

			private decimal det_vuncom;

			private decimal det_vprod;

			private string det_ceantrib = string.Empty;

			private string det_utrib = string.Empty;

			private decimal det_qtrib;

			private decimal det_vuntrib;

			private decimal det_vfrete;

			private decimal det_vseg;

			private decimal det_vdesc;

			private decimal det_voutro;

			/// <summary>
			/// Starts at 1, and LimparVariaveisDet resets it to 1, not 0.
			/// </summary>
			private int det_indtot = 1;

			private string det_xped = string.Empty;

			private int det_nitemped = 0;

			private string det_nfci = string.Empty;

			private decimal det_vtottrib;

			private string det_infadprod = string.Empty;

			private string det_comb_cprodanp = string.Empty;

			private string det_comb_descanp = string.Empty;

			private decimal det_comb_pglp;

			private decimal det_comb_pgnn;

			private decimal det_comb_pgni;

			private decimal det_comb_vpart;

			private string det_comb_codif = string.Empty;

			private decimal det_comb_qtemp;

			private string det_comb_ufcons = string.Empty;

			private decimal det_comb_qbcprod;

			private decimal det_comb_valiqprod;

			private decimal det_comb_vcide;

			private int det_orig;

			private int det_cst;

			private int det_modbc;

			private decimal det_vbc;

			private decimal det_predbc;

			private decimal det_picms;

			private decimal det_vicms;

			private int det_motdesicms;

			private decimal det_vicmsdeson;

			private decimal det_vicmsop;

			private decimal det_pdif;

			private decimal det_vicmspdif;

			private int det_modbcst;

			private decimal det_pmvast;

			private decimal det_predbcst;

			private decimal det_vbcst;

			private decimal det_picmsst;

			private decimal det_vicmsst;

			private string det_ufst = string.Empty;

			private decimal det_pbcop;

			private decimal det_vbcstret;

			private decimal det_vicmsstret;

			private decimal det_vbcstdest;

			private decimal det_vicmsstdest;

			private decimal det_pcredsn;

			private decimal det_vcredicmssn;

			private decimal det_vbcfcp;

			private decimal det_pfcp;

			private decimal det_vfcp;

			private decimal det_vbcfcpst;

			private decimal det_pfcpst;

			private decimal det_vfcpst;

			private decimal det_pst;

			private decimal det_vbcfcpstret;

			private decimal det_pfcpstret;

			private decimal det_vfcpstret;

			private decimal det_vicmssubstituto;

			private decimal det_predbcefet;

			private decimal det_vbcefet;

			private decimal det_picmsefet;

			private decimal det_vicmsefet;

			private decimal det_vbcufdest;

			private decimal det_pfcpufdest;

			private decimal det_picmsufdest;

			private decimal det_picmsinter;

			private decimal det_picmsinterpart;

			private decimal det_vfcpufdest;

			private decimal det_vicmsufdest;

			private decimal det_vicmsufremet;

			private decimal det_vbcfcpufdest;

			private string det_ipi_cnpjprod = string.Empty;

			private string det_ipi_cselo = string.Empty;

			private int det_ipi_qselo;

			private string det_ipi_cenq = string.Empty;

			private string det_ipi_cst = string.Empty;

			private decimal det_ipi_vbc;

			private decimal det_ipi_pipi;

			private decimal det_ipi_vunid;

			private decimal det_ipi_qunid;

			private decimal det_ipi_vipi;

			/// <summary>
			/// The habilitar flags start false, so optional tax groups stay empty unless enabled.
			/// </summary>
			private bool det_ii_habilitar = false;

			private decimal det_ii_vbc;

			private decimal det_ii_vdespadu;

			private decimal det_ii_vii;

			private decimal det_ii_viof;

			private int det_pis_cst;

			private decimal det_pis_vbc;

			private decimal det_pis_ppis;

			private decimal det_pis_vpis;

			private decimal det_pis_qbcprod;

			private decimal det_pis_valiqprod;

			private decimal det_pisst_vbc;

			private decimal det_pisst_ppis;

			private decimal det_pisst_vpis;

			private decimal det_pisst_qbcprod;

			private decimal det_pisst_valiqprod;

			private int det_cofins_cst;

			private decimal det_cofins_vbc;

			private decimal det_cofins_pcofins;

			private decimal det_cofins_vcofins;

			private decimal det_cofins_qbcprod;

			private decimal det_cofins_valiqprod;

			private decimal det_cofinsst_vbc;

			private decimal det_cofinsst_pcofins;

			private decimal det_cofinsst_vcofins;

			private decimal det_cofinsst_qbcprod;

			private decimal det_cofinsst_valiqprod;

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

			private bool det_impdevol_habilitar = false;

			private decimal det_impdevol_pdevol = 0;

			private decimal det_impdevol_vipidevol = 0;

			/// <summary>
			/// Appends one item row to the caller's table after an optional validator gate. The
			/// method returns nothing and never replaces the table, so failures show only through
			/// RetNumero and RetTexto.
			/// </summary>
			public void GerarDet(DataTable xTabDet, bool xValidar = true)
			{
				// Skipped when xValidar is false; the copied message is whatever the validator
				// holds at that moment.
				if (xValidar && this.xValida.RetNumero == 1)
				{
					this.RetNumero = 1;
					this.RetTexto = this.xValida.RetTexto;
					return;
				}
				try
				{
					// Each number is formatted and then has commas replaced by dots, so
					// "1234,5000" from a comma-decimal culture becomes "1234.5000". Fixed formats
					// ("0.0000", "0.00", "F2", "F4") give fixed digits. PIS, COFINS, II, ISSQN and
					// ImpDevol values use plain ToString and print the digits the decimal carries.
					// Padding: CSTs "00", ISSQN municipalities "0000000", country "0000".
					xTabDet.Rows.Add(new object[]
					{
						this.Det_idProd,
						this.Det_nItem,
						this.Det_cProd,
						this.Det_cEAN,
						this.Det_xProd,
						this.Det_NCM,
						this.Det_CEST,
						this.Det_indEscala,
						this.Det_CNPJFab,
						this.Det_cBenef,
						this.Det_NVE,
						this.Det_EXTIPI,
						this.Det_CFOP,
						this.Det_uCom,
						this.Det_qCom.ToString("0.0000").Replace(",", "."),
						this.Det_vUnCom.ToString("0.0000000000").Replace(",", "."),
						this.Det_vProd.ToString("0.00").Replace(",", "."),
						this.Det_cEANTrib,
						this.Det_uTrib,
						this.Det_qTrib.ToString("0.0000").Replace(",", "."),
						this.Det_vUnTrib.ToString("0.0000000000").Replace(",", "."),
						Converte.CStringDecimal(this.Det_vFrete, 2).Replace(",", "."),
						Converte.CStringDecimal(this.Det_vSeg, 2).Replace(",", "."),
						Converte.CStringDecimal(this.Det_vDesc, 2).Replace(",", "."),
						Converte.CStringDecimal(this.Det_vOutro, 2).Replace(",", "."),
						this.Det_indTot,
						this.Det_xPed,
						this.Det_nItemPed,
						this.Det_nFCI,
						Converte.CStringDecimal(this.Det_vTotTrib, 2).Replace(",", "."),
						this.Det_infAdProd,
						this.Det_Comb_cProdANP,
						this.Det_Comb_descANP,
						this.Det_Comb_pGLP.ToString("0.0000").Replace(",", "."),
						this.Det_Comb_pGNn.ToString("0.0000").Replace(",", "."),
						this.Det_Comb_pGNi.ToString("0.0000").Replace(",", "."),
						this.Det_Comb_vPart.ToString("0.00").Replace(",", "."),
						this.Det_Comb_CODIF,
						this.Det_Comb_qTemp.ToString("0.0000").Replace(",", "."),
						this.Det_Comb_UFCons,
						this.Det_Comb_qBCProd.ToString("0.0000").Replace(",", "."),
						this.Det_Comb_vAliqProd.ToString("0.0000").Replace(",", "."),
						this.Det_Comb_vCIDE.ToString("0.00").Replace(",", "."),
						this.Det_orig.ToString(),
						this.Det_CST.ToString("00"),
						this.Det_modBC.ToString(),
						this.Det_vBC.ToString("0.00").Replace(",", "."),
						this.Det_pRedBC.ToString("0.0000").Replace(",", "."),
						this.Det_pICMS.ToString("0.0000").Replace(",", "."),
						this.Det_vICMS.ToString("0.00").Replace(",", "."),
						this.Det_motDesICMS,
						this.Det_vICMSDeson.ToString("0.00").Replace(",", "."),
						this.Det_vICMSOp.ToString("0.00").Replace(",", "."),
						this.Det_pDif.ToString("0.0000").Replace(",", "."),
						this.Det_vICMSDif.ToString("0.00").Replace(",", "."),
						this.Det_modBCST.ToString(),
						Converte.CStringDecimal(this.Det_pMVAST, 4).Replace(",", "."),
						Converte.CStringDecimal(this.Det_pRedBCST, 4).Replace(",", "."),
						this.Det_vBCST.ToString("0.00").Replace(",", "."),
						this.Det_pICMSST.ToString("0.0000").Replace(",", "."),
						this.Det_vICMSST.ToString("0.00").Replace(",", "."),
						this.Det_UFST,
						Converte.CStringDecimal(this.Det_pBCOp, 4).Replace(",", "."),
						this.Det_vBCSTRet.ToString("0.00").Replace(",", "."),
						this.Det_vICMSSTRet.ToString("0.00").Replace(",", "."),
						this.Det_vBCSTDest.ToString("0.00").Replace(",", "."),
						this.Det_vICMSSTDest.ToString("0.00").Replace(",", "."),
						this.Det_pCredSN.ToString("0.0000").Replace(",", "."),
						this.Det_vCredICMSSN.ToString("0.00").Replace(",", "."),
						this.Det_vBCFCP.ToString("0.00").Replace(",", "."),
						this.Det_pFCP.ToString("0.0000").Replace(",", "."),
						this.Det_vFCP.ToString("0.00").Replace(",", "."),
						this.Det_vBCFCPST.ToString("0.00").Replace(",", "."),
						this.Det_pFCPST.ToString("0.0000").Replace(",", "."),
						this.Det_vFCPST.ToString("0.00").Replace(",", "."),
						this.Det_pST.ToString("0.0000").Replace(",", "."),
						this.Det_vBCFCPSTRet.ToString("0.00").Replace(",", "."),
						this.Det_pFCPSTRet.ToString("0.0000").Replace(",", "."),
						this.Det_vFCPSTRet.ToString("0.00").Replace(",", "."),
						this.Det_vICMSSubstituto.ToString("0.00").Replace(",", "."),
						this.Det_pRedBCEfet.ToString("0.00").Replace(",", "."),
						this.Det_vBCEfet.ToString("0.00").Replace(",", "."),
						this.Det_pICMSEfet.ToString("0.00").Replace(",", "."),
						this.Det_vICMSEfet.ToString("0.00").Replace(",", "."),
						this.Det_vBCUFDest.ToString("0.00").Replace(",", "."),
						this.Det_pFcpUFDest.ToString("0.00").Replace(",", "."),
						this.Det_pIcmsUFDest.ToString("0.00").Replace(",", "."),
						this.Det_pIcmsInter.ToString("0.00").Replace(",", "."),
						this.Det_pIcmsInterPart.ToString("0.00").Replace(",", "."),
						this.Det_vFcpUFDest.ToString("0.00").Replace(",", "."),
						this.Det_vIcmsUFDest.ToString("0.00").Replace(",", "."),
						this.Det_vIcmsUFRemet.ToString("0.00").Replace(",", "."),
						this.Det_vBCFCPUFDest.ToString("0.00").Replace(",", "."),
						this.Det_Ipi_CNPJProd,
						this.Det_Ipi_cSelo,
						Converte.CStringDecimal(this.Det_Ipi_qSelo, 0).Replace(",", "."),
						this.Det_Ipi_cEnq,
						this.Det_Ipi_CST,
						Converte.CDecimal(this.Det_Ipi_vBC, 2).ToString("F2").Replace(",", "."),
						Converte.CDecimal(this.Det_Ipi_pIPI, 4).ToString("F4").Replace(",", "."),
						Converte.CDecimal(this.Det_Ipi_qUnid, 4).ToString("F4").Replace(",", "."),
						Converte.CDecimal(this.Det_Ipi_vUnid, 4).ToString("F4").Replace(",", "."),
						Converte.CDecimal(this.Det_Ipi_vIPI, 2).ToString("F2").Replace(",", "."),
						this.Det_Ii_habilitar,
						this.Det_Ii_habilitar ? Converte.CDecimal(this.Det_Ii_vBC, 2).ToString().Replace(",", ".") : "",
						this.Det_Ii_habilitar ? Converte.CDecimal(this.Det_Ii_vDespAdu, 2).ToString().Replace(",", ".") : "",
						this.Det_Ii_habilitar ? Converte.CDecimal(this.Det_Ii_vII, 2).ToString().Replace(",", ".") : "",
						this.Det_Ii_habilitar ? Converte.CDecimal(this.Det_Ii_vIOF, 2).ToString().Replace(",", ".") : "",
						this.Det_Pis_cst.ToString("00"),
						Converte.CDecimal(this.Det_Pis_vBC, 2).ToString().Replace(",", "."),
						Converte.CDecimal(this.Det_Pis_pPIS, 4).ToString().Replace(",", "."),
						Converte.CDecimal(this.Det_Pis_vPIS, 2).ToString().Replace(",", "."),
						Converte.CDecimal(this.Det_Pis_qBCProd, 4).ToString().Replace(",", "."),
						Converte.CDecimal(this.Det_Pis_vAliqProd, 4).ToString().Replace(",", "."),
						Converte.CDecimal(this.Det_PisST_vBC, 2).ToString().Replace(",", "."),
						Converte.CDecimal(this.Det_PisST_pPIS, 4).ToString().Replace(",", "."),
						Converte.CDecimal(this.Det_PisST_vPIS, 2).ToString().Replace(",", "."),
						Converte.CDecimal(this.Det_PisST_qBCProd, 4).ToString().Replace(",", "."),
						Converte.CDecimal(this.Det_PisST_vAliqProd, 4).ToString().Replace(",", "."),
						this.Det_Cofins_CST.ToString("00"),
						Converte.CDecimal(this.Det_Cofins_vBC, 2).ToString().Replace(",", "."),
						Converte.CDecimal(this.Det_Cofins_pCOFINS, 4).ToString().Replace(",", "."),
						Converte.CDecimal(this.Det_Cofins_vCOFINS, 2).ToString().Replace(",", "."),
						Converte.CDecimal(this.Det_Cofins_qBCProd, 4).ToString().Replace(",", "."),
						Converte.CDecimal(this.Det_Cofins_vAliqProd, 4).ToString().Replace(",", "."),
						Converte.CDecimal(this.Det_CofinsST_vBC, 2).ToString().Replace(",", "."),
						Converte.CDecimal(this.Det_CofinsST_pCOFINS, 4).ToString().Replace(",", "."),
						Converte.CDecimal(this.Det_CofinsST_vCOFINS, 2).ToString().Replace(",", "."),
						Converte.CDecimal(this.Det_CofinsST_qBCProd, 4).ToString().Replace(",", "."),
						Converte.CDecimal(this.Det_CofinsST_vAliqProd, 4).ToString().Replace(",", "."),
						this.Det_Issqn_habilitar,
						this.Det_Issqn_habilitar ? Converte.CDecimal(this.Det_Issqn_vBC, 2).ToString().Replace(",", ".") : "",
						this.Det_Issqn_habilitar ? Converte.CDecimal(this.Det_Issqn_vAliq, 4).ToString().Replace(",", ".") : "",
						this.Det_Issqn_habilitar ? Converte.CDecimal(this.Det_Issqn_vISSQN, 2).ToString().Replace(",", ".") : "",
						this.Det_Issqn_habilitar ? Converte.CInt(this.Det_Issqn_cMunFG).ToString("0000000") : "",
						this.Det_Issqn_habilitar ? Converte.CInt(this.Det_Issqn_cListServ).ToString() : "",
						this.Det_Issqn_habilitar ? Converte.CDecimal(this.Det_Issqn_vDeducao, 2).ToString().Replace(",", ".") : "",
						this.Det_Issqn_habilitar ? Converte.CDecimal(this.Det_Issqn_vOutro, 2).ToString().Replace(",", ".") : "",
						this.Det_Issqn_habilitar ? Converte.CDecimal(this.Det_Issqn_vDescIncond, 2).ToString().Replace(",", ".") : "",
						this.Det_Issqn_habilitar ? Converte.CDecimal(this.Det_Issqn_vDescCond, 2).ToString().Replace(",", ".") : "",
						this.Det_Issqn_habilitar ? Converte.CDecimal(this.Det_Issqn_vISSRet, 2).ToString().Replace(",", ".") : "",
						this.Det_Issqn_habilitar ? Converte.CInt(this.det_issqn_indiss).ToString() : "",
						this.Det_Issqn_habilitar ? Converte.CString(this.Det_Issqn_cServico, 20) : "",
						this.Det_Issqn_habilitar ? Converte.CInt(this.Det_Issqn_cMun).ToString("0000000") : "",
						this.Det_Issqn_habilitar ? Converte.CInt(this.Det_Issqn_cPais).ToString("0000") : "",
						this.Det_Issqn_habilitar ? Converte.CString(this.Det_Issqn_nProcesso, 30) : "",
						this.Det_Issqn_habilitar ? Converte.CInt(this.Det_Issqn_indIncentivo).ToString() : "",
						this.Det_ImpDevol_habilitar,
						this.Det_ImpDevol_habilitar ? Converte.CDecimal(this.Det_ImpDevol_pDevol, 2).ToString().Replace(",", ".") : "",
						this.Det_ImpDevol_habilitar ? Converte.CDecimal(this.Det_ImpDevol_vIPIDevol, 2).ToString().Replace(",", ".") : ""
					});
				}
				catch (Exception exception)
				{
					// Reached when Rows.Add or any getter used to build the array throws.
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela Det. Erro: " + exception.Message;
				}
			}

			/// <summary>
			/// Writes each field back to its declared initial value without calling the setters, so
			/// no validation or cleaning runs. Without this call, a reused instance writes the
			/// previous item's values again in the next row.
			/// </summary>
			public void LimparVariaveisDet()
			{
				this.detid_prod = Guid.Empty;
				this.det_nitem = 0;
				this.det_cprod = string.Empty;
				this.det_cean = string.Empty;
				this.det_xprod = string.Empty;
				this.det_ncm = string.Empty;
				this.det_cest = string.Empty;
				this.det_indescala = string.Empty;
				this.det_cnpjfab = string.Empty;
				this.det_cbenef = string.Empty;
				this.det_nve = string.Empty;
				this.det_extipi = string.Empty;
				this.det_cfop = 0;
				this.det_ucom = string.Empty;
				this.det_qcom = 0m;
				this.det_vuncom = 0m;
				this.det_vprod = 0m;
				this.det_ceantrib = string.Empty;
				this.det_utrib = string.Empty;
				this.det_qtrib = 0m;
				this.det_vuntrib = 0m;
				this.det_vfrete = 0m;
				this.det_vseg = 0m;
				this.det_vdesc = 0m;
				this.det_voutro = 0m;
				// indTot returns to 1, its declared initial value.
				this.det_indtot = 1;
				this.det_xped = string.Empty;
				this.det_nitemped = 0;
				this.det_nfci = string.Empty;
				this.det_vtottrib = 0m;
				this.det_infadprod = string.Empty;
				this.det_comb_cprodanp = string.Empty;
				this.det_comb_descanp = string.Empty;
				this.det_comb_pglp = 0m;
				this.det_comb_pgnn = 0m;
				this.det_comb_pgni = 0m;
				this.det_comb_vpart = 0m;
				this.det_comb_codif = string.Empty;
				this.det_comb_qtemp = 0m;
				this.det_comb_ufcons = string.Empty;
				this.det_comb_qbcprod = 0m;
				this.det_comb_valiqprod = 0m;
				this.det_comb_vcide = 0m;
				this.det_orig = 0;
				this.det_cst = 0;
				this.det_modbc = 0;
				this.det_vbc = 0m;
				this.det_predbc = 0m;
				this.det_picms = 0m;
				this.det_vicms = 0m;
				this.det_motdesicms = 0;
				this.det_vicmsdeson = 0m;
				this.det_vicmsop = 0m;
				this.det_pdif = 0m;
				this.det_vicmspdif = 0m;
				this.det_modbcst = 0;
				this.det_pmvast = 0m;
				this.det_predbcst = 0m;
				this.det_vbcst = 0m;
				this.det_picmsst = 0m;
				this.det_vicmsst = 0m;
				this.det_ufst = string.Empty;
				this.det_pbcop = 0m;
				this.det_vbcstret = 0m;
				this.det_vicmsstret = 0m;
				this.det_vbcstdest = 0m;
				this.det_vicmsstdest = 0m;
				this.det_pcredsn = 0m;
				this.det_vcredicmssn = 0m;
				this.det_vbcfcp = 0m;
				this.det_pfcp = 0m;
				this.det_vfcp = 0m;
				this.det_vbcfcpst = 0m;
				this.det_pfcpst = 0m;
				this.det_vfcpst = 0m;
				this.det_pst = 0m;
				this.det_vbcfcpstret = 0m;
				this.det_pfcpstret = 0m;
				this.det_vfcpstret = 0m;
				this.det_vicmssubstituto = 0m;
				this.det_predbcefet = 0m;
				this.det_vbcefet = 0m;
				this.det_picmsefet = 0m;
				this.det_vicmsefet = 0m;
				this.det_vbcufdest = 0m;
				this.det_pfcpufdest = 0m;
				this.det_picmsufdest = 0m;
				this.det_picmsinter = 0m;
				this.det_picmsinterpart = 0m;
				this.det_vfcpufdest = 0m;
				this.det_vicmsufdest = 0m;
				this.det_vicmsufremet = 0m;
				this.det_vbcfcpufdest = 0m;
				this.det_ipi_cnpjprod = string.Empty;
				this.det_ipi_cselo = string.Empty;
				this.det_ipi_qselo = 0;
				this.det_ipi_cenq = string.Empty;
				this.det_ipi_cst = string.Empty;
				this.det_ipi_vbc = 0m;
				this.det_ipi_pipi = 0m;
				this.det_ipi_vunid = 0m;
				this.det_ipi_qunid = 0m;
				this.det_ipi_vipi = 0m;
				// The habilitar flags go back to false so the next item starts with its optional
				// groups empty.
				this.det_ii_habilitar = false;
				this.det_ii_vbc = 0m;
				this.det_ii_vdespadu = 0m;
				this.det_ii_vii = 0m;
				this.det_ii_viof = 0m;
				this.det_pis_cst = 0;
				this.det_pis_vbc = 0m;
				this.det_pis_ppis = 0m;
				this.det_pis_vpis = 0m;
				this.det_pis_qbcprod = 0m;
				this.det_pis_valiqprod = 0m;
				this.det_pisst_vbc = 0m;
				this.det_pisst_ppis = 0m;
				this.det_pisst_vpis = 0m;
				this.det_pisst_qbcprod = 0m;
				this.det_pisst_valiqprod = 0m;
				this.det_cofins_cst = 0;
				this.det_cofins_vbc = 0m;
				this.det_cofins_pcofins = 0m;
				this.det_cofins_vcofins = 0m;
				this.det_cofins_qbcprod = 0m;
				this.det_cofins_valiqprod = 0m;
				this.det_cofinsst_vbc = 0m;
				this.det_cofinsst_pcofins = 0m;
				this.det_cofinsst_vcofins = 0m;
				this.det_cofinsst_qbcprod = 0m;
				this.det_cofinsst_valiqprod = 0m;
				this.det_issqn_habilitar = false;
				this.det_issqn_vbc = 0m;
				this.det_issqn_valiq = 0m;
				this.det_issqn_vissqn = 0m;
				this.det_issqn_cmunfg = 0;
				this.det_issqn_clistserv = 0;
				this.det_issqn_vdeducao = 0m;
				this.det_issqn_voutro = 0m;
				this.det_issqn_vdescincond = 0m;
				this.det_issqn_vdesccond = 0m;
				this.det_issqn_vissret = 0m;
				this.det_issqn_indiss = 0;
				this.det_issqn_cservico = string.Empty;
				this.det_issqn_cmun = 0;
				this.det_issqn_cpais = 0;
				this.det_issqn_nprocesso = string.Empty;
				this.det_issqn_indincentivo = 0;
				this.det_impdevol_habilitar = false;
				this.det_impdevol_pdevol = 0m;
				this.det_impdevol_vipidevol = 0m;
			}
		}

		/// <summary>
		/// Totals section, one row. Properties only pass values through Converte.CDecimal, and
		/// GerarTotal formats them into a fresh tabTotal table.
		/// </summary>
		public class Total : Estrutura
		{
			public Total()
			{
			}

			private Valida xValida = new Valida();

			/// <summary>
			/// 42 string columns: main totals, ISSQN totals and retained amounts, matched by
			/// position in GerarTotal.
			/// </summary>
			public DataTable TabTotal()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tabTotal"
					};
					dataTable.Columns.Add("total_vbc", typeof(string));
					dataTable.Columns.Add("total_vicms", typeof(string));
					dataTable.Columns.Add("total_vicmsdeson", typeof(string));
					dataTable.Columns.Add("total_vfcp", typeof(string));
					dataTable.Columns.Add("total_vbcst", typeof(string));
					dataTable.Columns.Add("total_vst", typeof(string));
					dataTable.Columns.Add("total_vfcpst", typeof(string));
					dataTable.Columns.Add("total_vfcpstret", typeof(string));
					dataTable.Columns.Add("total_vprod", typeof(string));
					dataTable.Columns.Add("total_vfrete", typeof(string));
					dataTable.Columns.Add("total_vseg", typeof(string));
					dataTable.Columns.Add("total_vdesc", typeof(string));
					dataTable.Columns.Add("total_vii", typeof(string));
					dataTable.Columns.Add("total_vipi", typeof(string));
					dataTable.Columns.Add("total_vipidevol", typeof(string));
					dataTable.Columns.Add("total_vpis", typeof(string));
					dataTable.Columns.Add("total_vcofins", typeof(string));
					dataTable.Columns.Add("total_voutro", typeof(string));
					dataTable.Columns.Add("total_vnf", typeof(string));
					dataTable.Columns.Add("total_vtottrib", typeof(string));
					dataTable.Columns.Add("total_vfcpufdest", typeof(string));
					dataTable.Columns.Add("total_vicmsufdest", typeof(string));
					dataTable.Columns.Add("total_vicmsufremet", typeof(string));
					dataTable.Columns.Add("total_issqn_vserv", typeof(string));
					dataTable.Columns.Add("total_issqn_vbc", typeof(string));
					dataTable.Columns.Add("total_issqn_viss", typeof(string));
					dataTable.Columns.Add("total_issqn_vpis", typeof(string));
					dataTable.Columns.Add("total_issqn_vcofins", typeof(string));
					dataTable.Columns.Add("total_issqn_dcompet", typeof(string));
					dataTable.Columns.Add("total_issqn_vdeducao", typeof(string));
					dataTable.Columns.Add("total_issqn_voutro", typeof(string));
					dataTable.Columns.Add("total_issqn_vdescincond", typeof(string));
					dataTable.Columns.Add("total_issqn_vcdesccond", typeof(string));
					dataTable.Columns.Add("total_issqn_vissret", typeof(string));
					dataTable.Columns.Add("total_issqn_cregtrib", typeof(string));
					dataTable.Columns.Add("total_rettrib_vretpis", typeof(string));
					dataTable.Columns.Add("total_rettrib_vretcofins", typeof(string));
					dataTable.Columns.Add("total_rettrib_vretcsll", typeof(string));
					dataTable.Columns.Add("total_rettrib_vbcirrf", typeof(string));
					dataTable.Columns.Add("total_rettrib_virrf", typeof(string));
					dataTable.Columns.Add("total_rettrib_vbcretprev", typeof(string));
					dataTable.Columns.Add("total_rettrib_vretprev", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela Total. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// Converte.CDecimal with 2 runs on both set and get, as it does for every decimal
			/// property in this class.
			/// </summary>
			public decimal Total_vBC
			{
				get
				{
					return Converte.CDecimal(this.total_vbc, 2);
				}
				set
				{
					this.total_vbc = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vICMS
			{
				get
				{
					return Converte.CDecimal(this.total_vicms, 2);
				}
				set
				{
					this.total_vicms = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vICMSDeson
			{
				get
				{
					return Converte.CDecimal(this.total_vicmsdeson, 2);
				}
				set
				{
					this.total_vicmsdeson = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vFCP
			{
				get
				{
					return Converte.CDecimal(this.total_vfcp, 2);
				}
				set
				{
					this.total_vfcp = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vBCST
			{
				get
				{
					return Converte.CDecimal(this.total_vbcst, 2);
				}
				set
				{
					this.total_vbcst = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vST
			{
				get
				{
					return Converte.CDecimal(this.total_vst, 2);
				}
				set
				{
					this.total_vst = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vFCPST
			{
				get
				{
					return Converte.CDecimal(this.total_vfcpst, 2);
				}
				set
				{
					this.total_vfcpst = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vFCPSTRet
			{
				get
				{
					return Converte.CDecimal(this.total_vfcpstret, 2);
				}
				set
				{
					this.total_vfcpstret = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vProd
			{
				get
				{
					return Converte.CDecimal(this.total_vprod, 2);
				}
				set
				{
					this.total_vprod = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vFrete
			{
				get
				{
					return Converte.CDecimal(this.total_vfrete, 2);
				}
				set
				{
					this.total_vfrete = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vSeg
			{
				get
				{
					return Converte.CDecimal(this.total_vseg, 2);
				}
				set
				{
					this.total_vseg = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vDesc
			{
				get
				{
					return Converte.CDecimal(this.total_vdesc, 2);
				}
				set
				{
					this.total_vdesc = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vFcpUFDest
			{
				get
				{
					return Converte.CDecimal(this.total_vfcpufdest, 2);
				}
				set
				{
					this.total_vfcpufdest = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vIcmsUFDest
			{
				get
				{
					return Converte.CDecimal(this.total_vicmsufdest, 2);
				}
				set
				{
					this.total_vicmsufdest = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vIcmsUFRemet
			{
				get
				{
					return Converte.CDecimal(this.total_vicmsufremet, 2);
				}
				set
				{
					this.total_vicmsufremet = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vII
			{
				get
				{
					return Converte.CDecimal(this.total_vii, 2);
				}
				set
				{
					this.total_vii = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vIPI
			{
				get
				{
					return Converte.CDecimal(this.total_vipi, 2);
				}
				set
				{
					this.total_vipi = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vIPIDevol
			{
				get
				{
					return Converte.CDecimal(this.total_vipidevol, 2);
				}
				set
				{
					this.total_vipidevol = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vPIS
			{
				get
				{
					return Converte.CDecimal(this.total_vpis, 2);
				}
				set
				{
					this.total_vpis = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vCOFINS
			{
				get
				{
					return Converte.CDecimal(this.total_vcofins, 2);
				}
				set
				{
					this.total_vcofins = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vOutro
			{
				get
				{
					return Converte.CDecimal(this.total_voutro, 2);
				}
				set
				{
					this.total_voutro = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vTotTrib
			{
				get
				{
					return Converte.CDecimal(this.total_vtottrib, 2);
				}
				set
				{
					this.total_vtottrib = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_vNF
			{
				get
				{
					return Converte.CDecimal(this.total_vnf, 2);
				}
				set
				{
					this.total_vnf = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_Issqn_vServ
			{
				get
				{
					return Converte.CDecimal(this.total_issqn_vserv, 2);
				}
				set
				{
					this.total_issqn_vserv = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_Issqn_vBC
			{
				get
				{
					return Converte.CDecimal(this.total_issqn_vbc, 2);
				}
				set
				{
					this.total_issqn_vbc = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_Issqn_vISS
			{
				get
				{
					return Converte.CDecimal(this.total_issqn_viss, 2);
				}
				set
				{
					this.total_issqn_viss = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_Issqn_vPIS
			{
				get
				{
					return Converte.CDecimal(this.total_issqn_vpis, 2);
				}
				set
				{
					this.total_issqn_vpis = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_Issqn_vCOFINS
			{
				get
				{
					return Converte.CDecimal(this.total_issqn_vcofins, 2);
				}
				set
				{
					this.total_issqn_vcofins = Converte.CDecimal(value, 2);
				}
			}

			/// <summary>
			/// Non-nullable: if never set, GerarTotal still formats DateTime's default value into
			/// total_issqn_dcompet.
			/// </summary>
			public DateTime Total_Issqn_dCompet
			{
				get
				{
					// Converte.CDate(…, false) is applied on read as well as on write.
					return Converte.CDate(this.total_issqn_dcompet, false);
				}
				set
				{
					this.total_issqn_dcompet = Converte.CDate(value, false);
				}
			}

			public decimal Total_Issqn_vDeducao
			{
				get
				{
					return Converte.CDecimal(this.total_issqn_vdeducao, 2);
				}
				set
				{
					this.total_issqn_vdeducao = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_Issqn_vOutro
			{
				get
				{
					return Converte.CDecimal(this.total_issqn_voutro, 2);
				}
				set
				{
					this.total_issqn_voutro = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_Issqn_vDescIncond
			{
				get
				{
					return Converte.CDecimal(this.total_issqn_vdescincond, 2);
				}
				set
				{
					this.total_issqn_vdescincond = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_Issqn_vDescCond
			{
				get
				{
					return Converte.CDecimal(this.total_issqn_vdesccond, 2);
				}
				set
				{
					this.total_issqn_vdesccond = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_Issqn_vISSRet
			{
				get
				{
					return Converte.CDecimal(this.total_issqn_vissret, 2);
				}
				set
				{
					this.total_issqn_vissret = Converte.CDecimal(value, 2);
				}
			}

			/// <summary>
			/// Zero counts as absent: GerarTotal writes "" for it and writes other values with
			/// plain ToString.
			/// </summary>
			public int Total_Issqn_cRegTrib
			{
				get
				{
					return Converte.CInt(this.total_issqn_cregtrib);
				}
				set
				{
					this.total_issqn_cregtrib = Converte.CInt(value);
				}
			}

			public decimal Total_RetTrib_vRetPis
			{
				get
				{
					return Converte.CDecimal(this.total_rettrib_vretpis, 2);
				}
				set
				{
					this.total_rettrib_vretpis = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_RetTrib_vRetCofins
			{
				get
				{
					return Converte.CDecimal(this.total_rettrib_vretcofins, 2);
				}
				set
				{
					this.total_rettrib_vretcofins = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_RetTrib_vRetCSLL
			{
				get
				{
					return Converte.CDecimal(this.total_rettrib_vretcsll, 2);
				}
				set
				{
					this.total_rettrib_vretcsll = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_RetTrib_vBCIRFF
			{
				get
				{
					return Converte.CDecimal(this.total_rettrib_vbcirrf, 2);
				}
				set
				{
					this.total_rettrib_vbcirrf = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_RetTrib_vIRFF
			{
				get
				{
					return Converte.CDecimal(this.total_rettrib_virrf, 2);
				}
				set
				{
					this.total_rettrib_virrf = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_RetTrib_vBCRetPrev
			{
				get
				{
					return Converte.CDecimal(this.total_rettrib_vbcretprev, 2);
				}
				set
				{
					this.total_rettrib_vbcretprev = Converte.CDecimal(value, 2);
				}
			}

			public decimal Total_RetTrib_vRetPrev
			{
				get
				{
					return Converte.CDecimal(this.total_rettrib_vretprev, 2);
				}
				set
				{
					this.total_rettrib_vretprev = Converte.CDecimal(value, 2);
				}
			}

			private decimal total_vbc;

			private decimal total_vicms;

			private decimal total_vicmsdeson;

			private decimal total_vfcp;

			private decimal total_vbcst;

			private decimal total_vst;

			private decimal total_vfcpst;

			private decimal total_vfcpstret;

			private decimal total_vprod;

			private decimal total_vfrete;

			private decimal total_vseg;

			private decimal total_vdesc;

			private decimal total_vii;

			private decimal total_vipi;

			private decimal total_vipidevol;

			private decimal total_vpis;

			private decimal total_vcofins;

			private decimal total_voutro;

			private decimal total_vnf;

			private decimal total_vtottrib;

			private decimal total_vfcpufdest;

			private decimal total_vicmsufdest;

			private decimal total_vicmsufremet;

			private decimal total_issqn_vserv;

			private decimal total_issqn_vbc;

			private decimal total_issqn_viss;

			private decimal total_issqn_vpis;

			private decimal total_issqn_vcofins;

			private DateTime total_issqn_dcompet;

			private decimal total_issqn_vdeducao;

			private decimal total_issqn_voutro;

			private decimal total_issqn_vdescincond;

			private decimal total_issqn_vdesccond;

			private decimal total_issqn_vissret;

			private int total_issqn_cregtrib;

			private decimal total_rettrib_vretpis;

			private decimal total_rettrib_vretcofins;

			private decimal total_rettrib_vretcsll;

			private decimal total_rettrib_vbcirrf;

			private decimal total_rettrib_virrf;

			private decimal total_rettrib_vbcretprev;

			private decimal total_rettrib_vretprev;

			/// <summary>
			/// Builds the single-row tabTotal table. There is no validator gate, because no setter
			/// in this class calls xValida.
			/// </summary>
			public DataTable GerarTotal()
			{
				try
				{
					DataTable dataTable = this.TabTotal();
					// Set to 1 only when TabTotal failed and returned null.
					if (this.RetNumero == 1)
					{
						return null;
					}
					// The first 23 values use ToString("0.00") and the rest use
					// Converte.CStringDecimal with 2, each followed by replacing "," with ".". So
					// "1234,50" from a comma-decimal culture becomes "1234.50". dCompet is
					// formatted through CStringDate with the Iso option and "-".
					dataTable.Rows.Add(new object[]
					{
						this.Total_vBC.ToString("0.00").Replace(",", "."),
						this.Total_vICMS.ToString("0.00").Replace(",", "."),
						this.Total_vICMSDeson.ToString("0.00").Replace(",", "."),
						this.Total_vFCP.ToString("0.00").Replace(",", "."),
						this.Total_vBCST.ToString("0.00").Replace(",", "."),
						this.Total_vST.ToString("0.00").Replace(",", "."),
						this.Total_vFCPST.ToString("0.00").Replace(",", "."),
						this.Total_vFCPSTRet.ToString("0.00").Replace(",", "."),
						this.Total_vProd.ToString("0.00").Replace(",", "."),
						this.Total_vFrete.ToString("0.00").Replace(",", "."),
						this.Total_vSeg.ToString("0.00").Replace(",", "."),
						this.Total_vDesc.ToString("0.00").Replace(",", "."),
						this.Total_vII.ToString("0.00").Replace(",", "."),
						this.Total_vIPI.ToString("0.00").Replace(",", "."),
						this.Total_vIPIDevol.ToString("0.00").Replace(",", "."),
						this.Total_vPIS.ToString("0.00").Replace(",", "."),
						this.Total_vCOFINS.ToString("0.00").Replace(",", "."),
						this.Total_vOutro.ToString("0.00").Replace(",", "."),
						this.Total_vNF.ToString("0.00").Replace(",", "."),
						this.Total_vTotTrib.ToString("0.00").Replace(",", "."),
						this.Total_vFcpUFDest.ToString("0.00").Replace(",", "."),
						this.Total_vIcmsUFDest.ToString("0.00").Replace(",", "."),
						this.Total_vIcmsUFRemet.ToString("0.00").Replace(",", "."),
						Converte.CStringDecimal(this.Total_Issqn_vServ, 2).Replace(",", "."),
						Converte.CStringDecimal(this.Total_Issqn_vBC, 2).Replace(",", "."),
						Converte.CStringDecimal(this.Total_Issqn_vISS, 2).Replace(",", "."),
						Converte.CStringDecimal(this.Total_Issqn_vPIS, 2).Replace(",", "."),
						Converte.CStringDecimal(this.Total_Issqn_vCOFINS, 2).Replace(",", "."),
						Converte.CStringDate(this.Total_Issqn_dCompet, Converte.TipoData.Iso, "-"),
						Converte.CStringDecimal(this.Total_Issqn_vDeducao, 2).Replace(",", "."),
						Converte.CStringDecimal(this.Total_Issqn_vOutro, 2).Replace(",", "."),
						Converte.CStringDecimal(this.Total_Issqn_vDescIncond, 2).Replace(",", "."),
						Converte.CStringDecimal(this.Total_Issqn_vDescCond, 2).Replace(",", "."),
						Converte.CStringDecimal(this.Total_Issqn_vISSRet, 2).Replace(",", "."),
						(this.Total_Issqn_cRegTrib == 0) ? "" : this.Total_Issqn_cRegTrib.ToString(),
						Converte.CStringDecimal(this.Total_RetTrib_vRetPis, 2).Replace(",", "."),
						Converte.CStringDecimal(this.Total_RetTrib_vRetCofins, 2).Replace(",", "."),
						Converte.CStringDecimal(this.Total_RetTrib_vRetCSLL, 2).Replace(",", "."),
						Converte.CStringDecimal(this.Total_RetTrib_vBCIRFF, 2).Replace(",", "."),
						Converte.CStringDecimal(this.Total_RetTrib_vIRFF, 2).Replace(",", "."),
						Converte.CStringDecimal(this.Total_RetTrib_vBCRetPrev, 2).Replace(",", "."),
						Converte.CStringDecimal(this.Total_RetTrib_vRetPrev, 2).Replace(",", ".")
					});
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela Total. Erro: " + exception.Message;
					return null;
				}
			}
		}

		/// <summary>
		/// Transport section, one row; none of its setters validate.
		/// </summary>
		public class Transp : Estrutura
		{
			public Transp()
			{
			}

			private Valida xValida = new Valida();

			/// <summary>
			/// 11 string columns, transporter fields then vehicle fields, matched by position in
			/// GerarTransp.
			/// </summary>
			public DataTable TabTransp()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tabTransp"
					};
					dataTable.Columns.Add("transp_modfrete", typeof(string));
					dataTable.Columns.Add("transp_cnpj", typeof(string));
					dataTable.Columns.Add("transp_cpf", typeof(string));
					dataTable.Columns.Add("transp_xnome", typeof(string));
					dataTable.Columns.Add("transp_ie", typeof(string));
					dataTable.Columns.Add("transp_xender", typeof(string));
					dataTable.Columns.Add("transp_xmun", typeof(string));
					dataTable.Columns.Add("transp_uf", typeof(string));
					dataTable.Columns.Add("veic_placa", typeof(string));
					dataTable.Columns.Add("veic_uf", typeof(string));
					dataTable.Columns.Add("veic_rntc", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela Transp. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// Written as an int into a string column, without padding.
			/// </summary>
			public int Transp_modFrete
			{
				get
				{
					return this.transp_modfrete;
				}
				set
				{
					this.transp_modfrete = Converte.CInt(value);
				}
			}

			/// <summary>
			/// Unlike the other CNPJ setters, no Replace calls run before the CString with 14, so
			/// formatted input reaches LimpaString with its ".", "/" and "-".
			/// </summary>
			public string Transp_CNPJ
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.transp_cnpj, 14));
				}
				set
				{
					this.transp_cnpj = ZenlenexXml.LimpaString(Converte.CString(value, 14));
				}
			}

			public string Transp_CPF
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.transp_cpf, 11));
				}
				set
				{
					this.transp_cpf = ZenlenexXml.LimpaString(Converte.CString(value, 11));
				}
			}

			public string Transp_xNome
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.transp_xnome, 60));
				}
				set
				{
					this.transp_xnome = ZenlenexXml.LimpaString(Converte.CString(value, 60));
				}
			}

			/// <summary>
			/// Reading while the field is empty stores "ISENTO" before returning, as Emit_IE does.
			/// Setting an empty string makes the next read return "ISENTO" again.
			/// </summary>
			public string Transp_IE
			{
				get
				{
					if (this.transp_ie.ToString() == string.Empty)
					{
						this.transp_ie = "ISENTO";
					}
					return this.transp_ie;
				}
				set
				{
					this.transp_ie = Converte.CString(value, 14);
				}
			}

			public string Transp_xEnder
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.transp_xender, 60));
				}
				set
				{
					this.transp_xender = ZenlenexXml.LimpaString(Converte.CString(value, 60));
				}
			}

			public string Transp_xMun
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.transp_xmun, 60));
				}
				set
				{
					this.transp_xmun = ZenlenexXml.LimpaString(Converte.CString(value, 60));
				}
			}

			public string Transp_UF
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.transp_uf, 2));
				}
				set
				{
					this.transp_uf = ZenlenexXml.LimpaString(Converte.CString(value, 2));
				}
			}

			public string Veic_placa
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.veic_placa, 8));
				}
				set
				{
					this.veic_placa = ZenlenexXml.LimpaString(Converte.CString(value, 8));
				}
			}

			public string Veic_UF
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.veic_uf, 2));
				}
				set
				{
					this.veic_uf = ZenlenexXml.LimpaString(Converte.CString(value, 2));
				}
			}

			public string Veic_RNTC
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.veic_rntc, 20));
				}
				set
				{
					this.veic_rntc = ZenlenexXml.LimpaString(Converte.CString(value, 20));
				}
			}

			private int transp_modfrete;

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
			/// Builds tabTransp with one row. Values come through the getters, so text fields are
			/// cleaned and Transp_IE yields "ISENTO" if unset.
			/// </summary>
			public DataTable GerarTransp()
			{
				try
				{
					DataTable dataTable = this.TabTransp();
					if (this.RetNumero == 1)
					{
						return null;
					}
					// 11 values in column order.
					dataTable.Rows.Add(new object[]
					{
						this.Transp_modFrete,
						this.Transp_CNPJ,
						this.Transp_CPF,
						this.Transp_xNome,
						this.Transp_IE,
						this.Transp_xEnder,
						this.Transp_xMun,
						this.Transp_UF,
						this.Veic_placa,
						this.Veic_UF,
						this.Veic_RNTC
					});
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela Transp. Erro: " + exception.Message;
					return null;
				}
			}
		}

		/// <summary>
		/// Volumes, several rows per note. The caller makes one table with TabVol; for each volume
		/// it sets properties, calls GerarVol and then LimparVariaveisVol.
		/// </summary>
		public class Vol : Estrutura
		{
			public Vol()
			{
			}

			private Valida xValida = new Valida();

			/// <summary>
			/// Six string columns matched by position in GerarVol.
			/// </summary>
			public DataTable TabVol()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tabVol"
					};
					dataTable.Columns.Add("vol_qvol", typeof(string));
					dataTable.Columns.Add("vol_esp", typeof(string));
					dataTable.Columns.Add("vol_marca", typeof(string));
					dataTable.Columns.Add("vol_nvol", typeof(string));
					dataTable.Columns.Add("vol_pesol", typeof(string));
					dataTable.Columns.Add("vol_pesob", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela Vol. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// Stored as an int; GerarVol prints it through CStringDecimal with 0.
			/// </summary>
			public int Vol_qVol
			{
				get
				{
					return this.vol_qvol;
				}
				set
				{
					this.vol_qvol = Converte.CInt(value);
				}
			}

			public string Vol_esp
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.vol_esp, 60));
				}
				set
				{
					this.vol_esp = ZenlenexXml.LimpaString(Converte.CString(value, 60));
				}
			}

			public string Vol_marca
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.vol_marca, 60));
				}
				set
				{
					this.vol_marca = ZenlenexXml.LimpaString(Converte.CString(value, 60));
				}
			}

			public string Vol_nVol
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.vol_nvol, 60));
				}
				set
				{
					this.vol_nvol = ZenlenexXml.LimpaString(Converte.CString(value, 60));
				}
			}

			/// <summary>
			/// Weights keep 3 decimals on both set and get, matching the 3 used when GerarVol
			/// prints them.
			/// </summary>
			public decimal Vol_pesoL
			{
				get
				{
					return Converte.CDecimal(this.vol_pesol, 3);
				}
				set
				{
					this.vol_pesol = Converte.CDecimal(value, 3);
				}
			}

			public decimal Vol_pesoB
			{
				get
				{
					return Converte.CDecimal(this.vol_pesob, 3);
				}
				set
				{
					this.vol_pesob = Converte.CDecimal(value, 3);
				}
			}

			private int vol_qvol;

			private string vol_esp = string.Empty;

			private string vol_marca = string.Empty;

			private string vol_nvol = string.Empty;

			private decimal vol_pesol;

			private decimal vol_pesob;

			/// <summary>
			/// Appends one row; failure shows only through RetNumero and RetTexto.
			/// </summary>
			public void GerarVol(DataTable xTab_Vol)
			{
				try
				{
					// Each printed number has "," replaced by ".", so a weight printed as "12,500"
					// ends up as "12.500".
					xTab_Vol.Rows.Add(new object[]
					{
						Converte.CStringDecimal(this.Vol_qVol, 0).Replace(",", "."),
						this.Vol_esp,
						this.Vol_marca,
						this.Vol_nVol,
						Converte.CStringDecimal(this.Vol_pesoL, 3).Replace(",", "."),
						Converte.CStringDecimal(this.Vol_pesoB, 3).Replace(",", ".")
					});
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela Vol. Erro: " + exception.Message;
				}
			}

			/// <summary>
			/// Uses the setters, so the strings go through CString and LimpaString again.
			/// </summary>
			public void LimparVariaveisVol()
			{
				// Resets the count to 1, while a new Vol starts with 0 because vol_qvol has no
				// initializer.
				this.Vol_qVol = 1;
				this.Vol_esp = string.Empty;
				this.Vol_marca = string.Empty;
				this.Vol_nVol = string.Empty;
				this.Vol_pesoL = decimal.Zero;
				this.Vol_pesoB = decimal.Zero;
			}
		}

		/// <summary>
		/// Billing header, one row. GerarCob derives the discount column from the two stored
		/// amounts.
		/// </summary>
		public class Cobr : Estrutura
		{
			public Cobr()
			{
			}

			private Valida xValida = new Valida();

			/// <summary>
			/// Four string columns; cobr_vdesc has no property of its own and is computed in
			/// GerarCob.
			/// </summary>
			public DataTable TabCob()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tabCob"
					};
					dataTable.Columns.Add("cobr_nfat", typeof(string));
					dataTable.Columns.Add("cobr_vorig", typeof(string));
					dataTable.Columns.Add("cobr_vdesc", typeof(string));
					dataTable.Columns.Add("cobr_vliq", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela Cob. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// CString with 60 on set; returned as stored.
			/// </summary>
			public string Cobr_nFat
			{
				get
				{
					return this.cobr_nfat;
				}
				set
				{
					this.cobr_nfat = Converte.CString(value, 60);
				}
			}

			public decimal Cobr_vOrig
			{
				get
				{
					return Converte.CDecimal(this.cobr_vorig, 2);
				}
				set
				{
					this.cobr_vorig = Converte.CDecimal(value, 2);
				}
			}

			/// <summary>
			/// Net amount. Together with Cobr_vOrig it determines the discount column.
			/// </summary>
			public decimal Cobr_vLiq
			{
				get
				{
					return Converte.CDecimal(this.cobr_vliq, 2);
				}
				set
				{
					this.cobr_vliq = Converte.CDecimal(value, 2);
				}
			}

			private string cobr_nfat = string.Empty;

			private decimal cobr_vorig;

			private decimal cobr_vliq;

			/// <summary>
			/// Builds tabCob with one row. The discount is vOrig minus vLiq passed through
			/// Converte.CDecimal with 2. vOrig 100.00 with vLiq 92.50 gives "7.50", and a vLiq
			/// larger than vOrig gives a negative figure such as "-5.00".
			/// </summary>
			public DataTable GerarCob()
			{
				try
				{
					DataTable dataTable = this.TabCob();
					if (this.RetNumero == 1)
					{
						return null;
					}
					// All three amounts use "0.00", with the decimal comma turned into a dot.
					dataTable.Rows.Add(new object[]
					{
						this.Cobr_nFat,
						this.Cobr_vOrig.ToString("0.00").Replace(",", "."),
						Converte.CDecimal(this.Cobr_vOrig - this.Cobr_vLiq, 2).ToString("0.00").Replace(",", "."),
						this.Cobr_vLiq.ToString("0.00").Replace(",", ".")
					});
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela Cob. Erro: " + exception.Message;
					return null;
				}
			}
		}

		/// <summary>
		/// Installments, several rows per note. The caller makes one table with TabDup; for each
		/// installment it runs the setters, GerarDup and LimparVariaveisDup.
		/// </summary>
		public class Dup : Estrutura
		{
			public Dup()
			{
			}

			private Valida xValida = new Valida();

			public DataTable TabDup()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tabDup"
					};
					dataTable.Columns.Add("dup_ndup", typeof(string));
					dataTable.Columns.Add("dup_dvenc", typeof(string));
					dataTable.Columns.Add("dup_vdup", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela Dup. Erro: " + exception.Message;
					return null;
				}
			}

			public string Dup_nDup
			{
				get
				{
					return Converte.CString(this.dup_ndup, 60);
				}
				set
				{
					this.dup_ndup = Converte.CString(value, 60);
				}
			}

			/// <summary>
			/// Stored through Converte.CDate(value, false); the getter returns the field as is.
			/// </summary>
			public DateTime Dup_dVenc
			{
				get
				{
					return this.dup_dvenc;
				}
				set
				{
					this.dup_dvenc = Converte.CDate(value, false);
				}
			}

			public decimal Dup_vDup
			{
				get
				{
					return Converte.CDecimal(this.dup_vdup, 2);
				}
				set
				{
					this.dup_vdup = Converte.CDecimal(value, 2);
				}
			}

			private string dup_ndup = string.Empty;

			private DateTime dup_dvenc;

			private decimal dup_vdup;

			/// <summary>
			/// Appends one row; there is no validation gate.
			/// </summary>
			public void GerarDup(DataTable xTab_Dup)
			{
				try
				{
					// The due date is formatted with CStringDate using the Iso option and "-", and
					// the amount with "0.00" and a dot.
					xTab_Dup.Rows.Add(new object[]
					{
						this.Dup_nDup.ToString(),
						Converte.CStringDate(this.Dup_dVenc, Converte.TipoData.Iso, "-"),
						this.Dup_vDup.ToString("0.00").Replace(",", ".")
					});
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela Dup. Erro: " + exception.Message;
				}
			}

			/// <summary>
			/// Resets the number and the amount through their setters but leaves Dup_dVenc alone,
			/// so the next row keeps the previous due date unless a new one is assigned.
			/// </summary>
			public void LimparVariaveisDup()
			{
				this.Dup_nDup = string.Empty;
				this.Dup_vDup = decimal.Zero;
			}
		}

		/// <summary>
		/// Additional information, one row with two free-text fields.
		/// </summary>
		public class InfAdic : Estrutura
		{
			public InfAdic()
			{
			}

			private Valida xValida = new Valida();

			/// <summary>
			/// Two string columns, filled in order by GerarInfAdic.
			/// </summary>
			public DataTable TabInfAdic()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tabInfAdic"
					};
					dataTable.Columns.Add("infadic_infadfisco", typeof(string));
					dataTable.Columns.Add("infadic_infcpl", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela InfAdic. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// Cleaned after CString with 2000 when set; returned as stored.
			/// </summary>
			public string Infadic_infAdFisco
			{
				get
				{
					return this.infadic_infadfisco;
				}
				set
				{
					this.infadic_infadfisco = ZenlenexXml.LimpaString(Converte.CString(value, 2000));
				}
			}

			/// <summary>
			/// Same treatment with 5000.
			/// </summary>
			public string Infadic_infCpl
			{
				get
				{
					return this.infadic_infcpl;
				}
				set
				{
					this.infadic_infcpl = ZenlenexXml.LimpaString(Converte.CString(value, 5000));
				}
			}

			private string infadic_infadfisco = string.Empty;

			private string infadic_infcpl = string.Empty;

			/// <summary>
			/// Builds tabInfAdic with one row; there is no validation gate.
			/// </summary>
			public DataTable GerarInfAdic()
			{
				try
				{
					DataTable dataTable = this.TabInfAdic();
					if (this.RetNumero == 1)
					{
						return null;
					}
					dataTable.Rows.Add(new object[]
					{
						this.Infadic_infAdFisco,
						this.Infadic_infCpl
					});
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela InfAdic. Erro: " + exception.Message;
					return null;
				}
			}
		}

		/// <summary>
		/// Repeatable rows, each with a product Guid and its own DI Guid. Adi rows have a Guid
		/// column of the same type as di_iddi.
		/// </summary>
		public class DI : Estrutura
		{
			public DI()
			{
			}

			private Valida xValida = new Valida();

			/// <summary>
			/// 13 columns, two Guids followed by 11 strings, matched by position in GerarDI.
			/// </summary>
			public DataTable TabDI()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tabDI"
					};
					dataTable.Columns.Add("di_idprod", typeof(Guid));
					dataTable.Columns.Add("di_iddi", typeof(Guid));
					dataTable.Columns.Add("di_ndi", typeof(string));
					dataTable.Columns.Add("di_ddi", typeof(string));
					dataTable.Columns.Add("di_xlocdesemb", typeof(string));
					dataTable.Columns.Add("di_ufdesemb", typeof(string));
					dataTable.Columns.Add("di_ddesemb", typeof(string));
					dataTable.Columns.Add("di_tpviatransp", typeof(string));
					dataTable.Columns.Add("di_vafrmm", typeof(string));
					dataTable.Columns.Add("di_tpintermedio", typeof(string));
					dataTable.Columns.Add("di_cnpj", typeof(string));
					dataTable.Columns.Add("di_ufterceiro", typeof(string));
					dataTable.Columns.Add("di_cexportador", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela DI. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// Normalized through Converte.CGuidEmpty; matching it to a Det_idProd value is left to
			/// the caller.
			/// </summary>
			public Guid Di_idProd
			{
				get
				{
					return this.di_idprod;
				}
				set
				{
					this.di_idprod = Converte.CGuidEmpty(value);
				}
			}

			/// <summary>
			/// Also normalized through CGuidEmpty, the same conversion Adi_idDI uses.
			/// </summary>
			public Guid Di_idDI
			{
				get
				{
					return this.di_iddi;
				}
				set
				{
					this.di_iddi = Converte.CGuidEmpty(value);
				}
			}

			public string Di_nDI
			{
				get
				{
					return Converte.CString(this.di_ndi, 10);
				}
				set
				{
					this.di_ndi = Converte.CString(value, 10);
				}
			}

			/// <summary>
			/// Non-nullable date: an unset value is formatted as DateTime's default value in the
			/// row.
			/// </summary>
			public DateTime Di_dDI
			{
				get
				{
					return this.di_ddi;
				}
				set
				{
					this.di_ddi = Converte.CDate(value, false);
				}
			}

			public string Di_xLocDesemb
			{
				get
				{
					return Converte.CString(this.di_xlocdesemb, 60);
				}
				set
				{
					this.di_xlocdesemb = Converte.CString(value, 60);
				}
			}

			public string Di_UFDesemb
			{
				get
				{
					return Converte.CString(this.di_ufdesemb, 2);
				}
				set
				{
					this.di_ufdesemb = Converte.CString(value, 2);
				}
			}

			public DateTime Di_dDesemb
			{
				get
				{
					return this.di_ddesemb;
				}
				set
				{
					this.di_ddesemb = Converte.CDate(value, false);
				}
			}

			/// <summary>
			/// Validated with the label "Via de Transporte - Tag DI"; GerarDI checks xValida when
			/// xValidar is true.
			/// </summary>
			public int Di_tpViaTransp
			{
				get
				{
					return this.di_tpviatransp;
				}
				set
				{
					this.di_tpviatransp = this.xValida.CValidaInt(Converte.CInt(value), "Via de Transporte - Tag DI");
				}
			}

			public decimal Di_vAFRMM
			{
				get
				{
					return this.di_vafrmm;
				}
				set
				{
					this.di_vafrmm = Converte.CDecimal(value, 2);
				}
			}

			public int Di_tpIntermedio
			{
				get
				{
					return this.di_tpintermedio;
				}
				set
				{
					this.di_tpintermedio = this.xValida.CValidaInt(Converte.CInt(value), "Tipo de Intermédio - Tag DI");
				}
			}

			public string Di_CNPJ
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.di_cnpj, 14));
				}
				set
				{
					value = Converte.CString(value, 30).Replace(".", "").Replace("/", "").Replace("-", "");
					this.di_cnpj = ZenlenexXml.LimpaString(Converte.CString(value, 14));
				}
			}

			public string Di_UFTerceiro
			{
				get
				{
					return Converte.CString(this.di_ufterceiro, 2);
				}
				set
				{
					this.di_ufterceiro = Converte.CString(value, 2);
				}
			}

			public string Di_cExportador
			{
				get
				{
					return Converte.CString(this.di_cexportador, 60);
				}
				set
				{
					this.di_cexportador = Converte.CString(value, 60);
				}
			}

			private Guid di_idprod = Guid.Empty;

			private Guid di_iddi = Guid.Empty;

			private string di_ndi = string.Empty;

			private DateTime di_ddi;

			private string di_xlocdesemb = string.Empty;

			private string di_ufdesemb = string.Empty;

			private DateTime di_ddesemb;

			private int di_tpviatransp;

			private decimal di_vafrmm;

			private int di_tpintermedio;

			private string di_cnpj = string.Empty;

			private string di_ufterceiro = string.Empty;

			private string di_cexportador = string.Empty;

			/// <summary>
			/// Appends one row to the caller's table after the optional validator gate. It reads
			/// the backing fields directly; the setters already applied the CString and cleaning
			/// calls the getters would repeat, so the text is the same.
			/// </summary>
			public void GerarDI(DataTable xTab_Di, bool xValidar = true)
			{
				if (xValidar && this.xValida.RetNumero == 1)
				{
					this.RetNumero = 1;
					this.RetTexto = this.xValida.RetTexto;
					return;
				}
				try
				{
					// Dates use CStringDate with Iso and "-". vAFRMM uses plain ToString after
					// CDecimal with 2, and the two int codes use default formatting.
					xTab_Di.Rows.Add(new object[]
					{
						this.Di_idProd,
						this.Di_idDI,
						this.di_ndi.ToString(),
						Converte.CStringDate(this.di_ddi, Converte.TipoData.Iso, "-"),
						this.di_xlocdesemb,
						this.di_ufdesemb,
						Converte.CStringDate(this.di_ddesemb, Converte.TipoData.Iso, "-"),
						this.di_tpviatransp.ToString(),
						Converte.CDecimal(this.di_vafrmm, 2).ToString().Replace(",", "."),
						this.di_tpintermedio.ToString(),
						this.di_cnpj,
						this.di_ufterceiro,
						this.di_cexportador
					});
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela DI. Erro: " + exception.Message;
				}
			}

			/// <summary>
			/// Clears every field directly, including both Guids and both dates, so the next DI
			/// starts from the same state as a new instance.
			/// </summary>
			public void LimparVariaveisDI()
			{
				this.di_idprod = Guid.Empty;
				this.di_iddi = Guid.Empty;
				this.di_ndi = string.Empty;
				this.di_ddi = default(DateTime);
				this.di_xlocdesemb = string.Empty;
				this.di_ufdesemb = string.Empty;
				this.di_ddesemb = default(DateTime);
				this.di_tpviatransp = 0;
				this.di_vafrmm = default(decimal);
				this.di_tpintermedio = 0;
				this.di_cnpj = string.Empty;
				this.di_ufterceiro = string.Empty;
				this.di_cexportador = string.Empty;
			}
		}

		/// <summary>
		/// Repeatable rows tied to a DI through the Adi_idDI Guid.
		/// </summary>
		public class Adi : Estrutura
		{
			public Adi()
			{
			}

			private Valida xValida = new Valida();

			/// <summary>
			/// One Guid column and five strings, filled by GerarAdi from the backing fields.
			/// </summary>
			public DataTable TabAdi()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tabAdi"
					};
					dataTable.Columns.Add("adi_iddi", typeof(Guid));
					dataTable.Columns.Add("adi_nadicao", typeof(string));
					dataTable.Columns.Add("adi_nseqadic", typeof(string));
					dataTable.Columns.Add("adi_cfabricante", typeof(string));
					dataTable.Columns.Add("adi_vdescdi", typeof(string));
					dataTable.Columns.Add("adi_ndraw", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela Adi. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// Normalized through Converte.CGuidEmpty, the same conversion used for Di_idDI.
			/// </summary>
			public Guid Adi_idDI
			{
				get
				{
					return this.adi_iddi;
				}
				set
				{
					this.adi_iddi = Converte.CGuidEmpty(value);
				}
			}

			public int Adi_nAdicao
			{
				get
				{
					return this.adi_nadicao;
				}
				set
				{
					this.adi_nadicao = Converte.CInt(value);
				}
			}

			/// <summary>
			/// Written with default int formatting.
			/// </summary>
			public int Adi_nSeqAdicC
			{
				get
				{
					return this.adi_nseqadic;
				}
				set
				{
					this.adi_nseqadic = Converte.CInt(value);
				}
			}

			public string Adi_cFabricante
			{
				get
				{
					return Converte.CString(this.adi_cfabricante, 60);
				}
				set
				{
					this.adi_cfabricante = Converte.CString(value, 60);
				}
			}

			public decimal Adi_vDescDI
			{
				get
				{
					return Converte.CDecimal(this.adi_vdescdi, 2);
				}
				set
				{
					this.adi_vdescdi = Converte.CDecimal(value, 2);
				}
			}

			public string Adi_nDraw
			{
				get
				{
					return Converte.CString(this.adi_ndraw, 11);
				}
				set
				{
					this.adi_ndraw = Converte.CString(value, 11);
				}
			}

			private Guid adi_iddi = Guid.Empty;

			private int adi_nadicao;

			private int adi_nseqadic;

			private string adi_cfabricante = string.Empty;

			private decimal adi_vdescdi;

			private string adi_ndraw = string.Empty;

			/// <summary>
			/// Appends one row with no validation gate; values come straight from the backing
			/// fields.
			/// </summary>
			public void GerarAdi(DataTable xTab_Adi)
			{
				try
				{
					// Only vDescDI gets a fixed format, "0.00", with the comma replaced by a dot.
					xTab_Adi.Rows.Add(new object[]
					{
						this.adi_iddi,
						this.adi_nadicao.ToString(),
						this.adi_nseqadic.ToString(),
						this.adi_cfabricante,
						this.adi_vdescdi.ToString("0.00").Replace(",", "."),
						this.adi_ndraw
					});
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela ADI. Erro: " + exception.Message;
				}
			}

			/// <summary>
			/// Resets through the setters and leaves Adi_idDI unchanged, so consecutive rows keep
			/// the same DI Guid until it is assigned again.
			/// </summary>
			public void LimparVariaveisAdi()
			{
				this.Adi_nAdicao = 0;
				this.Adi_nSeqAdicC = 0;
				this.Adi_cFabricante = string.Empty;
				this.Adi_vDescDI = decimal.Zero;
				this.Adi_nDraw = string.Empty;
			}
		}

		/// <summary>
		/// Repeatable rows, each carrying a product Guid of the same type as Det's.
		/// </summary>
		public class DetExport : Estrutura
		{
			public DetExport()
			{
			}

			private Valida xValida = new Valida();

			/// <summary>
			/// One Guid column and four strings, filled by GerarDetExport.
			/// </summary>
			public DataTable TabDetExport()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tabDetExport"
					};
					dataTable.Columns.Add("dex_idprod", typeof(Guid));
					dataTable.Columns.Add("dex_ndraw", typeof(string));
					dataTable.Columns.Add("dex_nre", typeof(string));
					dataTable.Columns.Add("dex_chnfe", typeof(string));
					dataTable.Columns.Add("dex_qexport", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela DetExport. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// Normalized through Converte.CGuidEmpty.
			/// </summary>
			public Guid Dex_idProd
			{
				get
				{
					return this.dex_idprod;
				}
				set
				{
					this.dex_idprod = Converte.CGuidEmpty(value);
				}
			}

			public string Dex_nDraw
			{
				get
				{
					return Converte.CString(this.dex_ndraw, 0);
				}
				set
				{
					this.dex_ndraw = Converte.CString(value, 0);
				}
			}

			public string Dex_nRE
			{
				get
				{
					return Converte.CString(this.dex_nre, 12);
				}
				set
				{
					this.dex_nre = Converte.CString(value, 12);
				}
			}

			public string Dex_chNFe
			{
				get
				{
					return Converte.CString(this.dex_chnfe, 44);
				}
				set
				{
					this.dex_chnfe = Converte.CString(value, 44);
				}
			}

			public decimal Dex_qExport
			{
				get
				{
					return Converte.CDecimal(this.dex_qexport, 4);
				}
				set
				{
					this.dex_qexport = Converte.CDecimal(value, 4);
				}
			}

			private Guid dex_idprod = Guid.Empty;

			private string dex_ndraw = string.Empty;

			private string dex_nre = string.Empty;

			private string dex_chnfe = string.Empty;

			private decimal dex_qexport;

			/// <summary>
			/// Appends one row from the backing fields; there is no validation gate.
			/// </summary>
			public void GerarDetExport(DataTable xTabDestExport)
			{
				try
				{
					// qExport is printed with plain ToString, so it shows the digits the stored
					// decimal carries, with a dot as separator.
					xTabDestExport.Rows.Add(new object[]
					{
						this.dex_idprod,
						this.dex_ndraw,
						this.dex_nre.ToString(),
						this.dex_chnfe,
						this.dex_qexport.ToString().Replace(",", ".")
					});
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela DetExport. Erro: " + exception.Message;
				}
			}

			/// <summary>
			/// Clears all five fields directly.
			/// </summary>
			public void LimparVariaveisDetExport()
			{
				this.dex_idprod = Guid.Empty;
				this.dex_ndraw = string.Empty;
				this.dex_nre = string.Empty;
				this.dex_chnfe = string.Empty;
				this.dex_qexport = default(decimal);
			}
		}

		/// <summary>
		/// Payments, several rows per note. Card rows carry a Guid column of the same type as
		/// pag_idpag.
		/// </summary>
		public class Pag : Estrutura
		{
			public Pag()
			{
			}

			private Valida xValida = new Valida();

			/// <summary>
			/// Sets both Namespace and TableName to "tagPag", unlike most Tab methods here, which
			/// set only Namespace.
			/// </summary>
			public DataTable TabPag()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tagPag",
						TableName = "tagPag"
					};
					dataTable.Columns.Add("pag_idpag", typeof(Guid));
					dataTable.Columns.Add("pag_tpag", typeof(string));
					dataTable.Columns.Add("pag_vpag", typeof(string));
					dataTable.Columns.Add("pag_vtroco", typeof(string));
					dataTable.Columns.Add("pag_xpag", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela Pag. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// Get and set both pass through Converte.CGuidEmpty.
			/// </summary>
			public Guid Pag_idPag
			{
				get
				{
					return Converte.CGuidEmpty(this.pag_idpag);
				}
				set
				{
					this.pag_idpag = Converte.CGuidEmpty(value);
				}
			}

			/// <summary>
			/// Written with "00" by GerarPag, so 1 becomes "01" and 15 stays "15".
			/// </summary>
			public int Pag_tPag
			{
				get
				{
					return Converte.CInt(this.pag_tpag);
				}
				set
				{
					this.pag_tpag = Converte.CInt(value);
				}
			}

			public decimal Pag_vPag
			{
				get
				{
					return Converte.CDecimal(this.pag_vpag, 2);
				}
				set
				{
					this.pag_vpag = Converte.CDecimal(value, 2);
				}
			}

			public decimal Pag_vTroco
			{
				get
				{
					return Converte.CDecimal(this.pag_vtroco, 2);
				}
				set
				{
					this.pag_vtroco = Converte.CDecimal(value, 2);
				}
			}

			public string Pag_xPag
			{
				get
				{
					return Converte.CString(this.pag_xpag, 60);
				}
				set
				{
					this.pag_xpag = Converte.CString(value, 60);
				}
			}

			private Guid pag_idpag = Guid.Empty;

			private int pag_tpag;

			private decimal pag_vpag;

			private decimal pag_vtroco;

			private string pag_xpag = string.Empty;

			/// <summary>
			/// Appends one payment row; there is no validation gate.
			/// </summary>
			public void GerarPag(DataTable xTagPag)
			{
				try
				{
					// vPag and vTroco use plain ToString, so their printed digits follow the
					// decimal's stored scale; commas become dots.
					xTagPag.Rows.Add(new object[]
					{
						this.Pag_idPag,
						this.Pag_tPag.ToString("00"),
						this.Pag_vPag.ToString().Replace(",", "."),
						this.Pag_vTroco.ToString().Replace(",", "."),
						this.Pag_xPag.ToString()
					});
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela Pag. Erro: " + exception.Message;
				}
			}

			/// <summary>
			/// Clears the fields directly, Guid included.
			/// </summary>
			public void LimparVariaveisPag()
			{
				this.pag_idpag = Guid.Empty;
				this.pag_tpag = 0;
				this.pag_vpag = default(decimal);
				this.pag_vtroco = default(decimal);
				this.pag_xpag = string.Empty;
			}
		}

		/// <summary>
		/// Repeatable card rows, added to a table from TabCard.
		/// </summary>
		public class Card : Estrutura
		{
			public Card()
			{
			}

			private Valida xValida = new Valida();

			/// <summary>
			/// Sets Namespace and TableName to "tagCard"; five columns, the first a Guid.
			/// </summary>
			public DataTable TabCard()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tagCard",
						TableName = "tagCard"
					};
					dataTable.Columns.Add("card_idpag", typeof(Guid));
					dataTable.Columns.Add("card_tpintegra", typeof(string));
					dataTable.Columns.Add("card_cnpj", typeof(string));
					dataTable.Columns.Add("card_tband", typeof(string));
					dataTable.Columns.Add("card_caut", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela Pag. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// Get and set both use Converte.CGuidEmpty, as Pag_idPag does.
			/// </summary>
			public Guid Card_idPag
			{
				get
				{
					return Converte.CGuidEmpty(this.card_idpag);
				}
				set
				{
					this.card_idpag = Converte.CGuidEmpty(value);
				}
			}

			public int Card_tpIntegra
			{
				get
				{
					return Converte.CInt(this.card_tpintegra);
				}
				set
				{
					this.card_tpintegra = Converte.CInt(value);
				}
			}

			/// <summary>
			/// Punctuation is stripped, then the value goes through CString with 14, is cleaned,
			/// and is validated with "CNPJ - Tag Card". GerarCard's gate reads that validator.
			/// </summary>
			public string Card_CNPJ
			{
				get
				{
					return ZenlenexXml.LimpaString(Converte.CString(this.card_cnpj, 14));
				}
				set
				{
					value = Converte.CString(value, 30).Replace(".", "").Replace("/", "").Replace("-", "");
					this.card_cnpj = this.xValida.CValidaString(ZenlenexXml.LimpaString(Converte.CString(value, 14)), "CNPJ - Tag Card");
				}
			}

			public int Card_tBand
			{
				get
				{
					return Converte.CInt(this.card_tband);
				}
				set
				{
					this.card_tband = Converte.CInt(value);
				}
			}

			public string Card_cAut
			{
				get
				{
					return Converte.CString(this.card_caut, 20);
				}
				set
				{
					this.card_caut = Converte.CString(value, 20);
				}
			}

			private Guid card_idpag = Guid.Empty;

			private int card_tpintegra;

			private string card_cnpj = string.Empty;

			private int card_tband;

			private string card_caut = string.Empty;

			/// <summary>
			/// Appends one row after the optional validator gate.
			/// </summary>
			public void GerarCard(DataTable xTagCard, bool xValidar = true)
			{
				if (xValidar && this.xValida.RetNumero == 1)
				{
					this.RetNumero = 1;
					this.RetTexto = this.xValida.RetTexto;
					return;
				}
				try
				{
					// Five values in column order. tpIntegra uses default formatting and tBand
					// uses "00", so 3 becomes "03".
					xTagCard.Rows.Add(new object[]
					{
						this.Card_idPag,
						this.Card_tpIntegra.ToString(),
						this.Card_CNPJ,
						this.Card_tBand.ToString("00"),
						this.Card_cAut
					});
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela Card. Erro: " + exception.Message;
				}
			}

			/// <summary>
			/// Clears every field directly.
			/// </summary>
			public void LimparVariaveisCard()
			{
				this.card_idpag = Guid.Empty;
				this.card_tpintegra = 0;
				this.card_cnpj = string.Empty;
				this.card_tband = 0;
				this.card_caut = string.Empty;
			}
		}

		/// <summary>
		/// Export data, one row with three cleaned text fields.
		/// </summary>
		public class Exporta : Estrutura
		{
			public Exporta()
			{
			}

			private Valida xValida = new Valida();

			/// <summary>
			/// Three string columns filled by GerarExporta.
			/// </summary>
			public DataTable TabExporta()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tabExporta"
					};
					dataTable.Columns.Add("exp_ufsaidapais", typeof(string));
					dataTable.Columns.Add("exp_xlocexporta", typeof(string));
					dataTable.Columns.Add("exp_xlocdespacho", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela Exporta. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// Cleaned after CString with 2 when set; returned as stored.
			/// </summary>
			public string Exp_UFSaidaPais
			{
				get
				{
					return this.exp_ufsaidapais;
				}
				set
				{
					this.exp_ufsaidapais = ZenlenexXml.LimpaString(Converte.CString(value, 2));
				}
			}

			public string Exp_xLocExporta
			{
				get
				{
					return this.exp_xlocexporta;
				}
				set
				{
					this.exp_xlocexporta = ZenlenexXml.LimpaString(Converte.CString(value, 60));
				}
			}

			public string Exp_xLocDespacho
			{
				get
				{
					return this.exp_xlocdespacho;
				}
				set
				{
					this.exp_xlocdespacho = ZenlenexXml.LimpaString(Converte.CString(value, 60));
				}
			}

			private string exp_ufsaidapais = string.Empty;

			private string exp_xlocexporta = string.Empty;

			private string exp_xlocdespacho = string.Empty;

			/// <summary>
			/// Builds tabExporta with one row; there is no validation gate.
			/// </summary>
			public DataTable GerarExporta()
			{
				try
				{
					DataTable dataTable = this.TabExporta();
					if (this.RetNumero == 1)
					{
						return null;
					}
					// Reads the backing fields, which already hold the cleaned values.
					dataTable.Rows.Add(new object[]
					{
						this.exp_ufsaidapais,
						this.exp_xlocexporta,
						this.exp_xlocdespacho
					});
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela Exporta. Erro: " + exception.Message;
					return null;
				}
			}
		}

		/// <summary>
		/// Purchase data, one row with three cleaned text fields.
		/// </summary>
		public class Compra : Estrutura
		{
			public Compra()
			{
			}

			private Valida xValida = new Valida();

			/// <summary>
			/// Three string columns filled by GerarCompra.
			/// </summary>
			public DataTable TabCompra()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tabCompra"
					};
					dataTable.Columns.Add("com_xnemp", typeof(string));
					dataTable.Columns.Add("com_xped", typeof(string));
					dataTable.Columns.Add("com_xcont", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela Compra. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// CString with 22 and cleaned when set.
			/// </summary>
			public string Com_XNEmp
			{
				get
				{
					return this.com_xnemp;
				}
				set
				{
					this.com_xnemp = ZenlenexXml.LimpaString(Converte.CString(value, 22));
				}
			}

			public string Com_XPed
			{
				get
				{
					return this.com_xped;
				}
				set
				{
					this.com_xped = ZenlenexXml.LimpaString(Converte.CString(value, 60));
				}
			}

			public string Com_XCont
			{
				get
				{
					return this.com_xcont;
				}
				set
				{
					this.com_xcont = ZenlenexXml.LimpaString(Converte.CString(value, 60));
				}
			}

			private string com_xnemp = string.Empty;

			private string com_xped = string.Empty;

			private string com_xcont = string.Empty;

			/// <summary>
			/// Builds tabCompra with one row from the backing fields.
			/// </summary>
			public DataTable GerarCompra()
			{
				try
				{
					DataTable dataTable = this.TabCompra();
					if (this.RetNumero == 1)
					{
						return null;
					}
					dataTable.Rows.Add(new object[]
					{
						this.com_xnemp,
						this.com_xped,
						this.com_xcont
					});
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela Compra. Erro: " + exception.Message;
					return null;
				}
			}
		}

		/// <summary>
		/// Single-column section for the QR code text; unlike the other sections, it declares no
		/// Valida field.
		/// </summary>
		public class InfNFeSupl : Estrutura
		{
			public InfNFeSupl()
			{
			}

			/// <summary>
			/// One column named "qrCode", unlike the prefixed lower-case names elsewhere, with
			/// Namespace "TabSupl".
			/// </summary>
			public DataTable TabSupl()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "TabSupl"
					};
					dataTable.Columns.Add("qrCode", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela Suplementar. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// CString with 600 on set, not cleaned.
			/// </summary>
			public string Sup_QrCODE
			{
				get
				{
					return this.sup_qrcode;
				}
				set
				{
					this.sup_qrcode = Converte.CString(value, 600);
				}
			}

			private string sup_qrcode = string.Empty;

			/// <summary>
			/// Builds TabSupl with one row holding the stored text.
			/// </summary>
			public DataTable GerarInfSup()
			{
				try
				{
					DataTable dataTable = this.TabSupl();
					if (this.RetNumero == 1)
					{
						return null;
					}
					dataTable.Rows.Add(new object[]
					{
						this.sup_qrcode
					});
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela Suplementar. Erro: " + exception.Message;
					return null;
				}
			}
		}

		/// <summary>
		/// Two-column repeatable section; rows are added to a table from TabMed.
		/// </summary>
		public class Med : Estrutura
		{
			public Med()
			{
			}

			private Valida xValida = new Valida();

			private string med_cprodanvisa = string.Empty;

			private decimal med_vpmc;

			public DataTable TabMed()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tabMed"
					};
					dataTable.Columns.Add("med_cprodanvisa", typeof(string));
					dataTable.Columns.Add("med_vpmc", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela Med. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// Uses the one-argument Converte.CString, so no length argument is passed.
			/// </summary>
			public string Med_cProdANVISA
			{
				get
				{
					return this.med_cprodanvisa;
				}
				set
				{
					this.med_cprodanvisa = Converte.CString(value);
				}
			}

			public decimal Med_vPMC
			{
				get
				{
					return Converte.CDecimal(this.med_vpmc, 2);
				}
				set
				{
					this.med_vpmc = Converte.CDecimal(value, 2);
				}
			}

			/// <summary>
			/// Appends one row after the optional validator gate. vPMC goes through CStringDecimal
			/// with 2 and gets a dot separator.
			/// </summary>
			public void GerarMed(DataTable xTabMed, bool xValidar = true)
			{
				if (xValidar && this.xValida.RetNumero == 1)
				{
					this.RetNumero = 1;
					this.RetTexto = this.xValida.RetTexto;
					return;
				}
				try
				{
					xTabMed.Rows.Add(new object[]
					{
						this.Med_cProdANVISA,
						Converte.CStringDecimal(this.Med_vPMC, 2).Replace(",", ".")
					});
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela Med. Erro: " + exception.Message;
				}
			}

			/// <summary>
			/// Clears both fields directly.
			/// </summary>
			public void LimparVariaveisMed()
			{
				this.med_cprodanvisa = string.Empty;
				this.med_vpmc = default(decimal);
			}
		}

		/// <summary>
		/// Repeatable section whose two dates are optional and are written only when they have a
		/// value.
		/// </summary>
		public class Rastro : Estrutura
		{
			public Rastro()
			{
			}

			private Valida xValida = new Valida();

			private string rastro_idprod = string.Empty;

			private string rastro_nlote = string.Empty;

			private decimal rastro_qlote;

			/// <summary>
			/// Nullable dates: null leaves the matching column empty.
			/// </summary>
			private DateTime? rastro_dfab;

			private DateTime? rastro_dval;

			private string rastro_cagreg = string.Empty;

			/// <summary>
			/// Six string columns. rastro_idprod is a string here, not a Guid as in Det, DI and
			/// DetExport.
			/// </summary>
			public DataTable TabRastro()
			{
				this.RetNumero = 0;
				this.RetTexto = string.Empty;
				try
				{
					DataTable dataTable = new DataTable
					{
						Namespace = "tabRastro"
					};
					dataTable.Columns.Add("rastro_idprod", typeof(string));
					dataTable.Columns.Add("rastro_nlote", typeof(string));
					dataTable.Columns.Add("rastro_qlote", typeof(string));
					dataTable.Columns.Add("rastro_dfab", typeof(string));
					dataTable.Columns.Add("rastro_dval", typeof(string));
					dataTable.Columns.Add("rastro_cagreg", typeof(string));
					return dataTable;
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Criar Tabela Rastro. Erro: " + exception.Message;
					return null;
				}
			}

			/// <summary>
			/// One-argument CString on both sides, with no length.
			/// </summary>
			public string Rastro_idProd
			{
				get
				{
					return Converte.CString(this.rastro_idprod);
				}
				set
				{
					this.rastro_idprod = Converte.CString(value);
				}
			}

			public string Rastro_nLote
			{
				get
				{
					return Converte.CString(this.rastro_nlote, 20);
				}
				set
				{
					this.rastro_nlote = Converte.CString(value, 20);
				}
			}

			public decimal Rastro_qLote
			{
				get
				{
					return Converte.CDecimal(this.rastro_qlote, 3);
				}
				set
				{
					this.rastro_qlote = Converte.CDecimal(value, 3);
				}
			}

			/// <summary>
			/// Stored untouched; GerarRastro formats it only when it has a value.
			/// </summary>
			public DateTime? Rastro_dFab
			{
				get
				{
					return this.rastro_dfab;
				}
				set
				{
					this.rastro_dfab = value;
				}
			}

			public DateTime? Rastro_dVal
			{
				get
				{
					return this.rastro_dval;
				}
				set
				{
					this.rastro_dval = value;
				}
			}

			public string Rastro_cAgreg
			{
				get
				{
					return Converte.CString(this.rastro_cagreg, 20);
				}
				set
				{
					this.rastro_cagreg = Converte.CString(value, 20);
				}
			}

			/// <summary>
			/// Appends one row after the optional validator gate.
			/// </summary>
			public void GerarRastro(DataTable xTabRastro, bool xValidar = true)
			{
				if (xValidar && this.xValida.RetNumero == 1)
				{
					this.RetNumero = 1;
					this.RetTexto = this.xValida.RetTexto;
					return;
				}
				try
				{
					string xDFab = string.Empty;
					string xDVal = string.Empty;
					// A non-null date is unwrapped with Converte.CDate(value, false) and formatted
					// "yyyy-MM-dd": four-digit year, two-digit month and day, separated by dashes.
					if (this.Rastro_dFab != null)
					{
						xDFab = Converte.CDate(this.Rastro_dFab, false).ToString("yyyy-MM-dd");
					}
					if (this.Rastro_dVal != null)
					{
						xDVal = Converte.CDate(this.Rastro_dVal, false).ToString("yyyy-MM-dd");
					}
					// qLote is printed with "0.000" and a dot, so 2.5 becomes "2.500".
					xTabRastro.Rows.Add(new object[]
					{
						this.Rastro_idProd,
						this.Rastro_nLote,
						this.Rastro_qLote.ToString("0.000").Replace(",", "."),
						xDFab,
						xDVal,
						this.Rastro_cAgreg
					});
				}
				catch (Exception exception)
				{
					this.RetNumero = 1;
					this.RetTexto = "Erro ao Preencher Tabela Rastro. Erro: " + exception.Message;
				}
			}

			/// <summary>
			/// Clears every field directly; the dates go back to null.
			/// </summary>
			public void LimparVariaveisRastro()
			{
				this.rastro_idprod = string.Empty;
				this.rastro_nlote = string.Empty;
				this.rastro_qlote = default(decimal);
				this.rastro_dfab = default(DateTime?);
				this.rastro_dval = default(DateTime?);
				this.rastro_cagreg = string.Empty;
			}
		}
	}
}
