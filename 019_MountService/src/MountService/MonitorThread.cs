/*
 * Runs a system-tray message loop on its own STA thread and ends the mount session when a
 * single-shot timer expires or that loop exits. ThreadStart starts Run on the new thread and then
 * arms the timer, and ModifyTimer rebuilds the timer with a new timeout. When the timer elapses,
 * TimerEnd posts ExitThread to the tray thread's synchronization context so Application.Run
 * returns there; if no context has been captured yet, it calls RunEnd directly. RunEnd disposes
 * the timer and tray icon, clears the thread reference and calls MountManager.EndMount. The timer
 * and the start and expire times are guarded by mTimerlock.
 */
using System;
using System.Threading;
using System.Timers;

namespace MountService
{
    public class MonitorThread : IDisposable
    {
        #region Private
        /// <summary>
        /// Non-null from ThreadStart until Dispose or RunEnd. IsMonitorThread reads only this
        /// field, so clearing it lets MountManager start a fresh thread on the same instance for
        /// the next mount.
        /// </summary>
        private Thread mMonitorThread; //mMonitorThread Obj when created is not null
        /// <summary>
        /// Timeout of the current timer in milliseconds. SetTime adds it to mTimeStart to derive
        /// mTimeExpire.
        /// </summary>
        private double mTimeOut;
        private NotifyTray mTrayIcon;
        private System.Timers.Timer mTimer;
        /// <summary>
        /// Captured on the tray thread inside Run. TimerEnd runs on a timer thread and uses it to
        /// send the loop exit back to the thread that owns the message loop.
        /// </summary>
        private SynchronizationContext mTrayContext;
        #endregion Private

        public bool IsMonitorThread
        {
            get { return (this.mMonitorThread != null); }
        }

        public DateTime ExpireTime
        {
            get { return this.mTimeExpire; }
            set { this.mTimeExpire = value; }
        }

        /// <summary>
        /// Both values are UTC and are set together by SetTime. CanChangeExpiry compares against
        /// them, and ExpireTime exposes mTimeExpire without conversion.
        /// </summary>
        private DateTime mTimeStart = DateTime.UtcNow;
        private DateTime mTimeExpire = DateTime.UtcNow;
        private readonly object mTimerlock = new object();

        #region Constructors
        public MonitorThread()
        {
        }

        ~MonitorThread()
        {
            Logger.LogUtil.Debug("Destructor");
        }
        #endregion Constructors

        #region Disposal
        public void Dispose()
        {
            Logger.LogUtil.Trace("Enter");
            this.Dispose(true);
            GC.SuppressFinalize(this);
            Logger.LogUtil.Trace("Exit");
        }

        /// <summary>
        /// Only the disposing path releases anything. The timer goes first so it cannot fire during
        /// teardown, then the tray icon, then the thread reference, which makes IsMonitorThread
        /// false. The thread itself is not joined here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            Logger.LogUtil.Trace("Enter");
            if (disposing)
            {               
                // Free any other managed objects here.
                Logger.LogUtil.Trace("Performing dispose");
                DisposeTimer();

                DisposeNotifyTray();

                if (mMonitorThread != null)
                {
                    this.mMonitorThread = null;
                }
            }
            Logger.LogUtil.Trace("Exit");
        }
        #endregion Disposal

        /// <summary>
        /// Thread entry point; the argument is the MonitorThread handed to Thread.Start.
        /// Application.Run blocks this thread until its loop exits, and RunEnd then runs here on
        /// the tray thread.
        /// </summary>
        public static void Run(object monThreadObj)
        {
            Logger.LogUtil.Trace("Enter");

            MonitorThread mt = (MonitorThread)monThreadObj;
            mt.mTrayIcon = new NotifyTray(mt);
            // Created on this thread, so work posted to it executes inside this thread's message
            // loop.
            mt.mTrayContext = new System.Windows.Forms.WindowsFormsSynchronizationContext();
            System.Windows.Forms.Application.Run(mt.mTrayIcon);

            mt.RunEnd();
            Logger.LogUtil.Trace("Exit");
        }

        /// <summary>
        /// Runs on the tray thread when its loop exits; when the timer fires it ends that loop.
        /// Either way it ends in MountManager.EndMount.
        /// </summary>
        public void RunEnd()
        {
            Logger.LogUtil.Trace("Enter");
            // Disposing first makes IsMonitorThread false, so the EndMount call below skips
            // disposing the monitor a second time.
            this.Dispose();
            this.mMonitorThread = null;
            MountManager.Instance.EndMount();
            Logger.LogUtil.Trace("Exit");
        }

        public void ThreadStart(uint timeOut)
        {
            Logger.LogUtil.Trace("Enter");
            this.mTimeOut = timeOut;

            this.mMonitorThread = new Thread(new ParameterizedThreadStart(Run));
            // Windows Forms needs a single-threaded apartment to run the message loop and the tray
            // icon.
            this.mMonitorThread.SetApartmentState(ApartmentState.STA);
            this.mMonitorThread.Name = "Mount Service Monitor Thread";
            this.mMonitorThread.Start(this); //Send this obj to Run method

            // The times and the timer are set after Start returns, so Run may still be building
            // the tray while the timer is being armed.
            SetTime();
            Logger.LogUtil.Debug("Start the Timer with Timeout(ms)=" + this.mTimeOut);
            StartTimer(this.mTimeOut);

            Logger.LogUtil.Trace("Exit");
        }

        public void TimerEnd()
        {
            Logger.LogUtil.Trace("Enter");
            // Copied to a local so the null check and the Post see the same value. It stays null
            // until Run creates it; in that case RunEnd runs on this timer thread instead.
            SynchronizationContext ctx = this.mTrayContext;
            if (ctx != null)
            {
                // ExitThread makes Application.Run return inside Run, and Run then calls RunEnd on
                // the tray thread.
                ctx.Post(state => System.Windows.Forms.Application.ExitThread(), null);
            }
            else
            {
                RunEnd();
            }
            Logger.LogUtil.Trace("Exit");
        }

        #region Helper Methods

        /// <summary>
        /// Creates the timer or reuses it with the new interval, always single-shot, then enables
        /// it. Every call adds one more Elapsed handler to whichever timer it uses.
        /// </summary>
        public void StartTimer(double timeOut)
        {
            Logger.LogUtil.Trace("Enter");
            Logger.LogUtil.Info("Params - TimeOut(ms)=" + timeOut);

            lock (mTimerlock)
            {
                if (mTimer == null)
                {
                    mTimer = new System.Timers.Timer(timeOut);
                }
                else
                {
                    mTimer.Interval = timeOut;
                }
                mTimer.AutoReset = false; //Single shot..only call when timer finishes
                mTimer.Elapsed += new ElapsedEventHandler((sender, e) => { EndTimerEvent(sender, e, this); });

                mTimer.Enabled = true;
            }

            Logger.LogUtil.Trace("Exit");
        }

        public void StopTimer()
        {
            Logger.LogUtil.Trace("Enter");

            lock (mTimerlock)
            {
                if (mTimer != null)
                {
                    mTimer.Stop();
                }
            }

            Logger.LogUtil.Trace("Exit");
        }

        /// <summary>
        /// Sets mTimer to null so the next StartTimer builds a new timer. Once mTimer is null,
        /// further calls do nothing.
        /// </summary>
        public void DisposeTimer()
        {
            Logger.LogUtil.Trace("Enter");

            lock (mTimerlock)
            {
                if (mTimer != null)
                {
                    mTimer.Dispose();
                    mTimer = null;
                }
            }

            Logger.LogUtil.Trace("Exit");
        }

        /// <summary>
        /// Without bForce, the timer is replaced only if the new timeout would not move expiry
        /// earlier. When it is replaced, the countdown restarts from now with the full new timeout.
        /// Example: a timer started at 10:00:00 with 60000 ms expires at 10:01:00. At 10:00:40,
        /// ModifyTimer(30000) tests 10:00:30, which is earlier, so nothing changes.
        /// ModifyTimer(120000) tests 10:02:00, so the timer is rebuilt and now expires at 10:02:40.
        /// </summary>
        public void ModifyTimer(double timeOut, bool bForce = false)
        {
            Logger.LogUtil.Trace("Enter");
            Logger.LogUtil.Info("Params - TimeOut(ms)=" + timeOut + " Force=" + bForce);

            if (bForce || (!bForce && (CanChangeExpiry(timeOut))))
            {
                DisposeTimer();

                mTimeOut = timeOut;

                SetTime();
                StartTimer(mTimeOut);
            }

            Logger.LogUtil.Trace("Exit");
        }

        /// <summary>
        /// The candidate expiry is measured from the current start time, not from now. While
        /// mTimeExpire is as SetTime left it, this is true exactly when timeOut is at least
        /// mTimeOut, and an equal value counts as allowed.
        /// </summary>
        private bool CanChangeExpiry(double timeOut)
        {
            bool retVal = false;

            DateTime tXpire = this.mTimeStart.AddMilliseconds(timeOut);
            if (DateTime.Compare(tXpire, this.mTimeExpire) >= 0)
            {
                retVal = true;
            }

            return retVal;
        }

        private void SetTime()
        {
            Logger.LogUtil.Trace("Enter");
            //Set Start and Expire Time

            lock (mTimerlock)
            {
                //remember the start and set the expire time
                this.mTimeStart = DateTime.UtcNow;
                this.mTimeExpire = mTimeStart.AddMilliseconds(this.mTimeOut);
            }

            Logger.LogUtil.Debug("MonitorThread.SetTime - StartTime=" + this.mTimeStart.ToLocalTime().ToString("yyyy/MM/dd hh:mm:ss tt") + ", ExpireTime=" + this.mTimeExpire.ToLocalTime().ToString("yyyy/MM/dd hh:mm:ss tt"));
            Logger.LogUtil.Debug("MonitorThread.SetTime - Timeout(ms)=" + this.mTimeOut);

            Logger.LogUtil.Trace("Exit");
        }

        /// <summary>
        /// Static handler bound through a lambda in StartTimer. A System.Timers.Timer without a
        /// synchronizing object raises Elapsed on a thread-pool thread, not on the tray thread.
        /// </summary>
        public static void EndTimerEvent(Object sender, ElapsedEventArgs e, MonitorThread thr)
        {
            Logger.LogUtil.Info("MonitorThread.EndTimerEvent");

            thr.TimerEnd();
        }

        /// <summary>
        /// Sets the field to null so a second call from Dispose or elsewhere does nothing.
        /// </summary>
        public void DisposeNotifyTray()
        {
            Logger.LogUtil.Trace("Enter");
            if (this.mTrayIcon != null)
            {
                this.mTrayIcon.Dispose();
                this.mTrayIcon = null;
            }
            Logger.LogUtil.Trace("Exit");
        }

        #endregion Helper Methods
    } //class

} //namespace MountService
