using System;
using ddbmaSQLCLRLib;
using Xunit;

// The procedures start their agent from the install path and stop at SqlContext.Pipe (no SQL
// Server here); what the agent did shows in the backup catalog.
public class ClrProcedureTests
{
    public ClrProcedureTests()
    {
        Assert.NotNull(TestHost.Dir);
    }

    [Fact]
    public void RunBackupRunsDdbmsqlsvWithItsParameters()
    {
        Assert.Throws<NullReferenceException>(() => DDBMASQL.RunBackup("-c backuphost -l incr -a \"NSR_DFA_SI_DD_HOST=dd1\" \"MSSQL$INST:sales\""));
        string catalog = TestHost.WaitFor(TestHost.CatalogFile, "client=backuphost");
        Assert.Contains("client=backuphost\tname=MSSQL$INST:sales\tlevel=incr\tapp=mssql\tinstance=INST\tdb=sales\thost=dd1", catalog);
    }

    [Fact]
    public void RunDeleteConfirmsForMssql()
    {
        Assert.Throws<NullReferenceException>(() => DDBMASQL.RunBackup("-c deletehost MSSQL:old"));
        TestHost.WaitFor(TestHost.CatalogFile, "client=deletehost");
        Assert.Throws<NullReferenceException>(() => DDBMASQL.RunDelete("-c deletehost MSSQL:old"));
        Assert.DoesNotContain("client=deletehost", TestHost.WaitFor(TestHost.CatalogFile, "client=deletehost", false));
    }
}
