/*
 * Holds one of two check-out results: parsed info or the path of a downloaded temp file. Dispose
 * deletes that file if it exists and ignores errors; Open returns a read-only stream on it, or
 * null.
 */
using System.IO;
using System.Net.Http;
using Autodesk.ProcessPower.P360.Data;

namespace PnIDModeler.Web
{
    public class CheckOutProjectItemsResponse : P360Response
    {
        private CheckOutProjectItemsInfo m_chkinf = null;
        /// <summary>
        /// The info variant keeps this empty string, so Open returns null and Dispose deletes
        /// nothing.
        /// </summary>
        private string m_fname = string.Empty;
        internal CheckOutProjectItemsResponse(CheckOutProjectItemsInfo chkinfo)
        {
            m_chkinf = chkinfo;
        }
        public CheckOutProjectItemsInfo CheckOutInfo { get { return m_chkinf; } }

        internal CheckOutProjectItemsResponse(string fname)
        {
            m_fname = fname;
        }

        public override void Dispose()
        {
            try
            {
                if (m_fname != null && File.Exists(m_fname))
                    File.Delete(m_fname);
            }
            catch { }
        }


        public string FileName => m_fname;

        public Stream Open()
        {
            if (m_fname != null && File.Exists(m_fname))
                return new FileStream(m_fname, FileMode.Open, FileAccess.Read);
            return null;
        }
    }
}
