namespace UltraViewEVP.Tools
{
    using System;
    using System.IO;
    using System.Net.Sockets;
    using System.Threading;

    /// <summary>
    /// One file transfer to the data port the VOS gave in its pushFile reply, run as a
    /// <see cref="WaitCallback"/>.
    /// </summary>
    public class SendFileState
    {
        /// <summary>
        /// The VOS host.
        /// </summary>
        private string host;

        /// <summary>
        /// The data port.
        /// </summary>
        private int port;

        /// <summary>
        /// The bytes to send; closed after sending.
        /// </summary>
        private Stream data;

        /// <summary>
        /// Set when the transfer has ended, whether or not it succeeded.
        /// </summary>
        private ManualResetEvent done;

        /// <summary>
        /// Initializes a new instance of the <see cref="SendFileState"/> class.
        /// </summary>
        /// <param name="host">The VOS host.</param>
        /// <param name="port">The data port.</param>
        /// <param name="data">The bytes to send; the transfer closes it.</param>
        /// <param name="done">Set when the transfer has ended.</param>
        public SendFileState(string host, int port, Stream data, ManualResetEvent done)
        {
            this.host = host;
            this.port = port;
            this.data = data;
            this.done = done;
        }

        /// <summary>
        /// Connects to the data port, sends every byte of the stream, closes both and sets the
        /// event. A failure leaves the file unsent (the VOS then keeps nothing) and is not thrown.
        /// </summary>
        /// <param name="state">Not used.</param>
        public void SendData(object state)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(this.host, this.port);
                    this.data.CopyTo(client.GetStream());
                }
            }
            catch (Exception)
            {
                // Thrown on a thread-pool thread, it would end the process.
            }
            finally
            {
                this.data.Close();
                this.done.Set();
            }
        }
    }
}
