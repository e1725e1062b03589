/*
 * Sends a command to a remote server and collects its result, either on the calling thread or on a
 * new thread. Both paths create a fresh Requester for each call and pass it the shared endpoint
 * field. The synchronous path returns the code as Err. The asynchronous path hands the raw Int32
 * code and the result object to a callback.
 */
using System;
using System.Threading;

using Nordemex.RemoteCommand;
using Nordemex.CommLib.Base;

namespace Nordemex.CommLib
{
    /// <summary>
    /// Клиент, отправляет запросы на выполнение операций
    /// </summary>
   public class Client
    {
        /// <summary>
        /// Удаленная точка клиента
        /// </summary>
        private Endpoint endpoint = null;

        /// <summary>
        /// Удаленная точка
        /// </summary>
        public Endpoint Endpoint
        {
            get { return endpoint; }
            set { endpoint = value; }
        }

        /// <summary>
        /// Конструктор. Создает экземпляр удаленной точки.
        /// </summary>
        public Client()
        {
            endpoint = new Endpoint();
        }

        /// <summary>
        /// Конструктор. Создает экземпляр удаленной точки. адрес - ip-адрес Nordemex.CommSrver.
        /// </summary>
        /// <param name="address">ip-адрес Nordemex.CommSrver</param>
        public Client(string address)
        {
            endpoint = new Endpoint(address);
        }

        /// <summary>
        /// Выполняет команду на удаленной машине (синхронно).
        /// </summary>
        /// <param name="cmd">команда которая будет выполнена на учалённой машине.</param>
        /// <param name="cmdResult">Запрошенный результат.</param>
        /// <returns>код ошибки</returns>
        public Err ExecuteCommand(Cmd cmd, ResultCmd cmdResult)
        {
            // A null command is rejected with Err.BadParam before any network work.
            if (cmd == null)
            {
                cmdResult = null;
                return Err.BadParam;
            }

            Requester requester = new Requester();
            
            Int32 res = requester.Request(endpoint, cmd, cmdResult);
            // The Int32 from Requester is cast straight to Err, so transport codes (-1, -2, -3)
            // and a nonzero rc from the server pass through unchanged.
            return (Err)res;
        }

        private class AsyncWorkerParams
        {
            public Cmd cmd;
            public ResultCmd result;
            public AsyncWorkerHandler resultHandler;


            public AsyncWorkerParams(Cmd cmd, ResultCmd result, AsyncWorkerHandler resultHandler)
            {
                this.cmd = cmd;
                this.result = result;
                this.resultHandler = resultHandler;
            }

        }

        public delegate void AsyncWorkerHandler(Int32 code, ResultCmd cmdResult);

        /// <summary>
        /// Runs on the thread started by ExecuteCommandAsync and reads the endpoint field only
        /// then. Changing Endpoint after the call can therefore affect a request not yet sent.
        /// </summary>
        private void AsyncWorker(Object parameters)
        {
            AsyncWorkerParams par = parameters as AsyncWorkerParams;
            if (par != null)
            {
                // -1 is reported to the callback when the command or result object is null,
                // without contacting the server.
                Int32 res = -1;
                if ((par.cmd != null) && (par.result != null))
                {
                    Requester requester = new Requester();
                    res = requester.Request(endpoint, par.cmd, par.result);
                }
                if (par.resultHandler != null)
                {
                    // The callback runs on the worker thread, not on the caller's thread.
                    par.resultHandler(res, par.result);
                }
            }
        }

        /// <summary>
        /// Starts one new thread per call and returns at once. The thread is not a background
        /// thread, so an unfinished request keeps the process alive.
        /// </summary>
        public void ExecuteCommandAsync(Cmd cmd, ResultCmd result, AsyncWorkerHandler resultHandler)
        {
            System.Threading.Thread t = new System.Threading.Thread(
                new System.Threading.ParameterizedThreadStart(AsyncWorker));
            AsyncWorkerParams par = new AsyncWorkerParams(cmd, result, resultHandler);
            t.Start(par);
        }
    }
}
