namespace HttpServiceJSONCall
{
    public class ConnectionState
    {
        public static class StatusCode
        {
            public const ConnectionStateStatus Success = ConnectionStateStatus.Success;
        }

        public ConnectionStateStatus Status;

        // Mis par le handler quand il gère lui-même l'échec : pas de popup pour relancer l'appel
        public bool CancelRetry;
    }
}
