// Une nouvelle envoyée par le serveur (last_news)
public class Newsinformations
{
    public string Title;
    public string Content;
}
