/*
 * Runs HTTP requests as Unity coroutines on one registered component, so that static callers need
 * no object of their own. A component stores itself in a static field when it is enabled. GET,
 * POST and POST_RAW each start a coroutine on it that builds a WWW request and yields until the
 * request finishes. If the request's error is non-null, the coroutine logs it and calls
 * errorCallback; otherwise it calls successCallback. Either callback gets the same WWW and the
 * caller's userData. While the static field is null, a request fails before it starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum HTTPMethod
{
    GET,
    POST
};

public delegate void OnHTTPSuccessDelegate(WWW target, object userData = null);
public delegate void OnHTTPErrorDelegate(WWW target, object userData = null);

internal class HTTP : MonoBehaviour
{
    /// <summary>
    /// Every static request runs its coroutine on this object. The first component to be enabled
    /// sets it, and only that same component clears it, in OnDisable.
    /// </summary>
    protected static HTTP instance = null;

    void OnEnable()
    {
        // A second component that is enabled while one is already registered only logs an error;
        // the first one goes on serving all requests.
        if (instance)
        {
            Debug.LogError("Only one instance of HTTP is allowed");
        }
        else
        {
            instance = this;
        }
    }

    protected static IEnumerator _get(string url, OnHTTPSuccessDelegate successCallback = null, OnHTTPErrorDelegate errorCallback = null, object userData = null)
    {
        WWW www = new WWW(url);
        // Yielding the WWW suspends the coroutine until the download completes, so the error check
        // below sees the final result.
        yield return www;

        // Only the error field picks the branch, and both callbacks are optional, so a request
        // with neither just logs failures.
        if (www.error != null)
        {
            Debug.LogError("WWW Error: " + www.error);
            if (errorCallback != null)
            {
                errorCallback(www, userData);
            }
        }
        else
        {
            if (successCallback != null)
            {
                successCallback(www, userData);
            }
        }
    }

    /// <summary>
    /// Calling before OnEnable has run, or after OnDisable, leaves instance null and throws.
    /// </summary>
    public static void GET(string url, OnHTTPSuccessDelegate successCallback = null, OnHTTPErrorDelegate errorCallback = null, object userData = null)
    {
        // Returns at once; the callbacks run later from the coroutine, in Unity's update loop.
        instance.StartCoroutine(_get(url, successCallback, errorCallback, userData));
    }

    protected static IEnumerator _post(string url, Dictionary<string, string> textFields = null,
                        Dictionary<string, byte[]> binaryFields = null,
                        OnHTTPSuccessDelegate successCallback = null, OnHTTPErrorDelegate errorCallback = null, object userData = null, Hashtable headers = null)
    {
        // Create some post form
        var form = new WWWForm();
        // A null dictionary adds no fields; text and binary fields go into the same form.
        if (textFields != null)
        {
            foreach (KeyValuePair<string, string> post_arg in textFields)
            {
                form.AddField(post_arg.Key, post_arg.Value);
            }
        }
        if (binaryFields != null)
        {
            foreach (KeyValuePair<string, byte[]> post_arg in binaryFields)
            {
                form.AddBinaryData(post_arg.Key, post_arg.Value);
            }
        }

        // Merging into a clone leaves the form's own header table unchanged while the caller's
        // entries are added.
        Hashtable completeHeaders = form.headers.Clone() as Hashtable;
        if (headers != null)
        {
            foreach (DictionaryEntry entry in headers)
            {
                // Caller headers win. A key the form already set, such as Content-Type, is
                // overwritten, because Hashtable.Add would throw on that duplicate key.
                if (completeHeaders.ContainsKey(entry.Key))
                {
                    completeHeaders[entry.Key] = entry.Value;
                }
                else
                {
                    completeHeaders.Add(entry.Key, entry.Value);
                }
            }
        }

        WWW www = new WWW(url, form.data, completeHeaders);
        yield return www;

        if (www.error != null)
        {
            Debug.LogError("WWW Error: " + www.error);
            if (errorCallback != null)
            {
                errorCallback(www, userData);
            }
        }
        else
        {
            if (successCallback != null)
            {
                successCallback(www, userData);
            }
        }
    }

    protected static IEnumerator _post_raw(string url, byte[] data = null,
                        OnHTTPSuccessDelegate successCallback = null, OnHTTPErrorDelegate errorCallback = null, object userData = null, Hashtable headers = null)
    {
        // Unlike _post, this passes the bytes and headers through as given, with no form encoding
        // and no merged form headers.
        WWW www = new WWW(url, data, headers);
        yield return www;

        if (www.error != null)
        {
            Debug.LogError("WWW Error: " + www.error);
            if (errorCallback != null)
            {
                errorCallback(www, userData);
            }
        }
        else
        {
            if (successCallback != null)
            {
                successCallback(www, userData);
            }
        }
    }
    /// <summary>
    /// Both field dictionaries may be null, which sends an empty form.
    /// </summary>
    public static void POST(string url, Dictionary<string, string> textFields = null,
                                        Dictionary<string, byte[]> binaryFields = null,
                                        OnHTTPSuccessDelegate successCallback = null, OnHTTPErrorDelegate errorCallback = null, object userData = null, Hashtable headers = null)
    {
        instance.StartCoroutine(_post(url, textFields, binaryFields, successCallback, errorCallback, userData, headers));
    }

    public static void POST_RAW(string url, byte[] data = null,
                                        OnHTTPSuccessDelegate successCallback = null, OnHTTPErrorDelegate errorCallback = null, object userData = null, Hashtable headers = null)
    {
        // Like GET, this needs a registered instance and returns before the request completes.
        instance.StartCoroutine(_post_raw(url, data, successCallback, errorCallback, userData, headers));
    }

    /// <summary>
    /// Clearing here stops later calls from starting coroutines on a disabled object, but they then
    /// fail on the null instance until it is enabled again; a duplicate leaves it set.
    /// </summary>
    public void OnDisable()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
};
