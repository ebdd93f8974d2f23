using UnityEngine;

// Popup affiché au démarrage quand le serveur est en maintenance
public class ServerMaintenance : MonoBehaviour
{
    public UILabel Message;

    public void Init(string message)
    {
        Message.text = message;
    }
}
