// Stands in for the runtime-callable wrapper COM gives a client: a proxy implementing one
// interface whose calls go to a ComObject (RealProxy on .NET Framework/Mono, DispatchProxy on .NET).
using System;
using System.Reflection;
#if NETFRAMEWORK
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
#endif

namespace ComStandIn
{
#if NETFRAMEWORK
    class ComProxy : RealProxy
    {
        readonly ComObject target;

        public ComProxy(ComObject target, Type iface) : base(iface)
        {
            this.target = target;
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            object[] args = call.Args;
            try
            {
                object ret = target.Invoke((MethodInfo)call.MethodBase, args);
                return new ReturnMessage(ret, args, args.Length, call.LogicalCallContext, call);
            }
            catch (Exception e)
            {
                return new ReturnMessage(e, call);
            }
        }
    }
#else
    public class ComDispatch : DispatchProxy
    {
        internal ComObject Target;

        protected override object Invoke(MethodInfo m, object[] args)
        {
            return Target.Invoke(m, args);
        }
    }
#endif
}
