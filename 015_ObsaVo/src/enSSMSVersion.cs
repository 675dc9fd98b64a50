namespace ObsaVo
{
    /// <summary>
    /// GetObjectExplorer fetches the Object Explorer service for every version.
    /// </summary>
    public enum enSSMSVersion
    {
        SSMS2008,
        SSMS2008R2,
        SSMS2012
    }
}
