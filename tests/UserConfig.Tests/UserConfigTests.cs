using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ExchangeStandIn;
using Microsoft.Win32;
using RENRILIO.Harmony.UserConfig;
using RENRILIO.RalsaFen.PlugInUtility;
using UserConfigUI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The jobs run through the forms' own worker methods on a UserConfig initialized against the
// stand-ins: a fresh Exchange store and Mono registry per test, the directory that tests/run
// starts (stubs/ldap/start.sh, settings of stubs/ldap/env.sh).
public class UserConfigTests : IDisposable
{
    const string VssKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Legato\RalsaFen\VSSClient";
    const string SetupKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\ExchangeServer\v15\Setup";
    static readonly string Dir = Path.Combine(Path.GetTempPath(), "uc-" + Guid.NewGuid().ToString("N"));
    readonly string m_user = "Svc " + Guid.NewGuid().ToString("N").Substring(0, 8);
    UserConfig m_cfg;

    static UserConfigTests()
    {
        // Mono reads MONO_REGISTRY_PATH at the first registry access.
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
        Environment.SetEnvironmentVariable("EXCHANGE_STORE", Path.Combine(Dir, "store.tsv"));
        if (Environment.GetEnvironmentVariable("USERCONFIG_LDAP") == null)
        {
            Environment.SetEnvironmentVariable("USERCONFIG_LDAP", "LDAP://127.0.0.1:3389/dc=lab,dc=local");
            Environment.SetEnvironmentVariable("USERCONFIG_LDAP_USER", "cn=Administrator,cn=Users,dc=lab,dc=local");
            Environment.SetEnvironmentVariable("USERCONFIG_LDAP_PASSWORD", "Admin#2026");
        }
    }

    public UserConfigTests()
    {
        File.Delete(Path.Combine(Dir, "store.tsv"));
        Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Legato", false);
        SetVersion(15, 1);
        UserConfig.FindProductInstalled();
        m_cfg = new UserConfig(false);
        Assert.True(m_cfg.Init(), m_cfg.LastError);
    }

    public void Dispose()
    {
        m_cfg.Done();
    }

    static void SetVersion(int major, int minor)
    {
        Registry.SetValue(SetupKey, "MsiProductMajor", major);
        Registry.SetValue(SetupKey, "MsiProductMinor", minor);
    }

    static T Field<T>(object form, string name)
    {
        return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy).GetValue(form);
    }

    static void Set(object form, string name, object value)
    {
        for (Type t = form.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            if (f != null)
            {
                f.SetValue(form, value);
                return;
            }
        }
        throw new MissingFieldException(name);
    }

    static void Call(object form, string name, params object[] args)
    {
        form.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
    }

    // Runs a form's worker method on this thread, its progress going to the form's own handler.
    static string RunWorker(Form form, string method, object argument = null)
    {
        BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
        worker.ProgressChanged += (ProgressChangedEventHandler)Delegate.CreateDelegate(typeof(ProgressChangedEventHandler), form,
            form.GetType().GetMethod("ProgressChanged", BindingFlags.NonPublic | BindingFlags.Instance));
        Set(form, "m_worker", worker);
        Call(form, method, null, new DoWorkEventArgs(argument));
        return Field<RichTextBox>(form, "m_displayTextBox").Text;
    }

    FormConfigureAdmin Configure(bool createNew, string password, string confirm, string database)
    {
        FormConfigureAdmin form = new FormConfigureAdmin(ref m_cfg, Environment.MachineName);
        Call(form, "FormConfigureAdmin_Load", null, EventArgs.Empty);
        Field<RadioButton>(form, createNew ? "ActionCreateAdminRB" : "ActionUseExistingAdminRB").Checked = true;
        Field<TextBox>(form, "UserNameTb").Text = m_user;
        Field<TextBox>(form, "PasswordTb").Text = password;
        Set(form, "m_userName", m_user);
        Set(form, "m_password", password);
        Set(form, "m_passwordConfirm", confirm);
        Set(form, "m_dbName", database);
        RunWorker(form, "PerformConfiguration");
        return form;
    }

    string FormText(Form form)
    {
        return Field<RichTextBox>(form, "m_displayTextBox").Text;
    }

    [Fact]
    public void ConfigureAdminCreatesRoleGroupUserMembershipsMailboxAndSavesCredentials()
    {
        FormConfigureAdmin form = Configure(true, "Pw#1first", "Pw#1first", "Mailbox Database 01");

        Assert.True(Field<bool>(form, "m_status"), FormText(form));
        Assert.NotNull(new Store().Find("rolegroup", UserConfig.GroupExchangeAdminRoles));
        Assert.Equal("Mailbox Database 01", new Store().Find("mailbox", m_user)["Database"]);
        string sam = "", dn = "";
        Assert.True(m_cfg.DoesUserExist(m_user, ref sam, ref dn));
        Assert.Equal(m_user.Replace(" ", ""), sam);
        Assert.True(m_cfg.IsPasswordValid(sam, "Pw#1first"));
        Assert.True(m_cfg.IsUserLocalAdminOfServer(sam, Environment.MachineName));
        Assert.True(m_cfg.ContentSubmittersGroupExists());
        var missing = new System.Collections.Generic.List<string>();
        Assert.True(m_cfg.AreGroupMembershipsValid(dn, "Pw#1first", ref missing));
        Assert.Equal(m_user, Registry.GetValue(VssKey, "Exchange Username", null));
        Assert.Equal("lab.local", Registry.GetValue(VssKey, "Exchange Domain", null));
        Assert.Equal("Pw#1first", new NwEncrypt().Decrypt((byte[])Registry.GetValue(VssKey, "Exchange Password", null)));

        // Run again for the existing user: it is checked and kept, with its mailbox.
        form = Configure(false, "Pw#1first", "", "");
        Assert.True(Field<bool>(form, "m_status"), FormText(form));
        Assert.Contains(string.Format("Enabling the user {0}.", m_user), FormText(form));
        Assert.Single(new Store().All("mailbox"), m => m["Name"] == m_user);
        Assert.True(m_cfg.DoesUserExist(m_user));
    }

    [Fact]
    public void ConfigureAdminRollsBackTheNewUserWhenTheMailboxFails()
    {
        FormConfigureAdmin form = Configure(true, "Pw#1first", "Pw#1first", "No Such Database");

        Assert.False(Field<bool>(form, "m_status"));
        Assert.Contains("Deleting the user " + m_user, FormText(form));
        Assert.False(m_cfg.DoesUserExist(m_user));
        Assert.Null(Registry.GetValue(VssKey, "Exchange Username", null));
    }

    [Fact]
    public void ConfigureAdminSucceedsForTheSameNameAfterARollback()
    {
        Assert.False(Field<bool>(Configure(true, "Pw#1first", "Pw#1first", "No Such Database"), "m_status"));

        FormConfigureAdmin form = Configure(true, "Pw#1first", "Pw#1first", "Mailbox Database 01");

        Assert.True(Field<bool>(form, "m_status"), FormText(form));
        string sam = "", dn = "";
        Assert.True(m_cfg.DoesUserExist(m_user, ref sam, ref dn));
        Assert.True(m_cfg.IsUserLocalAdminOfServer(sam, Environment.MachineName));
        var missing = new System.Collections.Generic.List<string>();
        Assert.True(m_cfg.AreGroupMembershipsValid(dn, "Pw#1first", ref missing));
    }

    [Theory]
    [InlineData("", "", "A user name and a password are required.")]
    [InlineData("Pw#1first", "Pw#1other", "The passwords are empty or do not match.")]
    public void ConfigureAdminRefusesAnEmptyOrMismatchedPassword(string password, string confirm, string message)
    {
        FormConfigureAdmin form = Configure(true, password, confirm, "Mailbox Database 01");

        Assert.False(Field<bool>(form, "m_status"));
        Assert.Contains(message, FormText(form));
        Assert.False(m_cfg.DoesUserExist(m_user));
    }

    [Fact]
    public void ValidateListsEachCheckAndASummary()
    {
        Configure(true, "Pw#1first", "Pw#1first", "Mailbox Database 01");
        FormValidate form = new FormValidate(ref m_cfg, Environment.MachineName);
        Set(form, "m_userName", m_user);
        Set(form, "m_selectedServers", m_cfg.GetServersDistinguishedNames());

        string report = RunWorker(form, "PerformValidation", "Pw#1first");

        Assert.Contains("The user exists.", report);
        Assert.Contains("The group memberships are valid.", report);
        Assert.Contains("    " + Environment.MachineName.ToUpper(), report);
        Assert.Contains("The ContentSubmitters group is valid.", report);
        Assert.EndsWith(string.Format("The user {0} is configured correctly.\n", m_user), report);

        Assert.Contains(string.Format("The user {0} is not configured correctly.", m_user), RunWorker(form, "PerformValidation", "wrong"));
    }

    FormUpdateAdmin UpdatePassword(string current, string newPassword, string confirm)
    {
        // Without a saved user the form's Load shows a message box.
        Assert.NotNull(Registry.GetValue(VssKey, "Exchange Username", null));
        FormUpdateAdmin form = new FormUpdateAdmin(ref m_cfg);
        Call(form, "FormUpdateAdmin_Load", null, EventArgs.Empty);
        Field<TextBox>(form, "Password_1_Tb").Text = current;
        Field<TextBox>(form, "Password_2_Tb").Text = newPassword;
        Field<TextBox>(form, "Password_3_Tb").Text = confirm;
        Call(form, "UpdateExchangeData");
        return form;
    }

    [Fact]
    public void UpdatePasswordChangesTheDirectoryAndTheSavedPassword()
    {
        Configure(true, "Pw#1first", "Pw#1first", "Mailbox Database 01");

        FormUpdateAdmin form = UpdatePassword("Pw#1first", "Pw#2second", "Pw#2second");

        Assert.Contains("The Exchange user data was saved.", FormText(form));
        Assert.True(m_cfg.IsPasswordValid(m_user, "Pw#2second"));
        Assert.False(m_cfg.IsPasswordValid(m_user, "Pw#1first"));
        Assert.Equal("Pw#2second", new NwEncrypt().Decrypt((byte[])Registry.GetValue(VssKey, "Exchange Password", null)));
    }

    [Theory]
    [InlineData("Pw#1first", "Pw#2second", "Pw#2other", "The passwords are empty or do not match.")]
    [InlineData("Pw#0wrong", "Pw#2second", "Pw#2second", "The password is not valid for the user")]
    public void UpdatePasswordRefusesMismatchedOrWrongPasswords(string current, string newPassword, string confirm, string message)
    {
        Configure(true, "Pw#1first", "Pw#1first", "Mailbox Database 01");

        Assert.Contains(message, FormText(UpdatePassword(current, newPassword, confirm)));
        Assert.True(m_cfg.IsPasswordValid(m_user, "Pw#1first"));
        Assert.Equal("Pw#1first", new NwEncrypt().Decrypt((byte[])Registry.GetValue(VssKey, "Exchange Password", null)));
    }

    [Fact]
    public void PasswordChecksRefuseEmptyMismatchedAndWrongPasswords()
    {
        Assert.False(m_cfg.IsPasswordAcceptable("", ""));
        Assert.Equal("A password is required.", m_cfg.LastError);
        Assert.False(m_cfg.IsPasswordAcceptable("Abc#1", "abc#1"));
        Assert.Equal("Passwords do not match.", m_cfg.LastError);
        Assert.True(m_cfg.IsPasswordAcceptable("Abc#1", "Abc#1"));
        Assert.True(m_cfg.IsPasswordValid("Administrator", "Admin#2026"));
        Assert.False(m_cfg.IsPasswordValid("Administrator", "wrong"));
        Assert.False(m_cfg.IsPasswordValid("Administrator", ""));
    }

    [Theory]
    [InlineData(15, 0, Constants.ExchangeVersion.ver2013)]
    [InlineData(15, 2, Constants.ExchangeVersion.ver2019)]
    public void ExchangeVersionComesFromTheSetupKey(int major, int minor, Constants.ExchangeVersion expected)
    {
        SetVersion(major, minor);
        Assert.Equal(expected, new UserConfig(false).ExchangeVersion);
        Assert.Equal(Constants.ExchangeVersion.ver2016, UserConfig.GetExchangeVersion("Version 15.1 (Build 2507.6)"));
        Assert.Equal(Constants.ExchangeVersion.ver2010, UserConfig.GetExchangeVersion("0.10 (14.0.100.0)"));
    }

    [Fact]
    public void InitFailsWithoutExchangeOrWhenThisServerIsNotInTheOrganization()
    {
        Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\ExchangeServer", false);
        UserConfig cfg = new UserConfig(false);
        Assert.False(cfg.Init());
        Assert.Contains("This is not Exchange server", cfg.LastError);

        SetVersion(15, 1);
        Store store = new Store();
        store.Records.Clear();
        store.Save();
        Assert.False(new UserConfig(false).Init());
    }
}
