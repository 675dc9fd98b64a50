// Stands in for a COM client's reference to an object in a local server (a __ComObject): calls go
// to the serving process over the loopback socket, events it sends are handed to advised sinks.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace ComStandIn
{
    public sealed class ComObject
    {
        readonly TcpClient tcp;
        readonly BinaryWriter w;
        readonly BlockingCollection<object[]> replies = new BlockingCollection<object[]>();
        readonly Dictionary<string, object> sinks = new Dictionary<string, object>();
        readonly object callLock = new object();
        volatile bool closed;

        internal ComObject(TcpClient tcp)
        {
            this.tcp = tcp;
            w = new BinaryWriter(tcp.GetStream());
            new Thread(Read) { IsBackground = true }.Start();
            Wait(); // the server's class factory made the object, or says why not
        }

        /// <summary>QueryInterface: a reference to this object through interface T.</summary>
        public T As<T>()
        {
#if NETFRAMEWORK
            return (T)new ComProxy(this, typeof(T)).GetTransparentProxy();
#else
            object p = System.Reflection.DispatchProxy.Create(typeof(T), typeof(ComDispatch));
            ((ComDispatch)p).Target = this;
            return (T)p;
#endif
        }

        /// <summary>Runs m on the server's object; ref and out values come back in args.</summary>
        public object Invoke(MethodInfo m, object[] args)
        {
            lock (callLock)
            {
                Send(Wire.Invoke, m.DeclaringType.FullName, m.Name, args);
                object[] rep = Wait();
                for (int i = 0; i < args.Length; i++) args[i] = rep[i + 1];
                return rep[0];
            }
        }

        /// <summary>IConnectionPoint.Advise for the source interface sinkInterface.</summary>
        public void Advise(Type sinkInterface, object sink)
        {
            lock (callLock)
            {
                lock (sinks) sinks[sinkInterface.FullName] = sink;
                Send(Wire.Advise, sinkInterface.FullName, null, null);
                Wait();
            }
        }

        public void Unadvise(Type sinkInterface)
        {
            lock (callLock)
            {
                Send(Wire.Unadvise, sinkInterface.FullName, null, null);
                Wait();
                lock (sinks) sinks.Remove(sinkInterface.FullName);
            }
        }

        /// <summary>Marshal.ReleaseComObject: the server drops its object for this client.</summary>
        public void Release()
        {
            closed = true;
            tcp.Close();
        }

        void Send(char kind, string iface, string method, object[] args)
        {
            if (closed) throw new COMException("The object invoked has disconnected from its clients.", Com.RPC_E_DISCONNECTED);
            try
            {
                w.Write(kind);
                w.Write(iface);
                if (method != null) { w.Write(method); Wire.PutAll(w, args); }
                w.Flush();
            }
            catch (IOException)
            {
                throw new COMException("The object invoked has disconnected from its clients.", Com.RPC_E_DISCONNECTED);
            }
        }

        object[] Wait()
        {
            object[] rep = replies.Take();
            if (rep[0] is COMException) throw (COMException)rep[0];
            return rep;
        }

        void Read()
        {
            BinaryReader r = new BinaryReader(tcp.GetStream());
            try
            {
                while (true)
                {
                    char kind = r.ReadChar();
                    if (kind == Wire.Error) replies.Add(new object[] { new COMException(r.ReadString()) });
                    else if (kind == Wire.Reply) replies.Add(new object[] { Wire.Get(r) }.Concat(Wire.GetAll(r)).ToArray());
                    else
                    {
                        string iface = r.ReadString(), method = r.ReadString();
                        object[] args = Wire.GetAll(r);
                        object sink;
                        lock (sinks) sinks.TryGetValue(iface, out sink);
                        if (sink != null) sink.GetType().GetInterfaces().First(t => t.FullName == iface).GetMethod(method).Invoke(sink, args);
                    }
                }
            }
            catch (Exception)
            {
                closed = true;
                replies.Add(new object[] { new COMException("The object invoked has disconnected from its clients.", Com.RPC_E_DISCONNECTED) });
            }
        }
    }
}
