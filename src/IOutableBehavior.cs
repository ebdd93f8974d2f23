/// <summary>
/// Exposes one readable and writable string guid naming a destination node.
/// </summary>
public interface IOutableBehavior
{
    string NodeDestinationGuid { get; set; }
}
