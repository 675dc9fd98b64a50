// The status channel of the agents: "-W \\.\pipe\<name>" names the caller's named pipe, which
// .NET on Linux serves as the Unix socket <temp folder>/CoreFxPipe_<name>. A message is
// "key<TAB>value" lines (a key may repeat), ended by a blank line, CR LF throughout.
// Ctrl-C (SIGINT) and Ctrl-Break (SIGQUIT), as a caller's stop sends them, interrupt the run: the
// message the agent set aside as InProgress (its save set in progress, failed) and a failed EXIT
// are sent, and the agent exits with 1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Unix;
using Mono.Unix.Native;

class StatusPipe : IDisposable
{
    private Socket socket;
    public string[] InProgress;

    public StatusPipe(string pipeName, string tool)
    {
        var signals = new[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGQUIT) };
        new Thread(() =>
        {
            UnixSignal.WaitAny(signals);
            lock (this)
            {
                if (InProgress != null)
                    Send(InProgress);
                Send("<TYPE>", "EXIT", "completion status", "failed");
                Dispose();
                Environment.Exit(Tools.ExitingWithFailure(tool, "interrupted"));
            }
        }) { IsBackground = true }.Start();
        if (string.IsNullOrEmpty(pipeName))
            return;
        string path = Path.Combine(Path.GetTempPath(), "CoreFxPipe_" + pipeName.Substring(pipeName.LastIndexOf('\\') + 1));
        socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
        socket.Connect(new UnixEndPoint(path));
    }

    public void Send(params string[] keyValues)
    {
        var message = new StringBuilder();
        for (int i = 0; i + 1 < keyValues.Length; i += 2)
            message.Append(keyValues[i]).Append('\t').Append(keyValues[i + 1]).Append("\r\n");
        message.Append("\r\n");
        lock (this)
            if (socket != null)
                socket.Send(Encoding.UTF8.GetBytes(message.ToString()));
    }

    public void Dispose()
    {
        lock (this)
        {
            if (socket == null)
                return;
            socket.Shutdown(SocketShutdown.Send);
            socket.Close();
            socket = null;
        }
        // The caller reads the pipe on its own thread and stops reading once the agent has
        // exited, so the last message is given a moment to be taken.
        Thread.Sleep(300);
    }

    class UnixEndPoint : EndPoint
    {
        private readonly string path;

        public UnixEndPoint(string path)
        {
            this.path = path;
        }

        public override AddressFamily AddressFamily
        {
            get { return AddressFamily.Unix; }
        }

        public override SocketAddress Serialize()
        {
            byte[] name = Encoding.UTF8.GetBytes(path);
            var address = new SocketAddress(AddressFamily.Unix, 2 + name.Length + 1);
            for (int i = 0; i < name.Length; i++)
                address[2 + i] = name[i];
            return address;
        }

        public override EndPoint Create(SocketAddress address)
        {
            return this;
        }
    }
}
