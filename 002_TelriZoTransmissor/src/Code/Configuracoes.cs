/*
 * Keeps the transmitter's settings and runs its background work: a hub receiver, a queue loop that
 * sends tax documents, and a folder-polling importer. ThreadRecebeMensagem looks up the hub
 * address from the domain through the master web service, then starts the hub. The hub callback
 * parses each pipe-delimited message into a RetornoEmissao and appends it to EmissaoPendente.
 * ThreadProcessaFila takes items from the front of that list and runs Registro_ProcessarPendencia,
 * which maps the status code to a process and calls Registro_envProcesso to fetch, sign, send and
 * report the document. The static Status and Mensagem carry progress between these threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Zenlenex_Framework.Util;
using Zenlenex_Framework.WPF.Toolkit;
using FenmeVex.v400;
using TelriZo.Transmissor.Properties;
using Zenlenex_WebServices.Master.Code;
using Zenlenex_WebServices.Recepcao.Code;
using System.Security.Cryptography.X509Certificates;
using Task = Zenlenex_Framework.Util.Task;
using TpProcesso = FenmeVex.v400.Esquema.Arquivos.TpProcesso;
using System.Windows;
using System.Threading;

namespace TelriZo.Transmissor.Code
{
    public partial class Configuracoes : clPropriedades
    {
        #region Propriedades

        /// <summary>
        /// Stays null until Registro_InicializarAzureHub creates it. The queue loop reads null, or
        /// a RetNumero of 1, as "hub not ready" and will not process anything.
        /// </summary>
        private static HubAzure hubAzure = null;

        public static clCores cor_transmissor = new clCores();

        /// <summary>
        /// Shared between the hub callback, which adds items, and the queue thread, which removes
        /// them. Both lock the list while they touch it.
        /// </summary>
        public static List<RetornoEmissao> EmissaoPendente { get; } = new List<RetornoEmissao>();

        /// <summary>
        /// One dialog instance is shared by every MostrarMensagem call. A new one is built only
        /// when none exists or the last one is no longer loaded.
        /// </summary>
        private static Transmissor.Mensagem FrmMensagem = null;

        /// <summary>
        /// Immutable snapshot of one hub message: the two identifiers, the store, the status code,
        /// the state code and an optional request date. The queue loop unpacks it field by field
        /// into Registro_ProcessarPendencia.
        /// </summary>
        public class RetornoEmissao
        {
            public Guid? IdStatus { get; }
            public Guid? IdMov { get; }
            public int IdLoja { get; }
            public int TpStatus { get; }
            public int CUF { get; }
            public DateTime? DataSolicitacao { get; }

            public RetornoEmissao(Guid? xIdStatus, Guid? xIdMov, int xIdLoja, int xTpStatus, int xCUF, DateTime? xDSolicitacao = null)
            {
                IdStatus = xIdStatus;
                IdMov = xIdMov;
                IdLoja = xIdLoja;
                TpStatus = xTpStatus;
                CUF = xCUF;
                DataSolicitacao = xDSolicitacao;
            }
        }

        /// <summary>
        /// Time of the last processed item. It starts ten days in the past, so the idle branch of
        /// the queue loop applies on its first empty pass.
        /// </summary>
        private static DateTime xUltEmi = DateTime.Now.AddDays(-10);

        /// <summary>
        /// Each setter in this region writes to the application settings and saves at once, so a
        /// value survives a restart as soon as it is assigned.
        /// </summary>
        public static bool ZenlenexFit
        {
            get { return Settings.Default.ZenlenexFit; }

            set
            {
                Settings.Default.ZenlenexFit = value;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Domínio do Cliente
        /// </summary>
        public static string Dominio 
        {
            // Lowercased both when read and when stored, so "Loja" and "loja" are the same domain.
            // The hub device name built from it is lowercase too.
            get { return Converte.CString(Settings.Default.Dominio).ToLower(); }
            set
            {
                Settings.Default.Dominio = Converte.CString(value).ToLower();
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Url do Hub Azure
        /// </summary>
        public static string UrlHubAzure
        {
            get { return Converte.CString(Settings.Default.UrlHubTransmissor); }
            set
            {
                Settings.Default.UrlHubTransmissor = Converte.CString(value);
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Id Stirng de Conexão Hub Azure
        /// </summary>
        public static string StringConexaoHubAzure
        {
            get { return Converte.CString(Settings.Default.StringConexaoHubTransmissor); }
            set
            {
                Settings.Default.StringConexaoHubTransmissor = Converte.CString(value);
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// When this is 0, Registro_ProcessarPendencia accepts messages for any store. A positive
        /// value limits it to messages carrying this store id.
        /// </summary>
        public static int IdLoja
        {
            get { return Settings.Default.IdLoja; }
            set
            {
                Settings.Default.IdLoja = value;
                Settings.Default.Save();
            }
        }

        public static string LocalTrocaArquivos
        {
            get { return Converte.CString(Settings.Default.LocalTrocaArquivos); }
            set
            {
                Settings.Default.LocalTrocaArquivos = Converte.CString(value);
                Settings.Default.Save();
            }
        }

        //tipo para retorno da thread
        public enum TpStatus { SemPendencias, ComPendencias, VerificandoCertificado, Transmitindo, Erro }

        //tipo de resposta da emissao
        public static TpStatus Status { get; set; }

        /// <summary>
        /// Thread de recepção de mensagens
        /// </summary>
        public static Task ThReceberMensagem { get; set; }

        /// <summary>
        /// Text shown by the transmitter for the current state. The queue loop and the send
        /// routines overwrite it, and the queue loop clears it once the transmitter has been idle
        /// for more than 3 seconds.
        /// </summary>
        public static string Mensagem { get; set; }

        public static clCores CoresTransmissor
        {
            get { return cor_transmissor; }
            set { cor_transmissor = value; }
        }

        /// <summary>
        /// Thread de processamento de filas
        /// </summary>
        public static Task ThProcessarFila { get; set; }
        #endregion

        #region Threads

        /// <summary>
        /// Thread responsável por iniciar o hub azure e ficar aguardando mensagens para a transmissão
        /// </summary>
        [MTAThread]
        public static void ThreadRecebeMensagem()
        {
            // Clearing the field makes the queue loop wait until the hub has been rebuilt below.
            // Registro_InicializarAzureHub only builds a hub while this field is null.
            hubAzure = null;

            // The while loop keeps calling the master lookup, with no wait between passes, until a
            // hub URL has been saved. The hub is therefore never started without an address.
            try
            {
                //verifica se tem o dominio e já tem Url do Hub
                while (string.IsNullOrEmpty(Converte.CString(UrlHubAzure)))
                {
                    //se não tem tenta buscar na master
                    Registro_Validar_Dominio(Dominio);

                    // The lookup stores the URL through UrlHubAzure, so reading the property again
                    // shows whether this pass succeeded.
                    if (!string.IsNullOrEmpty(Converte.CString(UrlHubAzure)))
                        break;
                }

                // Any exception from the lookup or the hub start ends this thread once it has been
                // logged. Nothing here restarts it.
                Registro_InicializarAzureHub();
            }
            catch (Exception ex)
            {
                Log.SalvarLogDia(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " ******************** ERRO NA THREAD RECEBER MENSAGEM - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Thread Responsável por processar a fila de eventos para a transmissão
        /// </summary>
        [MTAThread]
        public static bool ThreadProcessaFila()
        {
            try
            {
                // Endless polling loop with a 500 ms pause. While the hub is missing or reports an
                // error, Status shows Erro with a "connecting" message and the queue is left
                // untouched.
                while (true)
                {
                    // Verifica se o Hub Azure está funcionando
                    if (hubAzure == null || hubAzure.RetNumero == 1)
                    {
                        Status = TpStatus.Erro;
                        Mensagem = "Realizando a Comunicação";
                        Thread.Sleep(500);
                        continue;
                    }

                    // Items run one at a time in arrival order: the front item is read under the
                    // lock, then removed under the lock, before it is processed.
                    if (EmissaoPendente.Count > 0)
                    {
                        Log.SalvarLogDia("ProcessaFila", $"Emissao pendente: {EmissaoPendente.Count}");

                        //recupera o primeiro da lista
                        RetornoEmissao e;
                        // The hub callback appends to this list from another thread. Reading index
                        // 0 and removing it each take the lock separately.
                        lock (EmissaoPendente)
                            e = EmissaoPendente[0];
                        Status = TpStatus.Transmitindo;

                        //remove o item dos pendentes
                        lock (EmissaoPendente)
                            EmissaoPendente.Remove(e);

                        //atualiza a ultima transmissao com uma data + 1 dia ainda indisponivel
                        xUltEmi = DateTime.Now.AddDays(1);

                        // xUltEmi is pushed a day ahead during this call so the idle branch cannot
                        // fire mid-send. It is then set to now, so SemPendencias only appears 3
                        // seconds after the last item. Errors are logged inside the call, so the
                        // loop carries on.
                        Registro_ProcessarPendencia(e.IdStatus, e.IdMov, e.IdLoja, e.TpStatus, e.CUF, e.DataSolicitacao);

                        //grava a data/hora que a emissao foi processada
                        xUltEmi = DateTime.Now;

                        Log.SalvarLogDia("ProcessaFila", $"IdStatus: {e.IdStatus}");
                        Log.SalvarLogDia("ProcessaFila", $"IdMov: {e.IdMov}");
                        Log.SalvarLogDia("ProcessaFila", $"IdLoja: {e.IdLoja}");
                        Log.SalvarLogDia("ProcessaFila", $"TpStatus: {e.TpStatus}");
                        Log.SalvarLogDia("ProcessaFila", "Processado pendencia");
                    }
                    else if(xUltEmi.AddSeconds(3) < DateTime.Now)
                    {
                        //status atual
                        Mensagem = string.Empty;
                        // Example: the last item finished at 10:00:00. Passes before 10:00:03
                        // leave Status alone, and the first pass after that sets SemPendencias and
                        // clears Mensagem.
                        Status = TpStatus.SemPendencias;
                    }

                    Thread.Sleep(500);
                }
            }
            catch (Exception ex)
            {
                Log.SalvarLogDia(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " ******************** ERRO NA THREAD PROCESSAR FILA - Exception: " + ex.Message);
            }

            // Reached only after an exception has escaped the loop. Otherwise the loop never
            // returns.
            return false;
        }
        #endregion

        #region Métodos
        /// <summary>
        /// Inicializa o Hub Azure e registra o método que recebe a mensagem do transmissor
        /// </summary>
        public static void Registro_InicializarAzureHub()
        {
            // Runs only while no hub exists, so a repeated call cannot subscribe the handler twice
            // on a live instance.
            if (hubAzure == null)
            {
                // The device name depends on the mode. In Fit mode it is the store id, for example
                // "ZenlenexTransmissorFit_12"; otherwise it is the lowercase domain. The handler
                // is attached before Registro_Inicializar is called.
                if (ZenlenexFit)
                {
                    hubAzure = new HubAzure($"ZenlenexTransmissorFit_{IdLoja}", UrlHubAzure, StringConexaoHubAzure);
                    Log.SalvarLogDia("ReceberMensagem", "Dispositivo: " + hubAzure.idDispositivo);
                    //registra o envento que irá receber a mensagem
                    hubAzure.OnRegistroMsgRecebida += hubAzure_OnRegistroMsgRecebida;
                    //inicializa a comunicacão
                    hubAzure.Registro_Inicializar();
                }
                else
                {
                    hubAzure = new HubAzure($"ZenlenexTransmissor_{Dominio}", UrlHubAzure, StringConexaoHubAzure);
                    Log.SalvarLogDia("ReceberMensagem", "Dispositivo: " + hubAzure.idDispositivo);
                    //registra o envento que irá receber a mensagem
                    hubAzure.OnRegistroMsgRecebida += hubAzure_OnRegistroMsgRecebida;
                    //inicializa a comunicacão
                    hubAzure.Registro_Inicializar();
                }
            }
        }

        /// <summary>
        /// Método executado quando é recebido alguma mensagem pelo Hub
        /// </summary>
        /// <param name="xMensagem">Mensagem recebida</param>
        private static void hubAzure_OnRegistroMsgRecebida(string xMensagem)
        {
            // Expected format is "IdStatus|IdMov|IdLoja|TpStatus|CUF" with an optional sixth date
            // field. Empty or null messages are ignored without logging.
            if (!string.IsNullOrEmpty(xMensagem))
            {
                try
                {
                    Log.SalvarLogDia("MensagemRecebida", $"Mensagem: {xMensagem}");

                    // Starts as an empty array so msgSplit is never null, even if the split throws
                    // and the method returns.
                    var msgSplit = new string[0];

                    try
                    {
                        // RemoveEmptyEntries drops empty fields, which shifts later positions.
                        // "a||3" yields two entries, not three.
                        msgSplit = xMensagem.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    catch
                    {
                        Log.SalvarLogDia("MensagemRecebida", "Erro no split da mensagem");
                        return;
                    }


                    // The date is taken only when a sixth field exists; otherwise it stays null.
                    DateTime? dataSolicitacao = default(DateTime?);

                    // Example: "g1|g2|3|1021|35" gives IdLoja 3, TpStatus 1021, CUF 35 and no
                    // date. With fewer than five fields the indexing below throws, and the outer
                    // catch logs it without queuing anything.
                    if (msgSplit.Length > 5)
                    {
                        dataSolicitacao = msgSplit[5].CDateNullable();
                    }

                    //adiciona na lista
                    var retornoEmissao = new RetornoEmissao(msgSplit[0].CGuid(), msgSplit[1].CGuid(), msgSplit[2].CInt(), msgSplit[3].CInt(), msgSplit[4].CInt(), dataSolicitacao);
                    // The lock matches the one in ThreadProcessaFila, so appending cannot overlap
                    // that loop's read or removal.
                    lock (EmissaoPendente)
                        EmissaoPendente.Add(retornoEmissao);

                    Log.SalvarLogDia("MensagemRecebida", $"Mensagem recebida com sucesso");
                }
                catch (Exception ex)
                {
                    Log.SalvarLogDia("MensagemRecebida", $"Erro: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Mensagens de Informações, Alertas e de Erros
        /// </summary>
        /// <param name="Titulo"></param>
        /// <param name="Mensagem"></param>
        /// <param name="Tipo"></param>
        /// <returns></returns>
        public static string MostrarMensagem(string Titulo, string Mensagem, Transmissor.Mensagem.TpMensagem Tipo)
        {
            // A question gets "Sim"/"Não" buttons with "Não" as the default. Every other type gets
            // a single "OK". Both return the label of the button that was chosen.
            if (Tipo == Transmissor.Mensagem.TpMensagem.Pergunta)
                return MostrarMensagem(Titulo, Mensagem, Tipo, new string[] { "Sim", "Não" }, "Não", null);
            else
                return MostrarMensagem(Titulo, Mensagem, Tipo, new string[] { "OK" }, "OK", null);
        }

        /// <summary>
        /// Mensagens de Informações, Alertas e de Erros
        /// </summary>
        /// <param name="Titulo"></param>
        /// <param name="Mensagem"></param>
        /// <param name="Tipo"></param>
        /// <param name="Botoes"></param>
        /// <param name="Default"></param>
        /// <param name="xWindow"></param>
        /// <param name="xBackground"></param>
        /// <returns></returns>
        public static string MostrarMensagem(string Titulo, string Mensagem, Transmissor.Mensagem.TpMensagem Tipo, string[] Botoes, string Default, System.Windows.Window xWindow = null, bool xBackground = true)
        {
            // The caller window's Tag is handed to the dialog, and the window's own Tag is cleared
            // while the dialog is open.
            object tag = null;

            // With no caller window, the dialog receives a null tag and nothing is copied back
            // afterwards.
            if (xWindow != null)
            {
                tag = xWindow.Tag;
                xWindow.Tag = null;
            }

            // A dialog that has been closed is no longer loaded, so it is rebuilt. An open or
            // hidden one is refilled through Registro_IniciarForm.
            if (FrmMensagem == null || !FrmMensagem.IsLoaded)
            {
                FrmMensagem = new Transmissor.Mensagem(Titulo, Mensagem, Tipo, Botoes, Default, tag, xBackground);
            }
            else
            {
                FrmMensagem.Registro_IniciarForm(Titulo, Mensagem, Tipo, Botoes, Default, tag, xBackground);
            }

            //seta o dono da mensagem como a janela principal
            try
            {
                // Setting the owner can fail, for example when there is no main window or it is on
                // another thread. The failure is swallowed and the dialog is shown without an
                // owner.
                FrmMensagem.Owner = Application.Current.MainWindow;
            }
            catch
            {
            }

            try
            {
                // Blocks until the dialog closes. An exception here is swallowed, and the method
                // still returns whatever Retorno holds.
                FrmMensagem.ShowDialog();
            }
            catch
            {
            }


            // Whatever the dialog left in its Tag is passed back to the caller's window.
            if (xWindow != null)
                xWindow.Tag = FrmMensagem.Tag;

            // The label of the button pressed, taken from the Botoes array passed in.
            return FrmMensagem.Retorno;
        }



        /// <summary>
        /// Metodo para valida se o dominio está atualizado no registro para fazer a comunicação com o Hub Azure
        /// </summary>
        /// <param name="xDominio">Dominio do cliente</param>
        /// <returns></returns>
        public static bool Registro_Validar_Dominio(string xDominio)
        {
            //verifica se tem o dominio registrado
            if (!string.IsNullOrEmpty(xDominio))
            {
                try
                {
                    // Returns true only when the master lookup succeeds and the returned
                    // dadosCobranca element has a non-empty stringConexao attribute. Only then are
                    // the domain, hub URL and hub connection string saved.
                    var wsConsulta = new WsMaster.Consultas();

                    // The result is checked through wsConsulta.RetNumero, not through an
                    // exception. Zero means the query succeeded.
                    var xmlRetorno = wsConsulta.Registro_Localizar_Dominio(xDominio, false);

                    //Verifica se não teve erro na consulta
                    if (wsConsulta.RetNumero == 0)
                    {
                        // Only the first dadosCobranca element is read. If it is missing, the
                        // null-conditional chain yields null and the method returns false.
                        var dadosCobranca = xmlRetorno.Elements("dadosCobranca").FirstOrDefault();
                        // The check is on stringConexao, but the saved values are urlHubAzure and
                        // stringConexaoHubAzure. If urlHubAzure is absent, UrlHubAzure is saved
                        // empty and ThreadRecebeMensagem keeps looping.
                        if (!string.IsNullOrEmpty(dadosCobranca?.Attribute("stringConexao")?.Value.CString()))
                        {
                            Dominio = xDominio;
                            UrlHubAzure = dadosCobranca?.Attribute("urlHubAzure")?.Value.CString();
                            StringConexaoHubAzure = dadosCobranca?.Attribute("stringConexaoHubAzure")?.Value.CString();
                            Settings.Default.Save();
                            return true;
                        }
                    }

                    // Reached when the web service reports an error or the attribute is empty.
                    // Nothing is saved in that case.
                    return false;
                }
                catch
                {
                    //se caiu no catch significa que o webservice da master ta fora, então vai ver se pelo menos o dominio foi passado
                    if (Dominio.Length > 0)
                        return true;

                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Zera as Variaveis de Configuração para inicio do aplicativo
        /// </summary>
        public static void Registro_Limpar_Variaveis()
        {
            // Clears the store, billing code, domain, permission flag and exchange folder, then
            // saves once. The hub URL and connection strings are left as they are.
            Settings.Default.IdLoja = 0;
            Settings.Default.CodCobranca = 0;
            Settings.Default.Dominio = "";
            Settings.Default.PermNFeCFe = 0;
            Settings.Default.LocalTrocaArquivos = "";
            Settings.Default.Save();
        }

        #region Métodos Antigos
        /// <summary>
        /// Metodo que verifica o diretório de troca de arquivos e envia os arquivos encontrados para a integração
        /// </summary>
        public static void Registro_VerificarDiretorioEmissor()
        {
            // Polls the exchange folder every 5 seconds without end. The loop ends only when the
            // folder cannot be listed, and that failure is logged to Integracao.log.
            while (true)
            {
            // The extension is lowercased before the comparison, so "NOTA.XML" is picked up as
            // well.
            string[] xExtensoes = new[] { ".txt", ".xml" };
            IEnumerable<FileInfo> xArquivos = null;

            try
            {
                // An empty LocalTrocaArquivos makes DirectoryInfo throw, which takes the catch
                // below and stops the polling.
                var xDiretorioInfo = new DirectoryInfo(LocalTrocaArquivos);

                // The Where is lazy, so the Count below and the foreach both run the extension
                // filter over the listed files.
                xArquivos = xDiretorioInfo.GetFiles().Where(x => xExtensoes.Contains(x.Extension.ToLower()));
            }
            catch (Exception e)
            {
                Log.SalvarLog("Integracao.log", "Não foi possível verificar os arquivos disponíveis para transmissão. Detalhe: " + e.Message);
                break;
            }

            // Each file is handled on its own. A failure sends that file to Erros and the loop
            // moves on to the next one.
            if (xArquivos != null && xArquivos.Count() > 0)
            {
                foreach (FileInfo xArquivo in xArquivos)
                {
                    string xXml = "";
                    string xArquivoImportacao = "";
                    WsEnvios ws;
                    string xIdRetorno;

                    try
                    {
                        // Read with the system default ANSI encoding, not UTF-8. Byte-order marks
                        // are still honoured by StreamReader.
                        using (StreamReader xArquivoEntrada = new StreamReader(xArquivo.FullName, Encoding.Default))
                        {
                            xArquivoImportacao = xArquivoEntrada.ReadToEnd();
                        }

                        // Only .txt and .xml reach this switch, because of the filter above. A
                        // .txt file is converted to XML first, and an .xml file is used as it is.
                        switch (xArquivo.Extension.ToLower())
                        {
                            //Tratamento para arquivo TXT
                            case ".txt":
                                // The converter reports failure through RetNumero == 1 rather than
                                // throwing, so that value is turned into an exception here to
                                // reach the error path.
                                FenmeVex.v310.Esquema.PL008d.Arquivos xNota = new FenmeVex.v310.Esquema.PL008d.Arquivos();
                                xXml = xNota.xmlAutorizacao(xArquivoImportacao);

                                if (xNota.RetNumero == 1)
                                    throw new Exception("O arquivo " + xArquivo.Name + " não foi convertido. Detalhe: " + xNota.RetTexto);

                                break;

                            //Tratamento para arquivo XML
                            case ".xml":
                                xXml = xArquivoImportacao;
                                break;
                        }

                        try
                        {
                            // A parse check only. A bad document becomes a clear per-file error
                            // before any web call is made.
                            XElement.Parse(xXml);
                        }
                        catch
                        {
                            throw new Exception("O arquivo XML da nota gerado pelo arquivo " + xArquivo.Name + " não é válido.");
                        }

                        //executa a inserção do xml na integracao
                        ws = new WsEnvios();
                        // A new request id is generated for each file, so sending the same file
                        // twice counts as two submissions. The store id is read from the settings
                        // on every call.
                        xIdRetorno = ws.Registro_EnviarArquivoIntegracao(Dominio, IdLoja, 0, 0, Guid.NewGuid(), XElement.Parse(xXml), xTamMaximo: 20);
                        if (ws.RetNumero == 1)
                            throw new Exception(ws.RetTexto);
                    }
                    catch (Exception e)
                    {
                        // A failed file, including one the integration did not take, goes to Erros
                        // with a .ret file containing code 1 and the message. Failures while moving
                        // it or logging it are ignored, and the loop moves on to the next file.
                        try
                        {
                            //Move para pasta de erro
                            if (!Directory.Exists(Path.Combine(LocalTrocaArquivos, "Erros")))
                                Directory.CreateDirectory(Path.Combine(LocalTrocaArquivos, "Erros"));

                            // MoveTo throws if a file of that name is already in Erros. The empty
                            // catch swallows that, and the file stays in the exchange folder to be
                            // picked up again on the next pass.
                            xArquivo.MoveTo(Path.Combine(LocalTrocaArquivos, "Erros", xArquivo.Name));

                            Log.SalvarLog("Integracao.log", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "     ******* ERRO: " + xArquivo.Name + " - Detalhe: " + e.Message);
                            // Writes a .ret file in Retornos named after the source, for example
                            // nota.txt becomes nota.ret. It holds "time;1;message;null".
                            Log.SalvarLog(Path.Combine(LocalTrocaArquivos, "Retornos"), xArquivo.Name.Replace(xArquivo.Extension, ".ret"), DateTime.Now.ToString("dd/MM/yyyy HH:mm") + ";" + 1 + ";" + e.Message + ";null");
                        }
                        catch
                        {
                        }

                        continue;
                    }



                    //Move para pasta de enviado
                    if (!Directory.Exists(Path.Combine(LocalTrocaArquivos, "Sucesso")))
                        Directory.CreateDirectory(Path.Combine(LocalTrocaArquivos, "Sucesso"));

                    //Remove arquivo se já existir
                    if (File.Exists(Path.Combine(LocalTrocaArquivos, "Sucesso", xArquivo.Name)))
                        File.Delete(Path.Combine(LocalTrocaArquivos, "Sucesso", xArquivo.Name));

                    // Only a file the integration took is moved and logged as sent.
                    xArquivo.MoveTo(Path.Combine(LocalTrocaArquivos, "Sucesso", xArquivo.Name));
                    // The file now lives in Sucesso under the same name, because any older copy
                    // was deleted first.
                    Log.SalvarLog("Integracao.log", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "     " + xArquivo.Name + " - Enviado com Sucesso!");

                    // The success line has the same layout as the error one:
                    // "time;RetNumero;RetTexto;returned id". RetNumero here is never 1, since that
                    // case threw above.
                    Log.SalvarLog(Path.Combine(LocalTrocaArquivos, "Retornos"), xArquivo.Name.Replace(xArquivo.Extension, ".ret"), DateTime.Now.ToString("dd/MM/yyyy HH:mm") + ";" + ws.RetNumero + ";" + ws.RetTexto + ";" + xIdRetorno);
                }
            }

            // Pause between folder scans. Each scan lists the folder again, so files added
            // meanwhile are picked up.
            Thread.Sleep(5000);
            }
        }

        /// <summary>
        /// Metodo que faz a validação do certificado Digital
        /// </summary>
        public static void Registro_TestarCertificado()
        {
            // The test stops at the first failing step, in this order: certificate lookup, expiry,
            // signing. Each failure shows an error dialog, and only a full pass shows the success
            // dialog.
            try
            {
                string xCertificado = "xxx";
                string xXml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><NFe xmlns=\"http://www.portalfiscal.inf.br/nfe\"><infNFe Id=\"NFe35161200000000000000550840000002621000000000\" versao=\"3.10\"></infNFe></NFe>";

                // A null certificate means none matched the lookup value, and it is reported as
                // not found.
                X509Certificate2 CertDig = new Certificado().RetornarCertificado(xCertificado);

                if (CertDig == null)
                {
                    MostrarMensagem("Teste de Certificado", "O Certificado não foi Encontrado", Transmissor.Mensagem.TpMensagem.Erro);
                    return;
                }

                // The expiry string is converted with CDate and compared with the local clock. A
                // certificate that expired earlier today counts as expired.
                if (CertDig.GetExpirationDateString().CDate() < DateTime.Now)
                {
                    MostrarMensagem("Teste de Certificado", "O Certificado Digital selecionado está Expirado.\nData de Validade: " + CertDig.GetExpirationDateString().CDate().ToString("dd/MM/yyyy"), Transmissor.Mensagem.TpMensagem.Erro);
                    return;
                }


                // Signing a small sample document proves that the private key is usable, not just
                // that the certificate exists.
                ZenlenexXml clsXML = new ZenlenexXml();

                // The signature targets the infNFe element of the sample.
                string xXmlAssinado = clsXML.AssinarXML(xXml, CertDig, "infNFe");

                // The non-short-circuit | evaluates both tests. Either a RetNumero of 1 or an
                // empty result is treated as a signing failure.
                if (clsXML.RetNumero == 1 | string.IsNullOrEmpty(xXmlAssinado))
                {
                    MostrarMensagem("Teste de Certificado", "Erro ao fazer a Assinatura do Certificado. Detalhe: " + clsXML.RetTexto, Transmissor.Mensagem.TpMensagem.Erro);
                    return;
                }

                //Caso chegue até aqui significa que está tudo ok!
                MostrarMensagem("Teste de Certificado", "Teste de Certificado realizado com Sucesso!", Transmissor.Mensagem.TpMensagem.Sucesso);
            }
            catch (Exception ex)
            {
                MostrarMensagem("Assinatura de Certificado", "Erro ao fazer a Assinatura do Certificado. Detalhe: " + ex.Message, Transmissor.Mensagem.TpMensagem.Erro);
            }
        }

        //Processa a pendencia
        public static void Registro_ProcessarPendencia(Guid? xIdStatus, Guid? xIdMov, int xIdLoja, int xTpStatus, int xcUF, DateTime? xDSolicitacao)
        {
            // Clears the message shown to the user so an earlier failure is not displayed while
            // this item runs.
            Mensagem = string.Empty;
            // The date passed to the emission lookup is always the current time, whatever value
            // came in the message.
            xDSolicitacao = DateTime.Now;

            try
            {
                //Verifica se o id da loja é a mesma do transmissor
                if (xIdLoja != IdLoja && IdLoja > 0)
                {
                    Log.SalvarLogDia("ProcessaFila", $"xIdLoja: {xIdLoja}");
                    Log.SalvarLogDia("ProcessaFila", $"Configuracoes.IdLoja: {IdLoja}");

                    // Não é para esse transmissor atender. Aguarda.
                    return;
                }

                #region "Variaveis para emissao"

                TpProcesso xTpProcesso;

                // The NF-e/CT-e pairs each map to one process: 1021/2021 Autorizacao, 1031/2031
                // Consulta, 1051/2051 Inutilizacao, 1040/2040 ConsultaCadastro, 1060/2060
                // EnviaDPEC. Any other code throws and is logged below with "Falha ao Processar a
                // Transmissão".
                switch (xTpStatus)
                {
                    //NF-e/CT-e
                    case 1021:
                    case 2021:
                        xTpProcesso = TpProcesso.Autorizacao;
                        break;
                    case 1031:
                    case 2031:
                        xTpProcesso = TpProcesso.Consulta;
                        break;
                    case 1051:
                    case 2051:
                        xTpProcesso = TpProcesso.Inutilizacao;
                        break;
                    case 1040:
                    case 2040:
                        xTpProcesso = TpProcesso.ConsultaCadastro;
                        break;
                    case 1060:
                    case 2060:
                        xTpProcesso = TpProcesso.EnviaDPEC;
                        break;
                    default:
                        throw new Exception("Tipo de processo não identificado");
                }

                #endregion

                // The mismatch check above returns before this point. Because the queue loop has
                // already removed the item, a message for another store is dropped and not
                // retried.
                Log.SalvarLogDia("ProcessaFila", "Enviando para processamento");

                //inicia o envio
                Registro_envProcesso(xTpProcesso, xIdMov, xIdStatus, xTpStatus, xDSolicitacao.Value);
            }
            catch (Exception ex)
            {
                Mensagem = "Falha ao Processar a Transmissão";
                Log.SalvarLogDia(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " - Erro ao Processar a Transmissão - Exception: " + ex.Message);
            }
        }

        private static string Ret_WebService(TpProcesso xTpProcesso, XElement xXmlParametrosConfiguracao)
        {
            // Keeps the wsSefaz entries whose ws_tpStatus is above 0. Their attributes must exist,
            // or the lambdas throw.
            var url = xXmlParametrosConfiguracao.Element("retWebServices").Elements("wsSefaz").Where(x => x.Attribute("ws_tpStatus").Value.CInt() > 0);
            // Narrowing by description happens only when more than one entry is active. With
            // exactly one active entry, its URL is used whatever its description.
            if (url != null && url.Count() > 1)
                url = url.Where(x => x.Attribute("ws_descServico").Value == (xTpProcesso == TpProcesso.RetAutorizacao ? "NFeRetAutorizacao" : "NfeConsultaProtocolo"));
            // Example: two active entries and process Autorizacao. This keeps the one described
            // "NfeConsultaProtocolo"; only RetAutorizacao selects "NFeRetAutorizacao". If nothing
            // matches, FirstOrDefault is null and .Value throws.
            return url?.Attributes("ws_urlSefaz").FirstOrDefault().Value;
        }

        private static void Registro_envProcesso(TpProcesso xTpProcesso, Guid? xIdMov, Guid? xIdStatus, int xTpStatus, DateTime xData)
        {
            // The method always ends by reporting to the web service, even after any failure
            // caught below. Status and Mensagem are set first so the user sees the outcome.
            WsTransmissor WSConsultas = new WsTransmissor();

            int xRetNumero = 0;
            string xRetTexto = string.Empty;
            string xRetTextoCpl = string.Empty;
            // The placeholder stays until Sefaz answers. The WebException branch uses it to tell
            // that no reply arrived, and it is parsed as XML in the final report.
            string xRetornoXMLSefaz = "<empty />";

            XElement xXml = null;

            // Also set by the queue loop. It is repeated here so the status is correct when this
            // method is reached by another path.
            Status = TpStatus.Transmitindo;

            try
            {
                // Fetches the stored document together with its emission parameters. The web
                // service signals failure through RetNumero == 1, which is turned into an
                // exception that ends up in the generic catch.
                var xRetXmlEmissao = WSConsultas.Registro_RetornaXMLEmissao(Dominio, xIdMov, xIdStatus, xData);
                if (WSConsultas.RetNumero == 1)
                    throw new Exception(WSConsultas.RetTexto);

                XNamespace ns = "http://www.portalfiscal.inf.br/nfe";
                // For status 1031 the consSitNFe element, in the NFe namespace, is taken from
                // retXMLEmissao. For every other code the first descendant of the whole reply is
                // used.
                if (xTpStatus == 1031)
                    xXml = xRetXmlEmissao.Element("retXMLEmissao").Element(ns + "consSitNFe");
                else
                    xXml = xRetXmlEmissao.Descendants().First();

                var xParametros = xRetXmlEmissao.Element("retParametrosEmi");

                X509Certificate2 xCertSelecionado = null;

                // The lojaConfig entries with cod 119 and 120 give the two document numbers used
                // for the certificate lookup. A missing entry yields null rather than an
                // exception.
                var cnpjEmitente = xParametros?.Element("retParametros")?.Elements("lojaConfig")?.Where(x => x.Attribute("cod").Value == "119")?.FirstOrDefault()?.Attribute("vConfig")?.Value;
                var cnpjAutorizado = xParametros?.Element("retParametros")?.Elements("lojaConfig")?.Where(x => x.Attribute("cod").Value == "120")?.FirstOrDefault()?.Attribute("vConfig")?.Value;
                var xCertificado = new Certificado().RetornarCertificado(cnpjAutorizado);
                // When no certificate is found for the authorized document number, this tries the
                // emitter's certificate, exports it to a temporary PFX file under a one-off password,
                // installs it from there and deletes the file. Any failure is ignored, and the
                // process continues without it.
                if (xCertificado == null)
                {
                    try
                    {
                        var xCertTemp = new Certificado().RetornarCertificado(cnpjEmitente);
                        if (xCertTemp != null)
                        {
                            var pathTemp = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.pfx");
                            var senhaTemp = Guid.NewGuid().ToString("N");
                            try
                            {
                                File.WriteAllBytes(pathTemp, xCertTemp.Export(X509ContentType.Pfx, senhaTemp));
                                new Certificado().InstalarCertificado(pathTemp, senhaTemp);
                            }
                            finally
                            {
                                File.Delete(pathTemp);
                            }
                        }
                    }
                    catch
                    {

                    }
                }
                // The schema text and the lojaConfig entries 516 to 519 are passed straight to the
                // signing call. Any of them may be null.
                var xSchema = xParametros?.Element("schema")?.Value;
                var xEnderecoConsultaQRCodeNFCe = xParametros?.Element("retParametros")?.Elements("lojaConfig")?.Where(x => x.Attribute("cod").Value == "516")?.FirstOrDefault()?.Attribute("vConfig")?.Value;
                var xEnderecoConsultaDanfe = xParametros?.Element("retParametros")?.Elements("lojaConfig")?.Where(x => x.Attribute("cod").Value == "517")?.FirstOrDefault()?.Attribute("vConfig")?.Value;
                var xIdCodSegurancaContribuinte = xParametros?.Element("retParametros")?.Elements("lojaConfig")?.Where(x => x.Attribute("cod").Value == "518")?.FirstOrDefault()?.Attribute("vConfig")?.Value;
                var xCodSegurancaContribuinte = xParametros?.Element("retParametros")?.Elements("lojaConfig")?.Where(x => x.Attribute("cod").Value == "519")?.FirstOrDefault()?.Attribute("vConfig")?.Value;
                // When entry 548 is missing or not an integer, the QR code version defaults to 2.
                var xVersaoQrCode = int.TryParse(xParametros?.Element("retParametros")?.Elements("lojaConfig")?.Where(x => x.Attribute("cod")?.Value == "548")?.FirstOrDefault()?.Attribute("vConfig")?.Value, out var xVersao) ? xVersao : 2;

                // xCertSelecionado is passed by ref, so the signing routine can set it. It is then
                // handed to Registro_envSefaz, and xXml is replaced by the signed document.
                xXml = XElement.Parse(FenmeVex.v400.Esquema.Arquivos.Registro_AssinaValidaXML(xTpProcesso, cnpjAutorizado, xSchema, xEnderecoConsultaQRCodeNFCe, xEnderecoConsultaDanfe, xIdCodSegurancaContribuinte, xCodSegurancaContribuinte, xXml.ToString(SaveOptions.DisableFormatting), ref xCertSelecionado, xVersaoQrCode));

                //envia os dados ao sefaz
                xRetornoXMLSefaz = Registro_envSefaz(xTpProcesso, xXml, xParametros, xCertSelecionado, out xRetTextoCpl);
            }
            catch (FenmeVex.v400.ValidacaoSchemaException ex)
            {
                // Schema and certificate errors get their own catches but are recorded exactly
                // like the generic one: RetNumero 1 plus the exception message.
                xRetNumero = 1;
                xRetTexto = ex.Message;
            }
            catch (FenmeVex.v400.CertificadoNotFoundException ex)
            {
                xRetNumero = 1;
                xRetTexto = ex.Message;
            }
            catch (System.Net.WebException ex)
            {
                // Verifica se retornou algo do SEFAZ
                if ("<empty />".Equals(xRetornoXMLSefaz))
                    xRetornoXMLSefaz = "<problemas_emissao />";

                xRetNumero = 1;
                xRetTexto = ex.Message;
            }
            catch (Exception ex)
            {
                xRetNumero = 1;
                xRetTexto = ex.Message;
            }

            // The complement from Sefaz is appended with " - ". Example: "Rejeição" and "detalhe"
            // give "Rejeição - detalhe"; an empty main text gives just "detalhe".
            if (!string.IsNullOrWhiteSpace(xRetTextoCpl))
                xRetTexto += (string.IsNullOrWhiteSpace(xRetTexto) ? "" : " - ") + xRetTextoCpl;
            // Mensagem para ser mostrada no transmissor
            Mensagem = xRetTexto;
            // RetNumero 1 means Erro. Anything else means SemPendencias, and Mensagem then holds
            // only the complement text, if there is one.
            Status = xRetNumero == 1 ? TpStatus.Erro : TpStatus.SemPendencias;

            // xXml may still be the unsigned document, or null, when the failure happened before
            // signing. The Sefaz reply is either the real answer or one of the placeholder
            // elements.
            WSConsultas.Registro_ProcessarXMLEmissao(Dominio, xIdMov, xTpStatus, xXml, XElement.Parse(xRetornoXMLSefaz), xRetNumero, xRetTexto);

            // Grava LOG no disco para posterior verificação.
            if (WSConsultas.RetNumero == 1)
            {
                Log.SalvarLogDia(
                    $"{DateTime.Now:dd/MM/yyyy HH:mm:ss} - Erro de comunicação com WebService - {WSConsultas.RetTexto}" +
                    "|" + xIdMov +
                    "|" + xTpStatus +
                    "|" + xXml?.ToString(SaveOptions.DisableFormatting) +
                    "|" + xRetornoXMLSefaz +
                    "|" + xRetNumero +
                    "|" + xRetTexto);
            }

            Log.SalvarLogDia("EnvProcesso", $"RetNumero: {xRetNumero}");
            Log.SalvarLogDia("EnvProcesso", $"RetTexto: {xRetTexto}");
        }

        /// <summary>
        /// Envia código para o Sefaz e retorna o arquivo de retorno como string
        /// </summary>
        /// <param name="xTpProcesso">Tipo do processo</param>
        /// <param name="xXml">Mensagem XML</param>
        /// <param name="xXmlParametrosConfiguracao">Parâmetros com os webservices de comunicação</param>
        /// <param name="xCertSelecionado">Certificado para assinatura da Mensagem</param>
        /// <param name="xRetTextoCpl">Texto complementar de retorno</param>
        /// <returns></returns>
        private static string Registro_envSefaz(TpProcesso xTpProcesso, XElement xXml, XElement xXmlParametrosConfiguracao, X509Certificate2 xCertSelecionado, out string xRetTextoCpl)
        {
            // Resolves the Sefaz URL from the configuration, then sends the unformatted XML with
            // the selected certificate. The complement text comes back through the out parameter.
            return new clServicos().envSefaz(xTpProcesso, xXml.ToString(SaveOptions.DisableFormatting), Ret_WebService(xTpProcesso, xXmlParametrosConfiguracao), xCertSelecionado, 60000, out xRetTextoCpl);
        }
        #endregion
        #endregion
    }
}
