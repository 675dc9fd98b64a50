namespace ObsaVo
{
    /// <summary>
    /// Only SSMS2012 gets an Object Explorer service in GetObjectExplorer.
    /// </summary>
    public enum enSSMSVersion
    {
        SSMS2008,
        SSMS2008R2,
        SSMS2012
    }
}
