// Stand-in do Azure IoT Hub, que não pode ser tido aqui (o NuGet não serve Microsoft.Azure.Devices
// nem Microsoft.Azure.Devices.Client). Não é o serviço real: um hub em memória, neste processo,
// com um registro de dispositivos e suas chaves e uma fila de mensagens por dispositivo, só com os
// membros que o HubAzure do Transmissor chama. HubSimulado.Enviar põe uma mensagem na fila.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Azure.Devices
{
    public static class HubSimulado
    {
        internal static readonly ConcurrentDictionary<string, Device> Dispositivos = new ConcurrentDictionary<string, Device>();
        internal static readonly ConcurrentDictionary<string, BlockingCollection<byte[]>> Filas = new ConcurrentDictionary<string, BlockingCollection<byte[]>>();

        /// <summary>
        /// Põe uma mensagem na fila do dispositivo, como o back-end faria.
        /// </summary>
        public static void Enviar(string xIdDispositivo, string xTexto)
        {
            Fila(xIdDispositivo).Add(Encoding.UTF8.GetBytes(xTexto));
        }

        internal static BlockingCollection<byte[]> Fila(string xIdDispositivo)
        {
            return Filas.GetOrAdd(xIdDispositivo, _ => new BlockingCollection<byte[]>());
        }
    }

    public class Device
    {
        public Device(string id)
        {
            Id = id;
        }

        public string Id { get; }
        public AuthenticationMechanism Authentication { get; set; }
    }

    public class AuthenticationMechanism
    {
        public SymmetricKey SymmetricKey { get; set; }
    }

    public class SymmetricKey
    {
        public string PrimaryKey { get; set; }
    }

    public class RegistryManager
    {
        public static RegistryManager CreateFromConnectionString(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString) || !connectionString.Contains("HostName="))
                throw new ArgumentException("A string de conexão precisa de HostName.");
            return new RegistryManager();
        }

        /// <summary>
        /// Registra o dispositivo com uma chave simétrica nova.
        /// </summary>
        public Task<Device> AddDeviceAsync(Device device)
        {
            var chave = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(chave);
            device.Authentication = new AuthenticationMechanism { SymmetricKey = new SymmetricKey { PrimaryKey = Convert.ToBase64String(chave) } };
            if (!HubSimulado.Dispositivos.TryAdd(device.Id, device))
                throw new Common.Exceptions.DeviceAlreadyExistsException(device.Id);
            return Task.FromResult(device);
        }

        public Task<Device> GetDeviceAsync(string deviceId)
        {
            HubSimulado.Dispositivos.TryGetValue(deviceId, out Device device);
            return Task.FromResult(device);
        }
    }
}

namespace Microsoft.Azure.Devices.Common.Exceptions
{
    public class DeviceAlreadyExistsException : Exception
    {
        public DeviceAlreadyExistsException(string deviceId) : base("O dispositivo " + deviceId + " já existe.")
        {
        }
    }
}

namespace Microsoft.Azure.Devices.Client
{
    public enum TransportType
    {
        Amqp,
        Http1,
        Mqtt
    }

    public class DeviceAuthenticationWithRegistrySymmetricKey
    {
        public DeviceAuthenticationWithRegistrySymmetricKey(string deviceId, string key)
        {
            DeviceId = deviceId;
            Key = key;
        }

        public string DeviceId { get; }
        public string Key { get; }
    }

    public class Message
    {
        private readonly byte[] corpo;

        public Message(byte[] byteArray)
        {
            corpo = byteArray;
        }

        public byte[] GetBytes()
        {
            return corpo;
        }
    }

    public class DeviceClient : IDisposable
    {
        private readonly BlockingCollection<byte[]> fila;
        private Message pendente;

        private DeviceClient(BlockingCollection<byte[]> xFila)
        {
            fila = xFila;
        }

        /// <summary>
        /// Conecta o dispositivo; a chave tem de ser a que o registro lhe deu.
        /// </summary>
        public static DeviceClient Create(string hostname, DeviceAuthenticationWithRegistrySymmetricKey authenticationMethod, TransportType transportType)
        {
            if (!HubSimulado.Dispositivos.TryGetValue(authenticationMethod.DeviceId, out Device device) || device.Authentication.SymmetricKey.PrimaryKey != authenticationMethod.Key)
                throw new UnauthorizedAccessException("Dispositivo ou chave inválidos: " + authenticationMethod.DeviceId);
            return new DeviceClient(HubSimulado.Fila(authenticationMethod.DeviceId));
        }

        /// <summary>
        /// A primeira mensagem da fila, que fica lá até CompleteAsync; null quando nada chega
        /// em um segundo.
        /// </summary>
        public Task<Message> ReceiveAsync()
        {
            return Task.Run(() =>
            {
                if (pendente == null && fila.TryTake(out byte[] corpo, 1000))
                    pendente = new Message(corpo);
                return pendente;
            });
        }

        public Task CompleteAsync(Message message)
        {
            if (message == pendente)
                pendente = null;
            return Task.FromResult(0);
        }

        /// <summary>
        /// Fecha a conexão; uma mensagem recebida e não completada volta para a fila.
        /// </summary>
        public void Dispose()
        {
            if (pendente != null)
                fila.Add(pendente.GetBytes());
            pendente = null;
        }
    }
}
