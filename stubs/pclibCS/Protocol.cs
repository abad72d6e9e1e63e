// Stand-in for pclibCS's tunnels to the intercoms and the sequences of transactions run over them.
// The intercoms are simulated from the stand-in server folder (see Server.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using pclibCS.External;
using pclibCS.Protocol.Transactions;
using serverModelLib.Model;

namespace pclibCS.Protocol
{
    public class Tunnel
    {
        internal IntercomState Intercom { get; private set; }

        /// <summary>
        /// Answers, off the caller's thread, true only for a lift of the server whose intercom is connected.
        /// </summary>
        public void Open(int id, Action<bool> opened)
        {
            Task.Run(() =>
            {
                Intercom = Server.Intercoms.FirstOrDefault(i => i.Id == id && i.connected);
                opened(Intercom != null);
            });
        }

        public void Close(Action<bool> closed)
        {
            Intercom = null;
            closed?.Invoke(true);
        }
    }

    public class Sequence
    {
        private readonly bool persistent;
        private readonly Action<Sequence> finished;
        private readonly Action<Transaction, long, long> progress;
        private readonly Action<Transaction> started;
        private readonly Action<Transaction, bool> done;

        /// <summary>
        /// A sequence that is not persistent closes its tunnel when it ends. The callbacks may be null.
        /// </summary>
        public Sequence(bool persistent, Action<Sequence> finished, Action<Transaction, long, long> progress,
            Action<Transaction> started, Action<Transaction, bool> done)
        {
            this.persistent = persistent;
            this.finished = finished;
            this.progress = progress;
            this.started = started;
            this.done = done;
        }

        public Tunnel Tunnel { get; set; }
        public IList<Transaction> Transactions { get; } = new List<Transaction>();
        /// <summary>True when every transaction ran without error.</summary>
        public bool Success { get; private set; }

        public void Add(Transaction transaction)
        {
            Transactions.Add(transaction);
        }

        /// <summary>
        /// Runs the transactions in order on a thread of its own, stops at the first that fails, and then
        /// calls the completion callback.
        /// </summary>
        public void Start()
        {
            IntercomState intercom = Tunnel?.Intercom ?? throw new InvalidOperationException("The tunnel is not open.");
            new Thread(() =>
            {
                Success = Transactions.All(t => Run(t, intercom));
                if (!persistent)
                    Tunnel.Close(null);
                finished?.Invoke(this);
            }) { IsBackground = true }.Start();
        }

        private bool Run(Transaction transaction, IntercomState intercom)
        {
            started?.Invoke(transaction);
            try
            {
                if (intercom.busy)
                    transaction.Fail(ELnDpErrorCodes.Busy, "Intercom is busy.");
                else if (transaction.RemotePath != Transaction.Camera)
                    transaction.Fail(ELnDpErrorCodes.FileNotFound, "File '" + transaction.RemotePath + "' was not found.");
                else
                    transaction.Run(intercom, progress);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                transaction.Fail(ELnDpErrorCodes.IoError, e.Message);
            }
            done?.Invoke(transaction, !transaction.Error);
            return !transaction.Error;
        }
    }
}
