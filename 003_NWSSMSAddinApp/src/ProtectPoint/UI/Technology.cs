namespace NWSSMSAddinApp.ProtectPoint.UI
{
    /// <summary>
    /// The restore technology; the order is that of the combo box whose index is cast to it.
    /// </summary>
    public enum Technology
    {
        VMAX = 0,
        DataDomain = 1,
        eCDM = 2
    }
}
