/*
 * Defines an exception whose Message is the text given to its constructor, and a job class that
 * holds only a parameterless constructor.
 */
using System;
using System.Management.Automation;
using System.IO.Pipes;
using System.Xml.XPath;
using System.Xml.Serialization;
using BelneTro.BackupData;
using BelneTro.ImportData;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Data.SQLite;

namespace BelneTro.ImportConfiguration
{
    class ImportConfigurationFailureException : Exception
    {
        private string failureMessage;
        public ImportConfigurationFailureException(string message)
        {
            failureMessage = message;
        }

        public override string Message
        {
            get
            {
                // A null message passed in falls back to the default Exception message instead of
                // returning null.
                if (failureMessage == null) return base.Message;
                return failureMessage;
            }
        }
    }

    class ImportConfigurationJob
    {
        
        public ImportConfigurationJob() { }
    }
}
