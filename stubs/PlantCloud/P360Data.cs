// Replacement for the cloud service's data contracts (Autodesk.ProcessPower.P360.Data): the
// entities that the OData feeds and the project item calls carry, with the members the add-in reads.
using System;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.P360.Data
{
    public class LinkInfo
    {
        public string Link { get; set; }
    }

    public class ProjectInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Namespace { get; set; }
        public string Bucket { get; set; }
        public LinkInfo A360_Link { get; set; }
        public string CheckedInBy { get; set; }
        public DateTimeOffset? CheckedInAt { get; set; }
        public string CheckedOutBy { get; set; }
        public string Comments { get; set; }
        public DateTimeOffset? ModifiedAt { get; set; }
        public string BackupId { get; set; }
        public IList<DataSetInfo> DataSets { get; set; }
        public IList<Document> Documents { get; set; }
    }

    public class UserInfo
    {
        public string Name { get; set; }
    }

    public class DocumentLock
    {
        public string Client { get; set; }
        public DateTimeOffset? Date { get; set; }
        public UserInfo User { get; set; }
    }

    public class DocumentRevision
    {
        public UserInfo User { get; set; }
        public DateTimeOffset? DateModified { get; set; }
        public DateTimeOffset? DateSubmitted { get; set; }
        public string Comments { get; set; }
    }

    public class Document
    {
        public string Id { get; set; }
        public string ProjectId { get; set; }
        public string A360Link { get; set; }
        public string StorageUrn { get; set; }
        public string VersionUrn { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public long Length { get; set; }
        public long Sequence { get; set; }
        public bool Deleted { get; set; }
        public DocumentLock Lock { get; set; }
        public IList<DocumentRevision> Revisions { get; set; }
    }

    public class DataSetInfo
    {
        public string Id { get; set; }
        public IList<Table> Tables { get; set; }
    }

    public class PnIdDataSetInfo : DataSetInfo
    {
        public IList<PnIdLineGroup> LineGroups { get; set; }
    }

    public class Table
    {
        public string Id { get; set; }
        public IList<Row> Rows { get; set; }
    }

    /// <summary>A table row: its id, and every other column in Properties.</summary>
    public class Row
    {
        public string Id { get; set; }
        public IDictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();
    }

    /// <summary>Where a P&amp;ID object stands: the drawing row id and the object's handle in it.</summary>
    public class EntityLink
    {
        public int DrawingId { get; set; }
        public string Handle { get; set; }
    }

    /// <summary>A row drawn on drawings, with links to its graphics.</summary>
    public class PnIdEntity : Row
    {
        public List<EntityLink> EntityLinks { get; set; }
        public List<Row> Drawings { get; set; }
    }

    public class PnIdLineGroup : Row
    {
        public List<Row> Drawings { get; set; }
        public List<PnIdLine> Lines { get; set; }
    }

    public class PnIdLine : PnIdEntity
    {
        public List<PnIdPart> StartParts { get; set; }
        public List<PnIdPart> InlineParts { get; set; }
        public List<PnIdPart> EndParts { get; set; }
    }

    public class PnIdPart : PnIdEntity
    {
    }

    public class ProjectItemInfo
    {
        public string Id { get; set; }
        public string ProjectId { get; set; }
        public string A360Link { get; set; }
        public string A360Id { get; set; }
        public string VersionId { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public int Length { get; set; }
        public long Sequence { get; set; }
        public bool Deleted { get; set; }
        public string CheckedOutClient { get; set; }
        public DateTimeOffset? CheckedOutAt { get; set; }
        public string CheckedOutBy { get; set; }
        public string Creator { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public string ModifiedBy { get; set; }
        public DateTimeOffset? ModifiedAt { get; set; }
        public string CheckedInBy { get; set; }
        public DateTimeOffset? CheckedInAt { get; set; }
        public string Comments { get; set; }
    }

    public class SyncMetadata
    {
        public string ProjectId { get; set; }
        public string ProjectPartType { get; set; }
        public string ProjectFolderId { get; set; }
    }

    public class CheckOutProjectItemsInfo
    {
        public List<ProjectItemInfo> Items { get; set; }
    }
}
