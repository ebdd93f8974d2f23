/// <summary>
/// Three settable flags on a script's owner: Enabled, Paused and Resume.
/// </summary>
public interface IScriptOwner
{
    bool Enabled { get; set; }
    bool Paused { get; set; }
    bool Resume { get; set; }
}
