// Stand-in for UnityEngine's WWW (engine API, own code): a plain HTTP GET through System.Net.Http, or a local file read.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly string url;
        readonly Task<byte[]> request;

        public WWW(string url)
        {
            this.url = url;
            var uri = new Uri(url);
            request = uri.IsFile ? Task.Run(() => File.ReadAllBytes(uri.LocalPath)) : Task.Run(async () =>
            {
                using (var response = await client.GetAsync(uri))
                {
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsByteArrayAsync();
                }
            });
        }

        public bool isDone
        {
            get { return request.IsCompleted; }
        }

        /// <summary>
        /// Goes straight from 0 to 1 at completion, unlike Unity's gradual progress.
        /// </summary>
        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        public string error
        {
            get { return request.IsFaulted ? request.Exception.GetBaseException().Message : null; }
        }

        public string text
        {
            get { return request.Status == TaskStatus.RanToCompletion ? System.Text.Encoding.UTF8.GetString(request.Result) : ""; }
        }

        /// <summary>
        /// Only names the clip after the file and loads no audio, unlike Unity.
        /// </summary>
        public AudioClip GetAudioClip()
        {
            return new AudioClip { name = Path.GetFileNameWithoutExtension(new Uri(url).LocalPath) };
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public void Dispose()
        {
        }
    }
}
