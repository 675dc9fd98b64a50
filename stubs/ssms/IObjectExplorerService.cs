// Stand-in for SSMS's Object Explorer service: the nodes selected in the tree.
namespace Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer
{
    public interface IObjectExplorerService
    {
        void GetSelectedNodes(out int arraySize, out INodeInformation[] nodes);
    }
}
