using System;
using System.IO;

namespace EasyLoaderCore
{
    public partial class Uploader
    {
        /// <summary>
        /// Appends the upload's closing summary, the tables loaded and the time since startTime
        /// (a boxed DateTime), to the log file when one is set. The options block is opaque here.
        /// </summary>
        protected unsafe void EndLog(CMIOptions* options, int tablesLoaded, ValueType startTime)
        {
            if (!string.IsNullOrEmpty(this.m_LogPath))
            {
                TimeSpan elapsed = DateTime.Now - (DateTime)startTime;
                File.AppendAllText(this.m_LogPath,
                    "Tables loaded: " + tablesLoaded + Environment.NewLine +
                    "Elapsed time: " + elapsed + Environment.NewLine);
            }
        }

        /// <summary>
        /// Releases the log stream when it is open, so a second call does nothing.
        /// </summary>
        protected unsafe void CloseLog()
        {
            if (this.m_ofs != null)
            {
                Module1.delete(this.m_ofs, (ulong)sizeof(std.ofstream));
                this.m_ofs = null;
            }
        }

        /// <summary>
        /// Releases the connection when it is open, so a second call does nothing.
        /// </summary>
        protected unsafe void CloseConnection()
        {
            if (this.m_DBConn != null)
            {
                Module1.delete(this.m_DBConn, (ulong)sizeof(CMIDBConn));
                this.m_DBConn = null;
            }
        }
    }
}
