/*
 * Cloud-backed implementations of the document model's hub, project, project info, folder and
 * project file types. The hub, A360 project and project info classes are settable property bags,
 * and their Id properties derive a bare identifier from a stored encoded or prefixed one. The
 * folder and project classes wrap a ProjectItemInfo or ProjectInfo from the plant service and map
 * its fields onto the interface properties. Where the cloud record has no matching data, they
 * return fixed values such as false, empty strings, zero or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Autodesk.Http;
using Autodesk.ProcessPower.P360.Data;
using Autodesk.Plant.Common;

using PnIDModeler.Web;


using Microsoft.Win32;

using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Projects.Client;

namespace PnIDModeler
{
    /// <summary>
    /// Plain holder of a hub's id, name and edition, with no logic in the accessors.
    /// </summary>
    public class CloudDocA360Hub : DocA360Hub
    {
        private string _A360HubId;
        private string _Name;
        private string _Edition;

        public CloudDocA360Hub() { }

        public string A360HubId
        {
            get { return _A360HubId; }
            set { _A360HubId = value; }
        }
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public string Edition
        {
            get { return _Edition; }
            set { _Edition = value; }
        }

    }
    public class CloudDocA360Project : DocA360Project
    {
        private string _A360ProjectId;
        private string _Name;
        private string _RootFolderUrn;
        private string _HubId;
        private string _HubName;
        private string _HubEdition;

        public CloudDocA360Project() { }

        /// <summary>
        /// Recomputed on every read from A360ProjectId through ExtractProjectId.
        /// </summary>
        public string Id
        {
            get { return ExtractProjectId(this.A360ProjectId); }
        }

        public string A360ProjectId
        {
            get { return _A360ProjectId; }
            set { _A360ProjectId = value; }
        }
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public string RootFolderUrn
        {
            get { return _RootFolderUrn; }
            set { _RootFolderUrn = value; }
        }
        public string HubId
        {
            get { return _HubId; }
            set { _HubId = value; }
        }
        public string HubName
        {
            get { return _HubName; }
            set { _HubName = value; }
        }
        public string HubEdition
        {
            get { return _HubEdition; }
            set { _HubEdition = value; }
        }

        /// <summary>
        /// Encodes the UTF-8 bytes as standard Base64; a null argument throws from GetBytes.
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }
        /// <summary>
        /// Accepts the URL-safe alphabet: '-' and '_' are mapped back to '+' and '/', and missing
        /// padding is restored from the length remainder.
        /// </summary>
        public static bool TryBase64Decode(string base64EncodedData, out string str)
        {
            str = string.Empty;
            try
            {
                var base64 = base64EncodedData;
                base64 = base64.Replace('-', '+');
                base64 = base64.Replace('_', '/');
                // Decode the Base64Url encoded string into a Base64 encoded string
                switch (base64.Length % 4)
                {
                    // A 6-character input has remainder 2 and gets two '=' to reach 8 characters;
                    // a 7-character input gets one '='.
                    case 2:
                        base64 += "==";
                        break;
                    case 3:
                        base64 += "=";
                        break;
                    case 0:
                        break;
                    // A remainder of 1 can never be valid Base64, so FromBase64String throws and
                    // the method returns false.
                    case 1:
                        break;
                }

                var res = System.Convert.FromBase64String(base64);
                str = System.Text.Encoding.UTF8.GetString(res);

            }
            catch
            {
                // Any failure, including a null input reaching Replace, yields false with str left
                // empty.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the text after the first '#' of the decoded value, so a decoded "hub#123" gives
        /// "123". If decoding fails or there is no '#', the input comes back unchanged, null
        /// included.
        /// </summary>
        public static string ExtractProjectId(string encoded)
        {
            string decoded = string.Empty;
            string guid = encoded;
            if (TryBase64Decode(encoded, out decoded))
            {
                if (decoded.Contains("#"))
                    guid = decoded.Substring(decoded.IndexOf("#") + 1);
            }
            return guid;
        }

    }

    public class CloudDocProjectInfo : DocProjectInfo
    {
        private string _Name;
        private string _HostProjectId;
        private string _PlantProjectId;
        private string _RootFolderUrn;

        public CloudDocProjectInfo() { }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public string HostProjectId
        {
            get { return _HostProjectId; }
            set { _HostProjectId = value; }
        }
        public string Id
        {
            get
            {
                // Recomputed from PlantProjectId on every read.
                return ExtractPlantProjectId(this.PlantProjectId);
            }
        }
        public string PlantProjectId
        {
            get { return _PlantProjectId; }
            set { _PlantProjectId = value; }
        }
        public string RootFolderUrn
        {
            get { return _RootFolderUrn; }
            set { _RootFolderUrn = value; }
        }

        /// <summary>
        /// Keeps what follows the first '.', so "a.b.c" gives "b.c", and a value without a dot is
        /// returned as is; a null argument throws on Contains.
        /// </summary>
        public static string ExtractPlantProjectId(string plantPrjId)
        {
            string guid = plantPrjId;
            if (plantPrjId.Contains("."))
                guid = plantPrjId.Substring(plantPrjId.IndexOf(".") + 1);
            return guid;
        }

    }
    /// <summary>
    /// Folder view of a project item. A null item is allowed and makes the getters fall back to
    /// empty strings or the current time.
    /// </summary>
    public class CloudDocFolder : DocFolder, DocItem, CloudDocItem
    {
        ProjectItemInfo m_pinfo = null;

        internal CloudDocFolder(ProjectItemInfo pinfo)
        {
            this.m_pinfo = pinfo;
        }

        public System.DateTime CreateDate
        {
            // With no item, the creation date is DateTime.UtcNow taken at each read, so it differs
            // between calls.
            get { if (m_pinfo != null) return m_pinfo.CreatedAt.LocalDateTime; else return DateTime.UtcNow; }
        }
        public string CreateUserName
        {
            get { if (m_pinfo != null) return m_pinfo.Creator; else return String.Empty; }
        }
        public string Path
        {
            get { if (m_pinfo != null) return m_pinfo.Name; else return String.Empty; }
        }
        public bool IsCloaked
        {
            get { return false; }
        }
        public bool IsLocked
        {
            get { return false; }
        }
        public string Name
        {
            // System.IO.Path is spelled out because this class's own Path property would otherwise
            // be resolved. The extension is dropped, so "pid.dwg" gives "pid".
            get { if (m_pinfo != null) return System.IO.Path.GetFileNameWithoutExtension(m_pinfo.Name); else return String.Empty; }
        }
        public virtual ProjectItemInfo ItemInfo { get { return m_pinfo; } }

        public bool StorageDeleted { get { return false; } }
    }
    /// <summary>
    /// Project file view over a ProjectInfo. Unlike the folder, the getters that read m_pinfo have
    /// no null check, so the wrapped info must be non-null for them.
    /// </summary>
    public class CloudDocProject : DocProject, DocFile, DocItem
    {
        ProjectInfo m_pinfo = null;
        internal CloudDocProject(ProjectInfo pinfo)
        {
            this.m_pinfo = pinfo;
        }
        //
        // Summary:
        //     ID of the project.
        public string Id
        {
            get { return this.m_pinfo.Id; }
        }

        //
        // Summary:
        //     Linked project ID if available, otherwise the project ID.
        public string ProjectId
        {
            // The link is used only when A360_Link exists and its Link text is non-empty; an empty
            // link string falls back to Id.
            get { return (m_pinfo.A360_Link != null && !String.IsNullOrEmpty(m_pinfo.A360_Link.Link) ? m_pinfo.A360_Link.Link : m_pinfo.Id); }
        }

        //
        // Summary:
        //     Description of the file as shown in the list of project files.
        public string Description
        {
            get { return this.m_pinfo.Description; }
        }

        //
        // Summary:
        //     Project name.
        public string Name
        {
            get { return this.m_pinfo.Name; }
        }

        //
        // Summary:
        //     Folder containing all the files of the project.
        public DocFolder ProjectFolder
        {
            // A new folder with no item is created on each read, so its name and path are empty.
            get { return new CloudDocFolder(null); }
        }

        //
        // Summary:
        //     The local location where the project is checked out.
        public string CheckOutLocalSpec
        {
            get { return string.Empty; }
        }

        //
        // Summary:
        //     Machine where the project is checked out.
        public string CheckOutMachine
        {
            get { return string.Empty; }
        }

        //
        // Summary:
        //     User name of the user who last checked in the project.
        public string CheckedInBy
        {
            get { return this.m_pinfo.CheckedInBy; }
        }

        //
        // Summary:
        //     Time and date of the last check-in of the project.
        public System.DateTime CheckedInTime
        {
            // A missing check-in time becomes default(DateTimeOffset) converted to local time.
            get { return this.m_pinfo.CheckedInAt.GetValueOrDefault().LocalDateTime; }
        }

        //
        // Summary:
        //     Is the project checked out?
        public bool CheckedOut
        {
            // Derived from CheckedOutBy: a null or empty name means not checked out.
            get { return (!String.IsNullOrEmpty(this.m_pinfo.CheckedOutBy)); }
        }

        //
        // Summary:
        //     User name of the user who checked the file out.
        public string CheckedOutBy
        {
            get { return this.m_pinfo.CheckedOutBy; }
        }

        //
        // Summary:
        //     Comments of the last check-in.
        public string Comments
        {
            get { return this.m_pinfo.Comments; }
        }

        //
        // Summary:
        //     Latest modification date of the project.
        public System.DateTime ModDate
        {
            // Uses the same fallback for a missing value as CheckedInTime.
            get { return this.m_pinfo.ModifiedAt.GetValueOrDefault().LocalDateTime; }
        }

        //
        // Summary:
        //     Revision name of the project.
        public string RevisionName
        {
            // RevisionName, Size and Version return fixed empty, zero and null values.
            get { return string.Empty; }
        }

        //
        // Summary:
        //     File size in bytes.
        public long Size
        {
            get { return 0; }
        }

        //
        // Summary:
        //     Version of the project file.
        public DocVersion Version
        {
            get { return null; }
        }

        //
        // Summary:
        //     Determines if the project is cloaked.
        public bool IsCloaked
        {
            get { return false; }
        }

        //
        // Summary:
        //     Determines if the project is locked.
        public bool IsLocked
        {
            get { return false; }
        }

        public ProjectInfo ProjectInfo { get { return m_pinfo; } }

        public bool StorageDeleted { get { return false; } }

        public string BackupId { get { return this.m_pinfo.BackupId; } }

        /// <summary>
        /// propertyName is not consulted, so every call returns ProjectId.
        /// </summary>
        public string GetProjectProperty(string propertyName)
        {
            try
            {
                return this.ProjectId;
            }
            catch (Exception e) { throw e; }
        }
    }
}
