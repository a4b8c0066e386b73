// Stand-in for Unity's UnityEngine.WWWForm and the multipart form sections of UnityEngine.Networking: bodies encoded as PHP reads them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>Fields only: application/x-www-form-urlencoded; with binary data: multipart/form-data.</summary>
    public class WWWForm
    {
        readonly List<IMultipartFormSection> sections = new List<IMultipartFormSection>();
        readonly string boundary = Multipart.NewBoundary();
        bool binary;

        public void AddField(string fieldName, string value) => sections.Add(new MultipartFormDataSection(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            binary = true;
            sections.Add(new MultipartFormFileSection(fieldName, contents, fileName, mimeType));
        }

        /// <summary>
        /// Unity's WWWForm exposes headers and data as public properties; here they are internal
        /// and rebuilt on each read, so both follow the sections added so far.
        /// </summary>
        internal Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = binary ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded"
        };

        internal byte[] data => binary ? Multipart.Encode(sections, boundary)
            : Encoding.UTF8.GetBytes(string.Join("&", sections.Select(s =>
                WebUtility.UrlEncode(s.sectionName) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(s.sectionData)))));
    }
}

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        public MultipartFormDataSection(string name, string data) { sectionName = name; sectionData = Encoding.UTF8.GetBytes(data ?? ""); }
        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName => null;
        public string contentType => null;
    }

    public class MultipartFormFileSection : IMultipartFormSection
    {
        public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType)
        {
            sectionName = name;
            sectionData = data;
            // Unity's MultipartFormFileSection replaces a null or empty file name with file.dat
            // and a null content type with application/octet-stream. This stub keeps them as
            // given, so Encode then writes no filename or Content-Type for that part.
            this.fileName = fileName;
            this.contentType = contentType;
        }
        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName { get; }
        public string contentType { get; }
    }

    /// <summary>multipart/form-data as RFC 7578 lays it out: a part per section, files with filename and type.</summary>
    internal static class Multipart
    {
        public static string NewBoundary() => "----UnityForm" + Guid.NewGuid().ToString("N");

        public static byte[] Encode(IEnumerable<IMultipartFormSection> sections, string boundary)
        {
            var body = new MemoryStream();
            void Text(string s) { var b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
            foreach (var s in sections)
            {
                Text($"--{boundary}\r\nContent-Disposition: form-data; name=\"{s.sectionName}\"");
                if (s.fileName != null)
                    Text($"; filename=\"{s.fileName}\"");
                Text(s.contentType != null ? $"\r\nContent-Type: {s.contentType}\r\n\r\n" : "\r\n\r\n");
                body.Write(s.sectionData, 0, s.sectionData.Length);
                Text("\r\n");
            }
            Text($"--{boundary}--\r\n");
            return body.ToArray();
        }
    }
}
