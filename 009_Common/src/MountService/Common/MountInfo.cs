/*
 * Describes one mount request: the client, server and name, option strings, comma-separated pass
 * phrases, a mount type, and a list of MountBackupInfo entries, one per backup image. The XML
 * attributes decide what is written out: Options and BackupInfoList become nested elements, the
 * plain strings become attributes, and PassPhrases and MountDescType are left out. The
 * constructors copy the options and build the backup list from single values, from parallel
 * arrays, or from a list the caller supplies. The update methods write mount paths back by
 * position, and the get*Arr methods project the list into arrays in list order, so index i in each
 * array refers to the same backup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace MountService.Common
{
    [Serializable]
    public class MountInfo
    {
        /// <summary>
        /// Options stays null after the parameterless constructor or when null options are passed
        /// in.
        /// </summary>
        [XmlArray(ElementName = "Options")]
        [XmlArrayItem(ElementName = "Option")]
        public string[] Options;

        [XmlAttribute]
        public string Client = String.Empty;

        [XmlAttribute]
        public string Server = String.Empty;

        [XmlAttribute]
        public string Name = String.Empty;

        [XmlIgnore]
        public string PassPhrases = String.Empty;

        [XmlAttribute("Type")]
        public string MountType = String.Empty; // MountType 속성은 XML 로 입출력되어야 한다.

        [XmlIgnore]
        public string MountDescType = String.Empty; // MountDescType 속성은 XML 로 입출력되지 않는다.

        /// <summary>
        /// Starts as an empty list, so the single-value constructors can add to it straight away.
        /// </summary>
        [XmlArrayItem(typeof(MountBackupInfo), ElementName = "Backup")]
        [XmlArray("Backups")]
        public List<MountBackupInfo> BackupInfoList = new List<MountBackupInfo>();

        /// <summary>
        /// MountInfo Constructor
        /// </summary>
        public MountInfo()
        {
        }

        /// <summary>
        /// MountInfo Constructor
        /// </summary>
        public MountInfo(string client, string server, string name, string[] options, string passPhrases, string backupName, string backupTime, string backupLevel, string ssId, string mountPath)
        {
            this.Client = client;
            this.Server = server;
            this.Name = name;

            // Options gets its own copy of the array, so later changes to the caller's array do
            // not reach this object.
            if (options != null)
            {
                this.Options = new string[options.Length];
                options.CopyTo(this.Options, 0);
            }

            this.PassPhrases = passPhrases;
            this.BackupInfoList.Add(new MountBackupInfo(backupName, backupTime, backupLevel, ssId, mountPath));
        }

        /// <summary>
        /// MountInfo Constructor
        /// </summary>
        public MountInfo(string client, string server, string name, string[] options, string passPhrases, string backupName, string backupTime, string backupLevel, string ssId, string mountPath, IntPtr mountObj)
        {
            this.Client = client;
            this.Server = server;
            this.Name = name;

            if (options != null)
            {
                this.Options = new string[options.Length];
                options.CopyTo(this.Options, 0);
            }

            this.PassPhrases = passPhrases;
            this.BackupInfoList.Add(new MountBackupInfo(backupName, backupTime, backupLevel, ssId, mountPath, mountObj));
        }

        /// <summary>
        /// MountInfo Constructor
        /// </summary>
        public MountInfo(string client, string server, string name, string[] options, string passPhrases, string[] backupNames, string[] backupTimes, string[] backupLevels, string[] ssIds, string[] mountPaths)
        {
            this.Client = client;
            this.Server = server;
            this.Name = name;

            if (options != null)
            {
                this.Options = new string[options.Length];
                options.CopyTo(this.Options, 0);
            }

            this.PassPhrases = passPhrases;

            // array 는 길이만 알고 있다면 arrayname[i] 형식으로 인덱싱이 가능하다.
            for (int i = 0; i < ssIds.Length; i++)
            {
                // The loop runs ssIds.Length times, so every other array must be at least that
                // long or indexing throws IndexOutOfRangeException. Extra elements in longer
                // arrays are ignored.
                this.BackupInfoList.Add(new MountBackupInfo(backupNames[i], backupTimes[i], backupLevels[i], ssIds[i], mountPaths[i]));
            }
        }

        /// <summary>
        /// MountInfo Constructor
        /// </summary>
        public MountInfo(string client, string server, string name, string[] options, string passPhrases, string[] backupNames, string[] backupTimes, string[] backupLevels, string[] ssIds, string[] mountPaths, IntPtr[] mountObj)
        {
            this.Client = client;
            this.Server = server;
            this.Name = name;

            if (options != null)
            {
                this.Options = new string[options.Length];
                options.CopyTo(this.Options, 0);
            }

            this.PassPhrases = passPhrases;

            // array 는 길이만 알고 있다면 arrayname[i] 형식으로 인덱싱이 가능하다.
            for (int i = 0; i < ssIds.Length; i++)
            {
                // mountObj is indexed the same way and must be at least as long as ssIds.
                this.BackupInfoList.Add(new MountBackupInfo(backupNames[i], backupTimes[i], backupLevels[i], ssIds[i], mountPaths[i], mountObj[i]));
            }
        }

        public MountInfo(string client, string server, string name, string[] options, string passPhrases, List<MountBackupInfo> backupInfo)
        {
            this.Client = client;
            this.Server = server;
            this.Name = name;

            if (options != null)
            {
                this.Options = new string[options.Length];
                options.CopyTo(this.Options, 0);
            }

            this.PassPhrases = passPhrases;
            // Stores the caller's list reference instead of copying it, so both sides share one
            // list. Passing null replaces the default empty list, and later Count or Select calls
            // would then throw.
            this.BackupInfoList = backupInfo;
        }

        /// <summary>
        /// Mount 타입의 정보를 설정한다.
        /// </summary>
        public void SetTypeInfo(string mountType, string mountDescType)
        {
            // MountType is written to XML as the "Type" attribute; MountDescType is kept only in
            // memory.
            this.MountType = mountType;
            this.MountDescType = mountDescType;
        }

        /// <summary>
        /// 마운트 정보 내에 등록된 백업 정보의 개수 만큼 MountPaths를 갱신한다.
        /// </summary>
        public bool UpdateMountPaths(string[] mountPaths)
        {
            // The lengths must match exactly. For example, with 2 backups and 3 paths the result
            // is false and no path is changed, so a partial update never happens.
            bool bSuccess = mountPaths.Length == this.BackupInfoList.Count;

            if (bSuccess)
            {
                for (int i = 0; i < mountPaths.Length; i++)
                {
                    this.BackupInfoList[i].MountPath = mountPaths[i];
                }
            }

            return bSuccess;
        }

        public bool UpdateMountPath(string mountPath)
        {
            // Only valid when there is exactly one backup; with zero or several it returns false
            // and changes nothing.
            bool bSuccess = this.BackupInfoList.Count == 1;

            if (bSuccess)
            {
                this.BackupInfoList[0].MountPath = mountPath;
            }

            return bSuccess;
        }

        public string[] getPassPhrasesArr()
        {
            // Both null and empty give null instead of an empty array, so callers must check for
            // null.
            if (String.IsNullOrEmpty(this.PassPhrases))
            {
                return null;
            }
            // Splits on commas without trimming, so "a, b" gives "a" and " b".
            return this.PassPhrases.Split(',');
        }

        public string[] getBackupNamesArr()
        {
            // Every projection follows BackupInfoList order and has one element per backup,
            // matching the order UpdateMountPaths uses.
            return this.BackupInfoList.Select(a => a.Name).ToArray();
        }

        public string[] getBackupTimesArr()
        {
            return this.BackupInfoList.Select(a => a.Time).ToArray();
        }

        public string[] getBackupLevelsArr()
        {
            return this.BackupInfoList.Select(a => a.Level).ToArray();
        }

        public string[] getSsidArr()
        {
            return this.BackupInfoList.Select(a => a.SSId).ToArray();
        }

        public string[] getMountPathArr()
        {
            return this.BackupInfoList.Select(a => a.MountPath).ToArray();
        }

        public string[] getMountPathDistinctArr()
        {
            // Repeated mount paths are collapsed. For example, three backups mounted at two
            // distinct paths give a two-element array, so this array no longer lines up by index
            // with the other arrays.
            return this.BackupInfoList.Select(a => a.MountPath).Distinct().ToArray();
        }

        public IntPtr[] getMountObjArr()
        {
            return this.BackupInfoList.Select(a => a.MountObj).ToArray();
        }
    }
}
