namespace UltraViewEVP.Tools
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// A connection to one VOS service. Each call sends one request line and returns the reply
    /// line. A background thread reads the replies, so a dropped link is noticed between calls
    /// and reported through <see cref="LinkDown"/>.
    /// </summary>
    public class RpcClient : IDisposable
    {
        /// <summary>
        /// Guards the fields below; waited on for replies.
        /// </summary>
        private readonly object sync = new object();

        /// <summary>
        /// Reply lines read but not yet returned.
        /// </summary>
        private Queue<string> replies = new Queue<string>();

        /// <summary>
        /// The open connection, or null.
        /// </summary>
        private TcpClient tcpClient;

        /// <summary>
        /// The time-out, in milliseconds, given to Connect and used for each call.
        /// </summary>
        private int timeout;

        /// <summary>
        /// The last failure.
        /// </summary>
        private RpcError lastError = new RpcError(RpcErrorCode.NO_ERROR);

        /// <summary>
        /// Handles the <see cref="LinkDown"/> event.
        /// </summary>
        /// <param name="sender">The client whose link dropped.</param>
        /// <param name="args">Empty.</param>
        public delegate void LinkDownEventHandler(object sender, EventArgs args);

        /// <summary>
        /// Occurs once when the connection drops without <see cref="Disconnect"/> being called,
        /// on the reader thread.
        /// </summary>
        public event LinkDownEventHandler LinkDown;

        /// <summary>
        /// Gets the last failure (NO_ERROR after a successful Connect or call).
        /// </summary>
        public RpcError LastError
        {
            get
            {
                return this.lastError;
            }
        }

        /// <summary>
        /// Connects to a VOS service, closing any earlier connection first.
        /// </summary>
        /// <param name="host">A host name or address.</param>
        /// <param name="port">The service port.</param>
        /// <param name="timeoutMs">The time-out for connecting and for each call.</param>
        /// <returns>True if connected; else false, with LastError set.</returns>
        public bool Connect(string host, int port, int timeoutMs)
        {
            this.Disconnect();
            this.timeout = timeoutMs;
            TcpClient client = new TcpClient();
            try
            {
                if (!client.ConnectAsync(host, port).Wait(timeoutMs))
                {
                    client.Dispose();
                    this.lastError = new RpcError(RpcErrorCode.TIMED_OUT);
                    return false;
                }
            }
            catch (Exception)
            {
                client.Dispose();
                this.lastError = new RpcError(RpcErrorCode.CONNECTION_ERROR);
                return false;
            }

            lock (this.sync)
            {
                this.tcpClient = client;
                this.replies.Clear();
            }
            this.lastError = new RpcError(RpcErrorCode.NO_ERROR);
            Thread reader = new Thread(this.ReadReplies);
            reader.IsBackground = true;
            reader.Start(client);
            return true;
        }

        /// <summary>
        /// Calls a method without arguments.
        /// </summary>
        /// <param name="method">The method name.</param>
        /// <returns>The reply line.</returns>
        public string Call(string method)
        {
            return this.Call(method, null);
        }

        /// <summary>
        /// Calls a method. Strings are sent inside quotes as given, so callers escape their own.
        /// </summary>
        /// <param name="method">The method name.</param>
        /// <param name="args">The arguments (int, long, bool or string values), or null.</param>
        /// <returns>The reply line.</returns>
        /// <exception cref="SocketException">Not connected, the link dropped, or no reply came
        /// within the time-out (then LastError is TIMED_OUT).</exception>
        public string Call(string method, Dictionary<string, object> args)
        {
            StringBuilder request = new StringBuilder(method);
            string separator = " ";
            if (args != null)
            {
                foreach (KeyValuePair<string, object> arg in args)
                {
                    request.Append(separator).Append(arg.Key).Append('=').Append(RpcClient.FormatValue(arg.Value));
                    separator = ",";
                }
            }
            byte[] bytes = Encoding.UTF8.GetBytes(request.Append('\n').ToString());

            TcpClient client;
            lock (this.sync)
            {
                client = this.tcpClient;
                this.replies.Clear();
            }
            if (client == null)
            {
                throw this.Fail(RpcErrorCode.CONNECTION_ERROR, SocketError.NotConnected);
            }
            try
            {
                client.GetStream().Write(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
                throw this.Fail(RpcErrorCode.CONNECTION_ERROR, SocketError.ConnectionReset);
            }

            DateTime deadline = DateTime.UtcNow.AddMilliseconds(this.timeout);
            lock (this.sync)
            {
                while (this.replies.Count == 0 && this.tcpClient == client)
                {
                    TimeSpan left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                    {
                        throw this.Fail(RpcErrorCode.TIMED_OUT, SocketError.TimedOut);
                    }
                    Monitor.Wait(this.sync, left);
                }
                if (this.replies.Count > 0)
                {
                    this.lastError = new RpcError(RpcErrorCode.NO_ERROR);
                    return this.replies.Dequeue();
                }
            }
            throw this.Fail(RpcErrorCode.CONNECTION_ERROR, SocketError.ConnectionReset);
        }

        /// <summary>
        /// Closes the connection without raising <see cref="LinkDown"/>; does nothing when not
        /// connected.
        /// </summary>
        public void Disconnect()
        {
            TcpClient client;
            lock (this.sync)
            {
                client = this.tcpClient;
                this.tcpClient = null;
                Monitor.PulseAll(this.sync);
            }
            if (client != null)
            {
                client.Close();
            }
        }

        /// <summary>
        /// Disconnects.
        /// </summary>
        public void Dispose()
        {
            this.Disconnect();
        }

        /// <summary>
        /// Formats an argument value for the request line.
        /// </summary>
        /// <param name="value">An int, long, bool or string.</param>
        /// <returns>The value's text.</returns>
        private static string FormatValue(object value)
        {
            if (value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            if (value is string)
            {
                return "\"" + value + "\"";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads one line ended by a newline (a carriage return is kept as data).
        /// </summary>
        /// <param name="input">The stream to read.</param>
        /// <returns>The line without its newline, or null at the end of the stream.</returns>
        private static string ReadLine(Stream input)
        {
            MemoryStream line = new MemoryStream();
            int next;
            while ((next = input.ReadByte()) != '\n')
            {
                if (next < 0)
                {
                    return null;
                }
                line.WriteByte((byte)next);
            }
            return Encoding.UTF8.GetString(line.ToArray());
        }

        /// <summary>
        /// Records a failure and makes the exception to throw.
        /// </summary>
        /// <param name="code">The failure for LastError.</param>
        /// <param name="error">The socket error of the exception.</param>
        /// <returns>The exception.</returns>
        private SocketException Fail(RpcErrorCode code, SocketError error)
        {
            this.lastError = new RpcError(code);
            return new SocketException((int)error);
        }

        /// <summary>
        /// The reader thread: queues reply lines until the stream ends or fails, then raises
        /// <see cref="LinkDown"/> unless Disconnect or a new Connect replaced the connection.
        /// </summary>
        /// <param name="state">The connection to read.</param>
        private void ReadReplies(object state)
        {
            TcpClient client = (TcpClient)state;
            try
            {
                Stream input = new BufferedStream(client.GetStream());
                string line;
                while ((line = RpcClient.ReadLine(input)) != null)
                {
                    lock (this.sync)
                    {
                        this.replies.Enqueue(line);
                        Monitor.PulseAll(this.sync);
                    }
                }
            }
            catch (Exception)
            {
                // A failed read ends the link like the end of the stream.
            }

            bool dropped;
            lock (this.sync)
            {
                dropped = this.tcpClient == client;
                if (dropped)
                {
                    this.tcpClient = null;
                    Monitor.PulseAll(this.sync);
                }
            }
            if (dropped)
            {
                client.Close();
                LinkDownEventHandler handler = this.LinkDown;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }
    }
}
