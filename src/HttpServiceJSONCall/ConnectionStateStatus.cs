namespace HttpServiceJSONCall
{
    // OK et Success sont le même statut (les deux noms sont employés)
    public enum ConnectionStateStatus
    {
        OK,
        Success = OK,
        Error
    }
}
