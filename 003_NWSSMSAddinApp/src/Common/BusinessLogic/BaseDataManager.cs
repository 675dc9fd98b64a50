using System;
using System.Diagnostics;
using System.Threading.Tasks;
using NWSSMSAddinApp.Common.Model;

namespace NWSSMSAddinApp.Common.BusinessLogic
{
    /// <summary>
    /// Keeps a data manager's storage: Initialize loads it from FilePath, Dispose saves it there,
    /// and status messages go to the listeners registered with OnStatus.
    /// </summary>
    public abstract class BaseDataManager : IDisposable
    {
        private event Action<string> m_OnStatus;

        public string FilePath { get; protected set; }

        public BaseObjectModel Storage { get; protected set; }

        public void Initialize()
        {
            Storage = LoadFromDisk(FilePath);
            DoInitialize();
        }

        protected virtual void DoInitialize()
        {
        }

        public abstract BaseObjectModel LoadFromDisk(string filePath);

        public abstract void SaveToDisk(string filePath, BaseObjectModel storage);

        public abstract Task ValidateCachedData();

        public void OnStatus(Action<string> action)
        {
            m_OnStatus -= action;
            m_OnStatus += action;
        }

        protected void LogStatusMessage(string format, params object[] args)
        {
            string message = args.Length == 0 ? format : string.Format(format, args);
            Trace.WriteLine(message);
            if (m_OnStatus != null)
            {
                m_OnStatus(message);
            }
        }

        public void Dispose()
        {
            SaveToDisk(FilePath, Storage);
        }
    }
}
