namespace NWSSMSAddinApp.ProtectPoint.BusinessLogic
{
    using System;

    /// <summary>
    /// A data manager appliance whose credentials are kept in the lockbox.
    /// </summary>
    [Serializable]
    public class ECDMAppliance
    {
        public string IP { get; set; }
        public long PORT { get; set; }
        public string USER_NAME { get; set; }
        public string TENANT { get; set; }

        public override string ToString()
        {
            return this.IP;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ECDMAppliance;
            return other != null && string.Equals(this.IP, other.IP) && this.PORT == other.PORT &&
                string.Equals(this.USER_NAME, other.USER_NAME) && string.Equals(this.TENANT, other.TENANT);
        }

        public override int GetHashCode()
        {
            return (this.IP ?? string.Empty).GetHashCode();
        }
    }
}
