/*
 * Builds WWW requests that carry an If-None-Match header from a stored version string, reads the
 * ETag back into that string, and polls a request from a coroutine with a time limit. Callers
 * create a request with CachedWWW or Create, yield on Wait, and then pass the finished request to
 * Version so that the next request sends the new tag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetsCore
{
    public static class WWWUtil
    {
        public static WWW CachedWWW(string url, string version, Dictionary<string, string> header = null)
        {
            var headers = new Dictionary<string, string>();
            // A null or empty version sends no If-None-Match header, so the request is
            // unconditional.
            if (!string.IsNullOrEmpty(version))
            {
                headers.Add("If-None-Match", version);
            }

            if (header != null)
            {
                foreach (var keyAndValue in header)
                {
                    // Indexer assignment lets caller headers overwrite If-None-Match, where Add
                    // would throw on the duplicate key.
                    headers[keyAndValue.Key] = keyAndValue.Value;
                }
            }

            WWW www = new WWW(url, null, headers);
            return www;
        }

        public static IEnumerator Wait(WWW www, float time =1, Action error = null, Action startDownload = null)
        {
            bool download = false;
            while (!www.isDone)
            {
                // Gives up only when the time budget is spent and no byte has arrived; once any
                // data has come in, the loop waits until the request is done.
                if (time <= 0 && www.bytesDownloaded == 0)
                {
                    if (error != null)
                    {
                        error();
                    }
                    break;
                }
                time -= Time.deltaTime;

                if (startDownload != null)
                {
                    yield return new WaitForSeconds(0.05f);
                }
                // startDownload fires once, after more than 2048 bytes have arrived; the download
                // flag stops it from firing again.
                if (!download && startDownload != null && www.bytesDownloaded > 2048)
                {
                    download = true;
                    startDownload();
                }

                if (startDownload != null)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                else
                {
                    yield return new WaitForEndOfFrame();
                }

            }
        }

        public static WWW CachedWWW(string url, WWWForm form, string version)
        {
            // Without a version, the form is posted with only its own headers.
            if (string.IsNullOrEmpty(version))
            {
                return new WWW(url, form);
            }
            var headers = new Dictionary<string, string> { { "If-None-Match", version } };

            // Form headers are copied after If-None-Match, so a form header with that name
            // replaces it.
            foreach (var key in form.headers.Keys)
            {
                headers[(string)key] = (string)form.headers[key];
            }

            WWW www = new WWW(url, form.data, headers);
            return www;
        }

        public static WWW Create(string url, WWWForm form, Dictionary<string, string> header)
        {
            // Writes the form headers into the caller's dictionary, which is changed in place.
            foreach (var key in form.headers.Keys)
            {
                header[(string)key] = (string)form.headers[key];
            }

            WWW www = new WWW(url, form.data, header);
            return www;
        }

        public static void Version(WWW www, ref string version)
        {
            // Leaves version unchanged when the response has no ETAG header.
            if (www.responseHeaders.ContainsKey("ETAG"))
            {
                version = www.responseHeaders["ETAG"];
            }
        }
    }
}
