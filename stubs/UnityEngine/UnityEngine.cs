// Stand-in for the Unity engine, which can't be had here: only the members that src/ calls.
using System;
using System.Collections;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine
{
    public class Coroutine
    {
    }

    public class MonoBehaviour
    {
        /// <summary>
        /// Runs the routine to its end; each yielded WWW is complete by then.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
            }
            return new Coroutine();
        }

        /// <summary>
        /// Calls the method of that name, private ones too, as the engine delivers OnEnable and OnClick.
        /// </summary>
        public void SendMessage(string methodName)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
        }

        public static implicit operator bool(MonoBehaviour behaviour)
        {
            return behaviour != null;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    /// <summary>
    /// A request done at construction: a GET without postData, else a POST of it with the headers.
    /// </summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();

        public string error { get; private set; }
        public string text { get; private set; }

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData, Hashtable headers)
        {
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
            }
            if (headers != null)
            {
                foreach (DictionaryEntry header in headers)
                {
                    if (!request.Headers.TryAddWithoutValidation((string)header.Key, (string)header.Value) && request.Content != null)
                    {
                        request.Content.Headers.TryAddWithoutValidation((string)header.Key, (string)header.Value);
                    }
                }
            }
            try
            {
                HttpResponseMessage response = client.Send(request);
                text = response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (HttpRequestException e)
            {
                error = e.Message;
            }
        }
    }

    public class WWWForm
    {
        readonly MultipartFormDataContent content = new MultipartFormDataContent();

        public void AddField(string fieldName, string value)
        {
            content.Add(new StringContent(value), fieldName);
        }

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            content.Add(new ByteArrayContent(contents), fieldName);
        }

        public Hashtable headers
        {
            get { return new Hashtable { { "Content-Type", content.Headers.ContentType.ToString() } }; }
        }

        public byte[] data
        {
            get { return content.ReadAsByteArrayAsync().Result; }
        }
    }
}
