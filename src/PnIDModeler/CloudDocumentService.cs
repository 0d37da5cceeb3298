/*
 * Static helpers that talk to the cloud project service for plant drawings. GetPlantItemInfo lists
 * a project's items, GetProjectItem looks one up by project, type and name, and DownloadPlantItem
 * fetches a file into the temp folder before moving it into the local sync folder and stamping it
 * with the cloud modification time. Async client calls run on the thread pool and are blocked on
 * with Wait. WaitJobRequestComplete polls a notification job once per second until it finishes,
 * fails or runs out of cycles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;

using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Projects.Client;
using Autodesk.ProcessPower.P360.Data;

using Newtonsoft.Json;
using PnIDModeler.Web;

namespace PnIDModeler
{
    public class CloudDocumentService
    {
        /// <summary>
        /// Returns null when the response is missing or is not a GetProjectItemInfoResponse;
        /// exceptions from the request propagate to the caller.
        /// </summary>
        public static ProjectItemInfo GetProjectItem(string projectId, string itemType, string itemName)
        {
            try
            {
                GetProjectItemInfoResponse response = AdWebServices.CreateGetProjectItemInfoRequest(projectId, itemType, itemName).GetResponse() as GetProjectItemInfoResponse;
                if (response != null)
                {
                    return response.ProjectItem;
                }
                return null;
            }
            catch (Exception e) { throw e; }
        }

        public static void DownloadPlantItem(ProjectInfo prjInfo, ProjectItemInfo pIteminfo, string fname, bool bOverride, bool bReadOnly)
        {
            // Missing project or item info makes the call a silent no-op.
            if ((prjInfo == null) || (pIteminfo == null)) return;
            try
            {
                // Existence is read before the folder is created and decides whether the download
                // below happens.
                bool bFileExist = File.Exists(fname);
                Utils.CreateLocalFolder(Path.GetDirectoryName(fname), DateTime.Now);
                // make sure we want to download that file. If the file was modified in the cloud, we want to get it.
                // Typical scenario: P360 full sync and Plant Add-in short sync with same local sync folder
                if (!bFileExist || ((pIteminfo.ModifiedAt.GetValueOrDefault() != (DateTimeOffset)File.GetLastWriteTimeUtc(fname)) && bOverride))
                {
                    // Reached when the local file is missing, or with bOverride set and a cloud
                    // time that differs from the local write time.
                    var ProjectsClient = ProjectsService.Instance.Client;
                    // The download lands in the temp folder under the item's file name, and every
                    // key is trimmed of spaces before use.
                    var request = new DownloadFileRequest()
                    {
                        AcmNamespace = prjInfo.Namespace.Trim(' '),
                        FileName = (Path.GetTempPath() + Path.GetFileName(pIteminfo.Name)).Trim(' '),
                        BucketKey = prjInfo.Bucket.Trim(' '),
                        ObjectKey = pIteminfo.A360Id.Trim(' '),
                    };
                    bool downloaded = false;
                    // there is a conflict with the transactionmanager (deadlock) if we don't do the download async
                    Task.Run(async () =>
                    {
                        try
                        {
                            downloaded = await ProjectsClient.DownloadFile(request);
                        }
                        catch (Exception e) { throw e; }
                    }).Wait();
                    // A false result from the client becomes an exception, so the destination file
                    // is left untouched.
                    if (!downloaded) throw new Exception("File to download file");

                    // copy temporary file to final destination
                    Utils.OverwriteFileForced(Path.GetTempPath() + Path.GetFileName(pIteminfo.Name), fname);
                    File.Delete(Path.GetTempPath() + Path.GetFileName(pIteminfo.Name));

                    // Stamping the cloud modification time lets a later call find the times equal
                    // and skip the download when the file is unchanged.
                    Utils.SetLastWriteTimeForced(fname, pIteminfo.ModifiedAt.GetValueOrDefault().LocalDateTime);
                }
                // The read-only state is applied whether or not a download happened, as long as
                // the file exists.
                if (File.Exists(fname))
                    Utils.SetFileReadOnly(fname, bReadOnly);
            }
            catch (Exception e) { throw e; }
        }

        public static List<ProjectItemInfo> GetPlantItemInfo(string projectId)
        {
            // A null or empty id returns null, not an empty list.
            if (string.IsNullOrEmpty(projectId)) return null;
            var syncData = new SyncMetadata()
            {
                ProjectId = projectId,
                ProjectPartType = "PnId",
                ProjectFolderId = "ROOT",
            };
            // API version 1 returns a zip stream whose item list is stored as JSON in the entry
            // .projectitemsinfo; if that entry is missing, the result is null.
            if (ProjectsService.Instance.P360APIVersion == 1)
            {
                using (CheckOutProjectItemsRequest request = AdWebServices.CreateCheckOutProjectItemsRequest(projectId, syncData))
                {
                    using (CheckOutProjectItemsResponse response = request.GetResponse() as CheckOutProjectItemsResponse)
                    {
                        using (Stream st = response.Open())
                        {
                            using (var archive = new ZipArchive(st))
                            {
                                return (List<ProjectItemInfo>)CloudDocumentService.ReadObjectFromArchiveEntry<List<ProjectItemInfo>>(archive, ".projectitemsinfo");
                            }
                        }
                    }
                }
            }
            else
            {
                using (CheckOutProjectItemsRequest request = AdWebServices.CreateCheckOutProjectItemsRequest(projectId, syncData))
                {
                    using (CheckOutProjectItemsResponse response = request.GetResponse() as CheckOutProjectItemsResponse)
                    {
                        List<ProjectItemInfo> resultItems = response.CheckOutInfo.Items;

                        // Walking backwards keeps RemoveAt from shifting items not yet visited:
                        // for [a, null, b], index 2 is kept, 1 is removed and 0 is kept, giving
                        // [a, b].
                        for (int i = resultItems.Count - 1; i >= 0; i--)
                        {
                            if ((resultItems[i] == null) || (resultItems[i].Id == null))
                            {
                                resultItems.RemoveAt(i);
                            }
                        }
                        return resultItems;
                    }
                }
            }
        }

        /// <summary>
        /// Deserializes one named zip entry with Json.NET. It returns null when the entry is
        /// absent, and the caller casts the object to T.
        /// </summary>
        internal static object ReadObjectFromArchiveEntry<T>(ZipArchive archive, string name)
        {
            ZipArchiveEntry entry = archive.GetEntry(name);
            if (entry != null)
            {
                using (Stream zipStream = entry.Open())
                {
                    using (StreamReader reader = new StreamReader(zipStream))
                    {
                        return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The callback receives the cycle number, starting from 1, after each non-final status and
        /// before the one-second sleep.
        /// </summary>
        internal static PlantNotificationJob WaitJobRequestComplete(string jobid, int maxWaitCycles, Action<int> callback)
        {
            PlantNotificationJob job = null;
            // Call plant api for job detail
            int waitCounter = 1;
            do
            {
                Task.Run(async () =>
                {
                    job = await ProjectsService.Instance.NotificationClient.GetJob(jobid);
                }).Wait();
                // Status is matched case-insensitively; any status other than Failed or Completed
                // keeps the loop going.
                if (String.Compare(job.Status, "Failed", true) == 0)
                    throw new Exception("Plant job failed!");
                else if (String.Compare(job.Status, "Completed", true) == 0)
                    return job;
                // callback call to update a progress bar
                if (callback != null)
                    callback(waitCounter);
                System.Threading.Thread.Sleep(1000);
                // With maxWaitCycles 3, the job is polled with counters 1 and 2, then the count
                // reaches 3 and the timeout is thrown; a value of 1 or less still polls once.
                waitCounter++;
            } while (waitCounter < maxWaitCycles);
            throw new Exception("Plant job time out!");
        }


        /// <summary>
        /// Item type names for files and folders, and the file name used for substitution palettes.
        /// </summary>
        public static string FILEITEM = "FILE";
        public static string FOLDERITEM = "FOLDER";
        public static string SYMBOLFILENAME = "SubstitutionPalettes.xml";

    }
}
