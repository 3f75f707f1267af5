using System;
using System.Threading;

namespace Zenlenex_Framework.Util
{
    /// <summary>
    /// Tarefa de longa duração numa thread própria (MTA, em segundo plano), como as filas do
    /// Transmissor.
    /// </summary>
    public class Task
    {
        private readonly Thread thread;

        public Task(Action xAcao)
        {
            thread = new Thread(() => xAcao()) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.MTA);
        }

        public void Iniciar()
        {
            thread.Start();
        }
    }
}
