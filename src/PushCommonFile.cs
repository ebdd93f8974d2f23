// Jeton des notifications push, reçu du plug-in de push quand il y en a un
public static class PushCommonFile
{
    public static string PushToken;
}
