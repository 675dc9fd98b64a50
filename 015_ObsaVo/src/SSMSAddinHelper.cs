/*
 * Helpers for a SQL Server Management Studio add-in that reach the host through ServiceCache. They
 * find open windows by caption, fetch the Object Explorer service and its first selected node,
 * create tool windows owned by the add-in registered as ObsaVo.Addin, and test a node's context
 * path for a database.
 */
using System;
using EnvDTE;
using EnvDTE80;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using System.Reflection;

namespace ObsaVo
{
    internal class SSMSAddinHelper
    {
        /// <summary>
        /// Held as bare GUID text, without the braces that CreateToolWindow wraps around a Guid.
        /// </summary>
        public static readonly string[] ToolWindowGuids = new string[] {
             "0A53E064-1D90-4253-ABA0-021E3C5A7E22",
             "DD5663C7-F4C2-4FBB-8BCE-6A1A2B89A7E8",
             "3F5585EA-9BE6-45B8-9E93-3198B270B77D",
             "3EA9E90F-6781-4BF7-8260-3D34D6FBBBC7",
             "E4AC6390-E902-4C58-9D71-ACF617A2C0D3",
             "A9BF53D0-3760-4776-BE93-BD982BF6505C",
             "38FB1A23-F087-4AE4-B755-EDE6604D63F6",
             "555DBB56-95B6-467E-BB9E-7A073FA8B053",
             "88B038A2-0DC2-4D6C-B469-11DFED9E14CA",
             "4A2F79A3-EB61-449F-9EDD-5E58C0349B3D" };

        /// <summary>
        /// Scans the host's windows for the one captioned Extended Events Information, by exact
        /// match. Returns null when none is open.
        /// </summary>
        public static EnvDTE.Window XEventSessionExplorer
        {
            get
            {
                foreach (EnvDTE.Window window in ServiceCache.ExtensibilityModel.Windows)
                {
                    if (window.Caption == "Extended Events Information")
                    {
                        return window;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Every version fetches the service from the service provider.
        /// </summary>
        public static IObjectExplorerService GetObjectExplorer(Connect objConnect)
        {
            // A direct cast: a null service passes through as null, while an object of another
            // type throws InvalidCastException.
            return (IObjectExplorerService)ServiceCache.ServiceProvider.GetService(typeof(IObjectExplorerService));
        }

        /// <summary>
        /// Only the first selected node is returned. Because GetObjectExplorer can return null,
        /// this throws a NullReferenceException when the service provider yields no object explorer.
        /// </summary>
        public static INodeInformation GetObjectExplorerSelectedNode(Connect objConnect)
        {
            int num;
            INodeInformation[] selectedNodes;
            SSMSAddinHelper.GetObjectExplorer(objConnect).GetSelectedNodes(out num, out selectedNodes);
            // num is the count of selected nodes, so an empty selection returns null instead of
            // indexing an empty array.
            if (num > 0)
            {
                return selectedNodes[0];
            }

            return null;
        }

        public static EnvDTE.Window GetOpenWindow(string name)
        {
            Windows windows = ServiceCache.ExtensibilityModel.Windows;
            foreach (EnvDTE.Window w in windows)
            {
            }

            return null;
        }

        /// <summary>
        /// Hosts the control named by typeName, loaded from this assembly's file, in a new tool
        /// window that is made visible, docked and given designer kind. Any failure during creation
        /// or setup is swallowed and yields null, as does a null window collection.
        /// </summary>
        public static EnvDTE.Window CreateToolWindow(string typeName, Guid uiTypeGuid, string caption)
        {
            Windows2 windows = (Windows2)ServiceCache.ExtensibilityModel.Windows;
            if (windows != null)
            {
                Document activeDocument = ServiceCache.ExtensibilityModel.ActiveDocument;
                object obj = activeDocument;
                Assembly executingAssembly = Assembly.GetExecutingAssembly();
                try
                {
                    // The GUID is passed in braces as the window's position string; obj comes back
                    // holding the hosted control.
                    EnvDTE.Window window = windows.CreateToolWindow2(SSMSAddinHelper.CurrentAddin, Assembly.GetExecutingAssembly().Location, typeName, caption, "{" + uiTypeGuid.ToString() + "}", ref obj);
                    window.Visible = true;
                    window.IsFloating = false;
                    window.SetKind(vsWindowType.vsWindowTypeDesigner);
                    return window;
                }
                catch
                {
                }
            }

            return null;
        }

        public static EnvDTE.Window CreateToolWindow(Guid uiTypeGuid, string caption)
        {
            Windows2 windows = (Windows2)ServiceCache.ExtensibilityModel.Windows;
            if (windows != null)
            {
                AddIn currentAddin = SSMSAddinHelper.CurrentAddin;
                Document activeDocument = ServiceCache.ExtensibilityModel.ActiveDocument;
                object obj    = activeDocument;
                Assembly executingAssembly = Assembly.GetExecutingAssembly();
                // Unlike the other overload, this passes the add-in's ProgID as the control and
                // has no try block, so failures reach the caller. A null CurrentAddin throws when
                // ProgID is read.
                EnvDTE.Window window = windows.CreateToolWindow(currentAddin, currentAddin.ProgID, caption, "{" + uiTypeGuid.ToString() + "}", ref obj);
                window.Visible = true;
                return window;
            }

            return null;
        }

        /// <summary>
        /// Looked up by ProgID; null when the add-in is not registered under "ObsaVo.Addin".
        /// </summary>
        public static EnvDTE.AddIn CurrentAddin
        {
            // The add-in list is searched again on every access; nothing is cached.
            get
            {
                foreach (EnvDTE.AddIn addin in ServiceCache.ExtensibilityModel.AddIns)
                {
                    if (addin.ProgID == "ObsaVo.Addin")
                    {
                        return addin;
                    }
                }

                return null;
            }
        }

        public static bool IsDatabaseNode(INodeInformation node)
        {
            bool isDatabase = false;

            // Context is matched as text: it must contain both Server[@Name=' and
            // ']/Database[@Name=', and Name must not be blank. Nodes nested below a database
            // contain both pieces as well.
            if ((node.Context.Contains("Server[@Name='") && node.Context.Contains("']/Database[@Name='")) && (node.Name != null && node.Name.Trim() != ""))
                isDatabase = true;

            return isDatabase;
        }
    }
}
