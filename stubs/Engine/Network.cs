// Stand-in for the Unity engine's WWW and WWWForm: GET and POST over HttpClient, file:// read
// from disk, with the download's progress and the decoded image's size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MetadataExtractor;
using MetadataExtractor.Formats.QuickTime;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient s_Client = new HttpClient();
        readonly Task m_Task;
        long m_Received, m_Length;
        byte[] m_Bytes;
        Texture2D m_Texture;

        public string url { get; private set; }
        public string error { get; private set; }

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            if (url.StartsWith("file://"))
            {
                var path = url.Substring("file://".Length);
                if (File.Exists(path))
                    m_Bytes = File.ReadAllBytes(path);
                else
                    error = "Cannot open file " + path;
                m_Task = Task.CompletedTask;
            }
            else
            {
                m_Task = Fetch(form);
            }
        }

        async Task Fetch(WWWForm form)
        {
            try
            {
                var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (form != null)
                    request.Content = new FormUrlEncodedContent(form.m_Fields);
                using (var response = await s_Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                {
                    m_Length = response.Content.Headers.ContentLength ?? 0;
                    var buffer = new MemoryStream();
                    using (var stream = await response.Content.ReadAsStreamAsync())
                    {
                        var chunk = new byte[16384];
                        int n;
                        while ((n = await stream.ReadAsync(chunk, 0, chunk.Length)) > 0)
                        {
                            buffer.Write(chunk, 0, n);
                            m_Received += n;
                        }
                    }
                    m_Bytes = buffer.ToArray();
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        public bool isDone { get { return m_Task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }

        public float progress
        {
            get { return isDone ? 1f : m_Length > 0 ? (float)m_Received / m_Length : 0f; }
        }

        public byte[] bytes { get { return isDone && m_Bytes != null ? m_Bytes : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        /// <summary>A texture of the image's size, null when the bytes are no image.</summary>
        public Texture2D texture
        {
            get
            {
                // The texture is made once and then reused, unlike Unity, where each read of
                // texture allocates a new Texture2D.
                if (m_Texture == null)
                {
                    var tex = new Texture2D(0, 0);
                    if (tex.LoadImage(bytes))
                    {
                        tex.name = Path.GetFileName(url);
                        m_Texture = tex;
                    }
                }
                return m_Texture;
            }
        }

    }

    /// <summary>Reads image and video sizes and lengths from their files' headers.</summary>
    public static class MediaInfo
    {
        public static bool TryReadImageSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            try
            {
                foreach (var dir in ImageMetadataReader.ReadMetadata(new MemoryStream(data)))
                {
                    var w = dir.Tags.FirstOrDefault(t => t.Name == "Image Width");
                    var h = dir.Tags.FirstOrDefault(t => t.Name == "Image Height");
                    if (w != null && h != null && dir.TryGetInt32(w.Type, out width) && dir.TryGetInt32(h.Type, out height))
                        return width > 0 && height > 0;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Width, height and length in seconds of a video file; false if it can't be read.</summary>
        public static bool TryReadVideo(string path, out int width, out int height, out double seconds)
        {
            width = height = 0;
            seconds = 0;
            try
            {
                var dirs = ImageMetadataReader.ReadMetadata(path);
                foreach (var track in dirs.OfType<QuickTimeTrackHeaderDirectory>())
                {
                    if (track.TryGetInt32(QuickTimeTrackHeaderDirectory.TagWidth, out int w) && w > 0
                        && track.TryGetInt32(QuickTimeTrackHeaderDirectory.TagHeight, out int h) && h > 0)
                    {
                        width = w;
                        height = h;
                    }
                }
                var movie = dirs.OfType<QuickTimeMovieHeaderDirectory>().FirstOrDefault();
                if (movie != null && movie.GetObject(QuickTimeMovieHeaderDirectory.TagDuration) is TimeSpan length)
                    seconds = length.TotalSeconds;
                return width > 0 && seconds > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
