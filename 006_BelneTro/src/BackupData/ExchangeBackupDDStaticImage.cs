using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Management.Automation;

namespace BelneTro.BackupData
{
    /// <summary>
    /// Static image record kept in a backup. Binary fields are Name, Pool, Group and Size, and the
    /// names must match GetObjectData and the deserializing constructor.
    /// </summary>
    [Serializable]
    public class ExchangeBackupDDStaticImage : ISerializable
    {
        public ExchangeBackupDDStaticImage()
        {
            //Nothing
        }

        /// <summary>
        /// Constructor to deserialize a data domain static image from tokens
        /// </summary>
        /// <param name="values">
        /// Input tokens containing Name, Pool, Group, Size information. Expected
        /// that these are in order.
        /// </param>
        public ExchangeBackupDDStaticImage(string[] values)
        {
            // Tokens are positional, so a short array leaves the trailing properties at their
            // defaults instead of throwing.
            if (values.Length > 0)
                Name = values[0];
            if (values.Length > 1)
                Pool = values[1];
            if (values.Length > 2)
                Group = values[2];
            ulong inputUlong;
            // A missing or non-numeric size token leaves Size at 0. It does not fail the whole
            // record.
            if ((values.Length > 3) && ulong.TryParse(values[3], out inputUlong))
                Size = inputUlong;
        }
        
        /// <summary>
        /// Constructor to deserialize a data domain static image from a binary serialization
        /// </summary>
        /// <param name="info">
        /// An object that holds all the data needed to serialize or
        /// deserialize this object. 
        /// </param>
        /// <param name="context">
        /// The streaming context. 
        /// </param>
        public ExchangeBackupDDStaticImage(SerializationInfo info, StreamingContext context)
        {
            // Every key is read without a fallback, so a stream that lacks any of the four throws
            // SerializationException.
            Name = info.GetString("Name");
            Pool = info.GetString("Pool");
            Group = info.GetString("Group");
            Size = info.GetUInt64("Size");
        }

        /// <summary>
        /// Serializes an object with a type of ExchangeBackupDDStaticImage into a binary format
        /// </summary>
        /// <param name="info">
        /// An object that holds all the data needed to serialize or
        /// deserialize this object. 
        /// </param>
        /// <param name="context">
        /// The streaming context. 
        /// </param>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Key names here are the contract with the deserializing constructor. Renaming one
            // makes older stored records unreadable.
            info.AddValue("Name", Name);
            info.AddValue("Pool", Pool);
            info.AddValue("Group", Group);
            info.AddValue("Size", Size);
        }

        public string Name { get; set; }

        public string Pool { get; set; }

        public string Group { get; set; }

        public ulong Size { get; set; }
    }
}
