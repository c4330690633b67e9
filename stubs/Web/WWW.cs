// Stand-in for UnityEngine.WWW / WWWForm: requests answered in-process by WebServerStandIn (no network); a WWW finishes one frame after it is made.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        internal readonly Dictionary<string, KeyValuePair<string, byte[]>> files = new Dictionary<string, KeyValuePair<string, byte[]>>();

        public void AddField(string fieldName, string value)
        {
            fields[fieldName] = value ?? string.Empty;
        }

        public void AddField(string fieldName, int i)
        {
            fields[fieldName] = i.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            files[fieldName] = new KeyValuePair<string, byte[]>(fileName ?? fieldName, contents ?? new byte[0]);
        }
    }

    public class WWW : CustomYieldInstruction
    {
        private readonly byte[] m_bytes;
        private readonly string m_error;
        private readonly int m_frame;

        public WWW(string url) : this(url, (WWWForm)null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            m_frame = Time.frameCount;
            m_error = null;
            m_bytes = WebServerStandIn.Handle(url, form, out m_error);
        }

        /// <summary>Done once the frame loop has moved on from the frame the request was made in.</summary>
        public bool isDone { get { return Time.frameCount != m_frame; } }

        public override bool keepWaiting { get { return !isDone; } }

        public string error { get { return m_error; } }

        public string text { get { return m_bytes == null ? string.Empty : Encoding.UTF8.GetString(m_bytes); } }

        /// <summary>Nothing is held here to release.</summary>
        public void Dispose()
        {
        }
    }
}
