// Stand-in for Unity's MovieTexture and WWW: a movie is a blank texture with a duration that plays
// (isPlaying) until the duration has passed in real time; WWW loads file:// URLs of local files
// for real and fails every other URL with a connection error, so nothing reaches the network.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class MovieTexture : Texture
    {
        private float _duration = -1f;
        [NonSerialized] private bool _playing;
        [NonSerialized] private float _elapsed;
        [NonSerialized] internal bool _ready = true;

        /// <summary>Seconds; -1 when unknown (the movie then plays until stopped). Settable so assets can give it.</summary>
        public float duration { get { return _duration; } set { _duration = value; } }
        public bool isReadyToPlay { get { return _ready; } }
        public bool isPlaying { get { return _playing; } }

        public void Play()
        {
            if (!_ready) return;
            MediaLoop.Ensure();
            if (!_playing) MediaLoop.Movies.Add(this);
            _playing = true;
        }

        public void Stop()
        {
            _playing = false;
            _elapsed = 0f;
            MediaLoop.Movies.Remove(this);
        }

        internal void Advance(float dt)
        {
            if (_destroyed) { MediaLoop.Movies.Remove(this); return; }
            _elapsed += dt;
            if (_duration >= 0f && _elapsed >= _duration) Stop();
        }
    }

    public class WWW : IDisposable
    {
        private readonly string _url;
        private readonly byte[] _bytes;
        private readonly string _error;

        public WWW(string url)
        {
            _url = url ?? "";
            string path = LocalPath(_url);
            if (path == null) _error = "Cannot connect to destination host";
            else if (!File.Exists(path)) _error = "Cannot read file: " + path;
            else
            {
                try { _bytes = File.ReadAllBytes(path); }
                catch (Exception e) { _error = e.Message; }
            }
        }

        /// <summary>The file a file:// URL names, or null for any other URL.</summary>
        private static string LocalPath(string url)
        {
            if (!url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return null;
            string p = Uri.UnescapeDataString(url.Substring(5)).TrimStart('/', '\\');
            return p.Length > 1 && p[1] == ':' ? p : "/" + p;
        }

        public string url { get { return _url; } }
        /// <summary>Loading happens in the constructor, so it is done at once.</summary>
        public bool isDone { get { return true; } }
        public string error { get { return _error; } }

        /// <summary>
        /// A new MovieTexture of the loaded movie on each access, as Unity's WWW makes one per call.
        /// A movie file here is a placeholder whose text gives the duration in seconds (a number, or
        /// { "duration": N }); any other content makes a movie of unknown duration. A failed load
        /// gives a movie that is never ready to play.
        /// </summary>
        public MovieTexture movie
        {
            get
            {
                MovieTexture m = new MovieTexture();
                m.name = Path.GetFileNameWithoutExtension(_url);
                m._ready = _error == null;
                if (_bytes != null) m.duration = ReadDuration(_bytes);
                return m;
            }
        }

        private static float ReadDuration(byte[] bytes)
        {
            string text;
            try { text = new UTF8Encoding(false, true).GetString(bytes).Trim(); }
            catch (DecoderFallbackException) { return -1f; }
            float d;
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text))
                {
                    JsonElement e;
                    if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("duration", out e) && e.ValueKind == JsonValueKind.Number)
                        return e.GetSingle();
                }
            }
            catch (JsonException) { }
            return -1f;
        }

        public void Dispose() { }
    }
}
