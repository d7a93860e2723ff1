using UnityEngine;

/// <summary>
/// Callback signature for server commands; it takes no arguments and returns nothing.
/// </summary>
public delegate void ServerCommandDelegate();

/// <summary>
/// Signs in to the game's server and keeps the session it hands out.
/// </summary>
public static class ServerConnection
{
    /// <summary>
    /// The game server's address; tests and runs point it at this machine.
    /// </summary>
    public static string serverAddress = "http://localhost:8080/";

    /// <summary>
    /// The server's answer to the last sign-in that succeeded.
    /// </summary>
    public static string session = null;

    /// <summary>
    /// POSTs to the server's login; on success keeps the answer as the session and calls onLoggedIn.
    /// On failure HTTP logs the error and the session stays as it was.
    /// </summary>
    public static void Login(ServerCommandDelegate onLoggedIn = null)
    {
        HTTP.POST(serverAddress + "login", successCallback: (www, userData) =>
        {
            session = www.text;
            Debug.Log("Session: " + session);
            if (onLoggedIn != null)
            {
                onLoggedIn();
            }
        });
    }
}
