/*
 * Application exception whose message always starts with the VfsException resource text.
 */
using System;

namespace RENRILIO.RalsaFen.VFSMountServicePlugIn
{
    public class VfsException : ApplicationException
    {
        public VfsException(string message) : base(Properties.Resources.VfsException + message)
        { }
    }
}
