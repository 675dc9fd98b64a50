/*
 * Ties each instance to LocalServer's object count: construction increments it, and finalization
 * decrements it and lets the server try to terminate.
 */
namespace MountService
{
    public class RefCountObjectBase
    {
        public RefCountObjectBase()
        {
            Logger.LogUtil.Info("RefCountObjectBase constructor.");

            LocalServer.InterlockedIncrementObjectsCount();
        }

        ~RefCountObjectBase()
        {
            Logger.LogUtil.Info("RefCountObjectBase destructor.");

            LocalServer.InterlockedDecrementObjectsCount();
            LocalServer.AttemptToTerminateServer();
        }
    }//class
} //namespace MountService
