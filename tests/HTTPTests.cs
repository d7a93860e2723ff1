/*
 * Exercises HTTP's GET, POST and POST_RAW and the sign-in click against a local HttpListener whose
 * background loop stores the last request and its body in fields the tests then assert on. Each
 * test sets status and answer before a call, and the assertions read request and body right after
 * the call returns, so they assume the request has completed by then. The constructor sends
 * OnEnable before every test, and Dispose disables HTTP and closes the listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives HTTP and the sign-in against a listener on a free localhost port that records the last
/// request and answers with the status the test sets; one class, because HTTP.instance is static.
/// </summary>
public class HTTPTests : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly HTTP http = new HTTP();
    readonly string url;
    HttpListenerRequest request;
    string body;
    int status = 200;
    string answer = "ok";

    public HTTPTests()
    {
        // Port 0 lets the OS pick a free port; the probe is stopped again so HttpListener can bind
        // that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        listener.Prefixes.Add(url);
        listener.Start();
        Task.Run(() =>
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                request = context.Request;
                body = new StreamReader(request.InputStream, Encoding.Latin1).ReadToEnd();
                // status and answer are read for each request, so a test can change them between
                // calls.
                context.Response.StatusCode = status;
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        });
        http.SendMessage("OnEnable");
    }

    public void Dispose()
    {
        http.OnDisable();
        listener.Close();
    }

    [Fact]
    public void GetHandsTheBodyToSuccessAndAnErrorStatusToError()
    {
        answer = "hello";
        object got = null;
        // The trailing 7 is userData and reaches the success callback, so "hello" plus 7 gives
        // "hello7".
        HTTP.GET(url, (www, userData) => got = www.text + userData, (www, userData) => Assert.Fail(www.error), 7);
        Assert.Equal("hello7", got);

        status = 404;
        HTTP.GET(url, (www, userData) => Assert.Fail("success on 404"), (www, userData) => got = www.error);
        // On a 404 the error is the numeric code and the reason phrase joined by a space.
        Assert.Equal("404 Not Found", got);
    }

    [Fact]
    public void PostSendsTheFieldsAndMergesCallerHeaders()
    {
        HTTP.POST(url, new Dictionary<string, string> { { "name", "alice" } },
            new Dictionary<string, byte[]> { { "avatar", new byte[] { 1, 2, 3 } } },
            headers: new Hashtable { { "Content-Type", "multipart/form-data; boundary=x" }, { "X-Game", "1" } });
        Assert.Equal("POST", request.HttpMethod);
        Assert.Contains("name=name\r\n\r\nalice\r\n", body);
        Assert.Contains("name=avatar\r\n\r\n\u0001\u0002\u0003\r\n", body);
        // The caller's Content-Type with boundary x is what arrives, not the form's generated one.
        Assert.Equal("multipart/form-data; boundary=x", request.ContentType);
        Assert.Equal("1", request.Headers["X-Game"]);
    }

    [Fact]
    public void PostRawSendsTheBytesWithTheCallersContentType()
    {
        HTTP.POST_RAW(url, Encoding.UTF8.GetBytes("{\"a\":1}"), headers: new Hashtable { { "Content-Type", "application/json" } });
        Assert.Equal("{\"a\":1}", body);
        Assert.Equal("application/json", request.ContentType);
    }

    [Fact]
    public void GetThrowsAfterOnDisable()
    {
        // OnDisable on another instance leaves GET working; only disabling the enabled instance
        // makes it throw until OnEnable runs again.
        new HTTP().OnDisable();
        HTTP.GET(url);
        http.OnDisable();
        Assert.Throws<NullReferenceException>(() => HTTP.GET(url));
        http.SendMessage("OnEnable");
        HTTP.GET(url);
    }

    [Fact]
    public void ClickSignsInAndOnlyASuccessKeepsTheSession()
    {
        ServerConnection.serverAddress = url;
        answer = "session-1";
        new PSNLoginWindowScript().SendMessage("OnClick");
        Assert.Equal("POST /login", request.HttpMethod + " " + request.Url.AbsolutePath);
        Assert.Equal("session-1", ServerConnection.session);

        int calls = 0;
        answer = "session-2";
        ServerConnection.Login(() => calls++);
        Assert.Equal(1, calls);
        // A 403 must neither call the callback nor replace session-2.
        status = 403;
        ServerConnection.Login(() => calls++);
        Assert.Equal(1, calls);
        Assert.Equal("session-2", ServerConnection.session);
    }
}
