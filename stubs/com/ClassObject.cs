// Stands in for COM's server side of a local server: a registered class object listening on a
// loopback port. Each client connection gets its own object from the class factory; its calls are
// invoked on the object through the interface they name, and advised events are sent back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace ComStandIn
{
    class ClassObject
    {
        readonly Func<object> create;
        readonly string file;
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly List<Connection> connections = new List<Connection>();

        public ClassObject(Guid clsid, Func<object> create, string file)
        {
            this.create = create;
            this.file = file;
            listener.Start();
        }

        public void Publish()
        {
            new Thread(Accept) { IsBackground = true }.Start();
            File.WriteAllText(file, ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
        }

        public void Revoke()
        {
            File.Delete(file);
            listener.Stop();
        }

        public void Disconnect(object obj)
        {
            lock (connections) foreach (Connection c in connections.Where(c => c.Target == obj).ToList()) c.Close();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    Connection c = new Connection(listener.AcceptTcpClient(), this);
                    lock (connections) connections.Add(c);
                    new Thread(c.Serve) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // listener stopped
            }
        }

        class Connection
        {
            readonly TcpClient tcp;
            readonly ClassObject owner;
            readonly BinaryWriter w;
            readonly List<KeyValuePair<EventInfo, Delegate>> handlers = new List<KeyValuePair<EventInfo, Delegate>>();
            public object Target;
            bool busy, disconnect;

            public Connection(TcpClient tcp, ClassObject owner)
            {
                this.tcp = tcp;
                this.owner = owner;
                w = new BinaryWriter(tcp.GetStream());
            }

            /// <summary>
            /// A call in progress still gets its reply; the connection closes after it.
            /// </summary>
            public void Close()
            {
                lock (this)
                {
                    if (busy) disconnect = true;
                    else tcp.Close();
                }
            }

            public void Serve()
            {
                BinaryReader r = new BinaryReader(tcp.GetStream());
                try
                {
                    try
                    {
                        Target = owner.create();
                        Send(Wire.Reply, null, new object[0]);
                    }
                    catch (Exception e)
                    {
                        Send(Wire.Error, (e.InnerException ?? e).Message, null);
                        return;
                    }
                    while (true)
                    {
                        char kind = r.ReadChar();
                        lock (this) busy = true;
                        Type iface = FindInterface(r.ReadString());
                        try
                        {
                            if (kind == Wire.Invoke) Invoke(iface, r.ReadString(), Wire.GetAll(r));
                            else if (kind == Wire.Advise) Advise(iface);
                            else Unadvise();
                            if (kind != Wire.Invoke) Send(Wire.Reply, null, new object[0]);
                        }
                        catch (Exception e)
                        {
                            Send(Wire.Error, (e is TargetInvocationException ? e.InnerException : e).Message, null);
                        }
                        lock (this)
                        {
                            busy = false;
                            if (disconnect) return;
                        }
                    }
                }
                catch (Exception)
                {
                    // client released the object or was disconnected
                }
                finally
                {
                    Unadvise();
                    tcp.Close();
                    lock (owner.connections) owner.connections.Remove(this);
                    Target = null; // the object is now garbage unless the server still holds it
                }
            }

            Type FindInterface(string name)
            {
                return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).First(t => t != null);
            }

            void Invoke(Type iface, string method, object[] args)
            {
                MethodInfo m = iface.GetMethods().First(x => x.Name == method && x.GetParameters().Length == args.Length);
                object ret = m.Invoke(Target, args);
                Send(Wire.Reply, ret, args);
            }

            void Advise(Type sinkInterface)
            {
                foreach (MethodInfo m in sinkInterface.GetMethods())
                {
                    EventInfo evt = Target.GetType().GetEvent(m.Name);
                    ParameterExpression[] ps = m.GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
                    Expression body = Expression.Call(Expression.Constant(this), typeof(Connection).GetMethod("Fire"), Expression.Constant(sinkInterface.FullName), Expression.Constant(m.Name),
                        Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))));
                    Delegate d = Expression.Lambda(evt.EventHandlerType, body, ps).Compile();
                    evt.AddEventHandler(Target, d);
                    lock (handlers) handlers.Add(new KeyValuePair<EventInfo, Delegate>(evt, d));
                }
            }

            void Unadvise()
            {
                lock (handlers)
                {
                    foreach (var h in handlers) h.Key.RemoveEventHandler(Target, h.Value);
                    handlers.Clear();
                }
            }

            public void Fire(string sinkInterface, string method, object[] args)
            {
                try
                {
                    lock (w)
                    {
                        w.Write(Wire.Event);
                        w.Write(sinkInterface);
                        w.Write(method);
                        Wire.PutAll(w, args);
                        w.Flush();
                    }
                }
                catch (Exception)
                {
                    // a sink that went away misses the event, as with COM
                }
            }

            void Send(char kind, object value, object[] args)
            {
                lock (w)
                {
                    w.Write(kind);
                    if (kind == Wire.Error) w.Write((string)value);
                    else { Wire.Put(w, value); Wire.PutAll(w, args); }
                    w.Flush();
                }
            }
        }
    }
}
