using System;

namespace PnIDModeler.Models
{
    public class PnIDKey
    {
        public PnIDKey()
        {
            this.ProjectId = null;
            this.DrawingId = null;
            this.LineId = null;
            this.BranchId = null;
            this.PartId = null;
        }

        /// <summary>
        /// Class Constructure
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="drawingId"></param>
        /// <param name="lineGroupId"></param>
        /// <param name="partId"></param>
        /// <param name="branchId"></param>
        public PnIDKey(string projectId, string drawingId, string lineGroupId, string partId, string branchId = null)
        {
            this.ProjectId = projectId;
            this.DrawingId = drawingId;
            this.LineId = lineGroupId;
            this.BranchId = branchId;
            this.PartId = partId;
        }

        public static PnIDKey NewProjectIdKey(string projectId, PnIdModelerContext context = null)
        {
            return new PnIDKey() { ProjectId = projectId };
        }

        public static PnIDKey NewDrawingIdKey(string drawingId, PnIdModelerContext context = null)
        {
            var oPnIDKey = new PnIDKey();
            oPnIDKey.DrawingId = drawingId;
            if (context != null)
            {
                // With a context, the key returned is whatever the context gives for this
                // drawing-only key.
                return context.compositPartListKey(oPnIDKey);
            }
            else
            {
                return oPnIDKey;
            }
        }
        public static PnIDKey NewLineIdKey(string lineId, PnIdModelerContext context = null)
        {
            var oPnIDKey = new PnIDKey();
            oPnIDKey.LineId = lineId;
            if (context != null)
            {
                return context.compositPartListKey(oPnIDKey);
            }
            else
            {
                return oPnIDKey;
            }
        }

        public static PnIDKey NewPartIdKey(string partId, PnIdModelerContext context = null)
        {
            var oPnIDKey = new PnIDKey();
            oPnIDKey.PartId = partId;
            if (context != null)
            {
                return context.compositPartListKey(oPnIDKey);
            }
            else
            {
                return oPnIDKey;
            }
        }
        public PnIDKey(PnIDKey key)
        {
            // A null key throws here.
            this.ProjectId = key.ProjectId;
            this.DrawingId = key.DrawingId;
            this.LineId = key.LineId;
            this.BranchId = key.BranchId;
            this.PartId = key.PartId;
        }
        /// <summary>
        /// Project Id 
        /// </summary>
        public string ProjectId { get; set; }

        /// <summary>
        /// Drawing Id
        /// </summary>
        public string DrawingId { get; set; }

        /// <summary>
        /// Line Id
        /// </summary>
        public string LineId { get; set; }

        /// <summary>
        /// Branch ID
        /// </summary>
        public string BranchId { get; set; }

        /// <summary>
        /// Part Id
        /// </summary>
        public string PartId { get; set; }



        /// <summary>
        /// Operator Overloading, == operator
        /// </summary>
        /// <param name="obj1"></param>
        /// <param name="obj2"></param>
        /// <returns></returns>
        public static bool operator ==(PnIDKey obj1, PnIDKey obj2)
        {
            // object.Equals returns true for two nulls and false for one null before calling the
            // override, so comparing with null never throws.
            return object.Equals(obj1, obj2);
        }
        /// <summary>
        /// Operator Overloading, != operator 
        /// </summary>
        /// <param name="obj1"></param>
        /// <param name="obj2"></param>
        /// <returns></returns>
        public static bool operator !=(PnIDKey obj1, PnIDKey obj2)
        {
            return !(object.Equals(obj1, obj2));
        }


        /// <summary>
        /// Override of Equals()
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(System.Object obj)
        {
            //Check for null and compare run-time types.
            if (obj == null || !(obj is PnIDKey))
            {
                return false;
            }
            else
            {
                PnIDKey p = (PnIDKey)obj;
                // When both keys have a part, only project and part are compared, so the same part
                // seen under different drawings, lines or branches counts as one key.
                if(this.PartId!= null && p.PartId != null)
                {
                    return (ProjectId == p.ProjectId) && (PartId == p.PartId);
                }
                // If either part is null, all five fields must match exactly; string == is ordinal
                // and case-sensitive, and null only equals null.
                return (ProjectId == p.ProjectId) && (DrawingId == p.DrawingId) && (LineId == p.LineId) && (BranchId == p.BranchId) && (PartId == p.PartId);
            }
        }
        /// <summary>
        /// Override of GetHashCode()
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Keys with a part are equal by project and part alone (see Equals), so only those
            // two count. Null fields add 0; the mixed sum and difference wraps on overflow under
            // the default unchecked context.
            if (PartId != null)
                return (ProjectId == null ? 0 : ProjectId.GetHashCode()) - PartId.GetHashCode();
            return (ProjectId == null ? 0 : ProjectId.GetHashCode())  + (DrawingId == null ? 0 : DrawingId.GetHashCode())  - (LineId == null ? 0 : LineId.GetHashCode())  - (BranchId == null ? 0 : BranchId.GetHashCode())  - (PartId == null ? 0 : PartId.GetHashCode());
        }
        /// <summary>
        /// Override of ToString()
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Null and empty both print as nothing and all four separators are always written,
            // e.g. project "P1" with part "X" gives "P1||||X".
            return ""
                + (string.IsNullOrEmpty(ProjectId) ? "" : ProjectId)
                + "|"
                + (string.IsNullOrEmpty(DrawingId) ? "" : DrawingId)
                + "|"
                + (string.IsNullOrEmpty(LineId) ? "" : LineId)
                + "|"
                + (string.IsNullOrEmpty(BranchId) ? "" : BranchId)
                + "|"
                + (string.IsNullOrEmpty(PartId) ? "" : PartId);
        }
    }
}
