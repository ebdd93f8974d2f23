// Un ami d'un réseau social (compte externe)
public class SocialFriend
{
    public string ExternalType;
    public string ExternalID;
}
