// Stands in for COM's marshalling between a client and a local server: frames and values on the
// loopback socket the COM stand-in uses (see Com.cs).
using System;
using System.IO;

namespace ComStandIn
{
    static class Wire
    {
        // Frame kinds: Invoke, Advise, Unadvise (client to server); Reply, Error, eVent (server to client).
        public const char Invoke = 'I', Advise = 'A', Unadvise = 'U', Reply = 'R', Error = 'E', Event = 'V';

        public static void Put(BinaryWriter w, object v)
        {
            if (v == null) w.Write((byte)0);
            else if (v is string) { w.Write((byte)1); w.Write((string)v); }
            else if (v is string[]) { string[] a = (string[])v; w.Write((byte)2); w.Write(a.Length); foreach (string s in a) Put(w, s); }
            else if (v is bool) { w.Write((byte)3); w.Write((bool)v); }
            else if (v is uint) { w.Write((byte)4); w.Write((uint)v); }
            else if (v is int) { w.Write((byte)5); w.Write((int)v); }
            else if (v is DateTime) { w.Write((byte)6); w.Write(((DateTime)v).ToBinary()); }
            else throw new NotSupportedException("Cannot marshal " + v.GetType());
        }

        public static object Get(BinaryReader r)
        {
            switch (r.ReadByte())
            {
                case 0: return null;
                case 1: return r.ReadString();
                case 2:
                    string[] a = new string[r.ReadInt32()];
                    for (int i = 0; i < a.Length; i++) a[i] = (string)Get(r);
                    return a;
                case 3: return r.ReadBoolean();
                case 4: return r.ReadUInt32();
                case 5: return r.ReadInt32();
                default: return DateTime.FromBinary(r.ReadInt64());
            }
        }

        public static void PutAll(BinaryWriter w, object[] args)
        {
            w.Write(args.Length);
            foreach (object a in args) Put(w, a);
        }

        public static object[] GetAll(BinaryReader r)
        {
            object[] args = new object[r.ReadInt32()];
            for (int i = 0; i < args.Length; i++) args[i] = Get(r);
            return args;
        }
    }
}
