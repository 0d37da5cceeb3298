/*
 * Looks up a project document by type and name and turns the first match into a ProjectItemInfo.
 * All pages of matches are gathered first. Identity, storage and lock fields are then copied over,
 * and the document's revisions fill in who created, modified and checked it in. The first revision
 * sets every creation and modification field. When there are more revisions, the last one
 * overwrites the modification, check-in and comment fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.ProcessPower.P360.Data;
using System.Web;
using Simple.OData.Client;

namespace PnIDModeler.Web
{
    public class GetProjectItemInfoRequest : P360Request
    {
        private string m_projectId;
        private string m_itemName;
        private string m_itemType;

        public GetProjectItemInfoRequest(string prjId, string itemType, string itemName)
        {
            m_projectId = prjId;
            m_itemName = itemName;
            m_itemType = itemType;
        }

        public string ProjectId
        {
            get { return m_projectId; }
            set { m_projectId = value; }
        }

        public string ItemType
        {
            get { return m_itemType; }
            set { m_itemType = value; }
        }

        public string ItemName
        {
            get { return m_itemName; }
            set { m_itemName = value; }
        }

        public override P360Response GetResponseImpl()
        {
            var annotations = new ODataFeedAnnotations();

            #region get items from P360 Public API
            var page = Task.Run(() =>
            {
                return P360SimpleODataClient.Instance.For<ProjectInfo>("Projects")
                .Key(ProjectId)
                .NavigateTo<Document>("Documents")
                .Filter(p=>p.Type.StartsWith(ItemType) && p.Name == ItemName)
                .FindEntriesAsync(annotations);
            }).Result;
            #endregion

            var documents = new List<Document>(page);

            // Each query updates annotations, so the loop ends once a page comes back without a
            // next-page link.
            while (annotations.NextPageLink != null)
            {
                page = Task.Run(() =>
                {
                    return P360SimpleODataClient.Instance.For<ProjectInfo>("Projects")
                    .Key(ProjectId)
                    .NavigateTo<Document>("Documents")
                    .Filter(p => p.Type.StartsWith(ItemType) && p.Name == ItemName)
                    .FindEntriesAsync(annotations.NextPageLink, annotations);
                }).Result;

                documents.AddRange(page);
            }

            if (documents != null && documents.Count > 0)
            {
                // When several documents match, only the one listed first is reported.
                Document doc = documents[0];
                ProjectItemInfo info = new ProjectItemInfo();

                info.Id = doc.Id;
                info.ProjectId = doc.ProjectId;
                info.A360Link = doc.A360Link;
                // The storage and version URNs of the document fill the A360Id and VersionId
                // fields.
                info.A360Id = doc.StorageUrn;
                info.VersionId = doc.VersionUrn;
                info.Type = doc.Type;
                info.Name = doc.Name;
                info.Length = (int)doc.Length;
                info.Sequence = doc.Sequence;
                info.Deleted = doc.Deleted;

                // A document that is not checked out has no lock, and leaves these empty.
                info.CheckedOutClient = doc.Lock?.Client;
                info.CheckedOutAt = doc.Lock?.Date;
                info.CheckedOutBy = doc.Lock?.User?.Name;

                #region creation info
                // With a single revision, creation and last modification both come from it, so
                // Creator equals ModifiedBy and CreatedAt matches ModifiedAt.
                if (doc.Revisions.Count > 0)
                {
                    var rev = doc.Revisions.FirstOrDefault();
                    info.Creator = rev.User.Name;
                    // DateModified.Value throws when the first revision has no modification
                    // date.
                    info.CreatedAt = rev.DateModified.Value;
                    info.ModifiedBy = rev.User.Name;
                    info.ModifiedAt = rev.DateModified;
                    info.CheckedInBy = rev.User.Name;
                    info.CheckedInAt = rev.DateSubmitted;
                    info.Comments = rev.Comments;
                }
                #endregion

                #region last modification info
                // Example: with three revisions, Creator and CreatedAt come from the first, while
                // ModifiedBy, ModifiedAt, CheckedInBy, CheckedInAt and Comments come from the
                // third, in the order of the Revisions collection.
                if (doc.Revisions.Count > 1)
                {
                    var rev = doc.Revisions.LastOrDefault();
                    info.ModifiedBy = rev.User.Name;
                    info.ModifiedAt = rev.DateModified;
                    info.CheckedInBy = rev.User.Name;
                    info.CheckedInAt = rev.DateSubmitted;
                    info.Comments = rev.Comments;
                }
                #endregion

                return new GetProjectItemInfoResponse() { ProjectItem = info };
            }

            // Null means no matching document; a failure during the lookup or mapping is thrown.
            return null;
        }
    }
}
