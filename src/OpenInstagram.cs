/*
 * Opens the serialized web address with the platform's default handler when a UI event calls it.
 */
using UnityEngine;

public class OpenInstagram : MonoBehaviour
{
    [SerializeField]
    private string instagramUrl = "https://www.instagram.com/DEIN_USERNAME/"; // Bitte korrekte Instagram-URL einsetzen!

    public void OpenInstagramChannel()
    {
        Application.OpenURL(instagramUrl);
        Debug.Log("Öffne Instagram-Kanal: " + instagramUrl);
    }
}
