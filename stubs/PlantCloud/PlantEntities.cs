// Replacement for the plant cloud service's entities (Autodesk.Plant.Common.Entities): hubs,
// hub projects and notification jobs.
namespace Autodesk.Plant.Common.Entities
{
    public class A360HubResponse
    {
        public string A360HubId { get; set; }
        public string Name { get; set; }
        public string Edition { get; set; }
    }

    public class A360ProjectResponse
    {
        public string A360ProjectId { get; set; }
        public string Name { get; set; }
        public string ProjectRootFolderUrn { get; set; }
    }

    /// <summary>A background job; Status is "Pending", "Completed" or "Failed".</summary>
    public class PlantNotificationJob
    {
        public string Status { get; set; }
        /// <summary>The job's result, as a string (for hub projects: a JSON:API document).</summary>
        public string Data { get; set; }
    }
}
