using System.Collections.Generic;
using UnityEngine;

// Popup des nouvelles : garde celles reçues à la connexion
public class NewsPopup : MonoBehaviour
{
    private static readonly List<Newsinformations> s_news = new List<Newsinformations>();

    public static void SetNews(Newsinformations news)
    {
        s_news.Add(news);
    }
}
