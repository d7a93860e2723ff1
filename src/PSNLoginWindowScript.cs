/*
 * When clicked, starts a server login with no callback afterwards.
 */
using UnityEngine;

public class PSNLoginWindowScript : MonoBehaviour
{
    void OnClick()
    {
        ServerConnection.Login();
    }
}
