using System;
using System.Runtime.InteropServices;

namespace MountService
{
    #region HelpMount
    /// <summary>
    /// Dual interface, so clients can bind early or late through IDispatch. The GUID and member
    /// order form the COM contract.
    /// </summary>
    [Guid("3FD12DF7-1ED5-4066-8590-641EE7289036")]
    [ComVisibleAttribute(true)]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IMount
    {
        bool MountPath(string mountType, string client, string server, string name, string[] options, string passPhrases, string backupName, string backupTime, string backupLevel, string ssId, uint timeOut, bool isExternal, ref string mountPath, ref string errMessage);

        bool MountPaths(string mountType, string client, string server, string name, string[] options, string passPhrases, string[] backupNames, string[] backupTimes, string[] backupLevels, string[] ssIds, uint timeOut, bool isExternal, ref string[] mountPaths, ref string errMessage);

        bool DisMount(string mountType, string name, ref string errMessage);

        bool DisMountAll(string mountType);

        bool DisMountAll();

        /// <summary>
        /// COM has no overloading. Exported names of later overloads get a numeric suffix, so
        /// late-bound callers see distinct names.
        /// </summary>
        bool IsMount();

        bool IsMount(string mountType);

        bool IsMount(string mountType, string name);

        bool Initialize(string mountType);

        bool GetAllMountPoints(string mountType, out string mountPoints);

        bool GetAllMountPoints(out string mountPoints);

        bool GetExpireTime(ref DateTime expireTime);

        bool ExtendTimeout(uint timeOut);
    }
    #endregion HelpMount

    #region MountEventSourceInt
    [Guid("a327713d-16bb-41ce-929d-374116d5485a")]
    [ComVisibleAttribute(true)]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IMountEventSourceInt
    {
        /// <summary>
        /// Each event's delegate has the same signature as the IMountEvent method of the same name.
        /// </summary>
        event OnMountDel OnMount;
        event OnDisMountDel OnDisMount;
        event OnShutdownDel OnShutdown;
    }

    public delegate void OnMountDel(String name);
    public delegate void OnDisMountDel(String name);
    public delegate void OnShutdownDel();

    /// <summary>
    /// Dispatch-only, the form late-bound event sinks use. Events are matched to these methods by
    /// name, so renaming either side stops delivery.
    /// </summary>
    [Guid("6a38a1bc-f41e-4f69-89b3-671265cced21")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisibleAttribute(true)]
    public interface IMountEvent
    {
        // Summary:
        //     Represents the method that will handle the OnMount event of a MountEvent
        //     object.
        //
        // Parameters:
        //   name:
        //     The name of the mounted path 
        void OnMount(string name);

        // Summary:
        //     Represents the method that will handle the OnDisMount event of a MountEvent
        //     object.
        //
        // Parameters:
        //   name:
        //     The name of the DisMounted path 
        void OnDisMount(string name);

        // Summary:
        //     Represents the method that will handle the OnShutdown event of a MountEvent
        //     object.
        void OnShutdown();
    }

    [Guid("6241c02a-52f7-4f9c-a870-d5ea656b63be")]
    [ComVisibleAttribute(true)]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IMountEventSource
    {
        void SendMountEvent(String name);

        void SendDisMountEvent(String name);

        void SendShutdownEvent();

        void TestEvent(string desc);

    }
    #endregion MountEventSourceInt

}
