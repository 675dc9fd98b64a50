// Stand-in for SSMS's Object Explorer node: its URN-style context path and its name.
namespace Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer
{
    public interface INodeInformation
    {
        string Context { get; }
        string Name { get; }
    }
}
