using System.Collections.Generic;
using System.Linq;
using ComStandIn;

namespace COMHelper
{
    /// <summary>
    /// CoLockObjectExternal for the server's objects: a locked object stays alive (and keeps the
    /// server's object count) until UnLockExtList unlocks and disconnects every one of them.
    /// </summary>
    public class LockObjectExternal
    {
        public static readonly LockObjectExternal Instance = new LockObjectExternal();

        private readonly List<object> mLocked = new List<object>();

        public void LockExt(object obj)
        {
            lock (mLocked)
            {
                mLocked.Add(obj);
            }
        }

        public void UnLockExtList()
        {
            List<object> locked;
            lock (mLocked)
            {
                locked = mLocked.Distinct().ToList();
                mLocked.Clear();
            }
            foreach (object obj in locked)
            {
                Com.DisconnectObject(obj);
            }
        }
    }
}
