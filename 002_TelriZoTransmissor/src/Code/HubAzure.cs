/*
 * Registers a device with an Azure IoT Hub, then listens for cloud-to-device messages addressed to
 * it. Registro_Inicializar keeps calling Registro_RetornarChaveDispositivo until chaveDispositivo
 * holds the device's primary key. That method creates the device, or reads it back if it already
 * exists, through a RegistryManager built from stringConexao. Only after that does
 * Registro_AguardarMensagem connect over MQTT with the key and raise OnRegistroMsgRecebida for
 * each message. Failures are not thrown; they set the inherited RetNumero to 1 and put a message
 * in RetTexto.
 */
namespace TelriZo.Transmissor.Code {
    using Microsoft.Azure.Devices;
    using Microsoft.Azure.Devices.Client;
    using Zenlenex_Framework.Util;
    using System;
    using System.Text;
    using System.Threading.Tasks;
    using Task = System.Threading.Tasks.Task;

    class HubAzure : clPropriedades {

        /// <summary>
        /// Host name passed to DeviceClient.Create for receiving, while stringConexao is used only
        /// to reach the registry.
        /// </summary>
        string urlHubTransmissor = string.Empty;
        /// <summary>
        /// Stays empty until a device lookup succeeds; its length is what the retry loop in
        /// Registro_Inicializar tests.
        /// </summary>
        string chaveDispositivo  = string.Empty;
        public string idDispositivo = string.Empty;
        string stringConexao     = string.Empty;

        RegistryManager registryManager;

        /// <summary>
        /// The key is not a constructor argument; it is filled later from the registry.
        /// </summary>
        public HubAzure(string xIdDispositivo, string xUrlHubTransmissor, string xStringConexao) {
            this.urlHubTransmissor = xUrlHubTransmissor;
            this.stringConexao     = xStringConexao;
            this.idDispositivo     = xIdDispositivo;
        }

        /// <summary>
        /// Inicializa o registro do dispositivo Azure
        /// </summary>
        public void Registro_Inicializar() {
            // Blocks the caller, since each step is waited on synchronously. A successful listen
            // never returns, because the receive loop ends only on an exception.
            try {
                // Repeats every five seconds until a key is obtained. An exception escaping an
                // attempt stops the loop, and the method returns without listening.
                while (this.chaveDispositivo.Length == 0) {
                    // Failures the method handles itself, such as a registry connection error or
                    // an unreadable device, leave the key empty and lead to another attempt after
                    // the pause.
                    Registro_RetornarChaveDispositivo().Wait();

                    if (this.chaveDispositivo.Length == 0) {
                        RetNumero = 1;
                        RetTexto  = "Não foi Possível Registrar o Dispositivo";                        
                        System.Threading.Thread.Sleep(5000);
                    }
                }
            } catch (Exception e) {
                RetNumero = 1;
                RetTexto  = $"Erro ao Registrar o Dispositivo. Detalhe: {e.Message}";
                return;
            }

            try {
                Registro_AguardarMensagem().Wait();
            } catch (Exception e) {
                RetNumero = 1;
                RetTexto  = $"Erro ao Receber a Mensagem. Detalhe: {e.Message}";                
            }
        }

        /// <summary>
        /// Retorna a Chave do Dispositivo
        /// </summary>
        async Task Registro_RetornarChaveDispositivo() {
            try {
                // Created on the first successful attempt and reused by later retries. If creation
                // throws, the field stays null and the next attempt tries again.
                registryManager = registryManager ?? RegistryManager.CreateFromConnectionString(this.stringConexao);
            } catch (Exception e) {
                RetNumero = 1;
                RetTexto  = $"Erro ao Conectar ao Hub de Notificações. Detalhe: {e.Message}";
                return;
            }

            Device device = null;

            try {
                device = await registryManager.AddDeviceAsync(new Device(this.idDispositivo));
            } catch (Microsoft.Azure.Devices.Common.Exceptions.DeviceAlreadyExistsException) {
                try {
                    device = await registryManager.GetDeviceAsync(this.idDispositivo);
                } catch { }
            }

            // Reached when the read of an existing device failed, so the method returns with no
            // key and the caller retries.
            if(device == null) {
                return;
            }
            
            // Only the primary key is kept; Registro_AguardarMensagem uses it with idDispositivo
            // to authenticate.
            this.chaveDispositivo = device.Authentication.SymmetricKey.PrimaryKey;
        }

        /// <summary>
        /// Aguarda o recebimento de mensagens
        /// </summary>
        async Task Registro_AguardarMensagem() {
            try {
                using DeviceClient dispositivoCliente = DeviceClient.Create(this.urlHubTransmissor, new DeviceAuthenticationWithRegistrySymmetricKey(this.idDispositivo, this.chaveDispositivo), Microsoft.Azure.Devices.Client.TransportType.Mqtt);

                while (true) {
                    Microsoft.Azure.Devices.Client.Message mensagem = await dispositivoCliente.ReceiveAsync();
                    // A null result carries no message, so the loop polls again.
                    if (mensagem == null)
                        continue;

                    // The body is decoded as UTF-8, so accented text arrives intact.
                    OnRegistroMsgRecebida?.Invoke(Encoding.UTF8.GetString(mensagem.GetBytes()));
                    // The message is completed only after the handler returns. If the handler
                    // throws, completion is skipped and the catch ends listening.
                    await dispositivoCliente.CompleteAsync(mensagem);
                }
            } catch (Exception e) {
                RetNumero = 1;
                RetTexto  = $"Erro ao Conectar ao Hub de Notificações. Detalhe: {e.Message}";
            }
        }

        /// <summary>
        /// Evento Lançado Quando o Dispositivo Recebe uma Mensagem
        /// </summary>
        public event RegistroMsgRecebida OnRegistroMsgRecebida;
        /// <summary>
        /// Handlers receive the decoded body and run inline in the receive loop, so the next
        /// ReceiveAsync waits until they return.
        /// </summary>
        public delegate void RegistroMsgRecebida(string xMensagem);
    }
}
