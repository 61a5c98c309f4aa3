/// <summary>
/// A door of a car, as CarEngine sees it.
/// </summary>
public interface IDoor
{
    /// <summary>
    /// true - open.
    /// </summary>
    bool GetDoorState();

    /// <summary>
    /// true if the door affects the engine: the engine runs only while every such door is closed.
    /// </summary>
    bool GetAffectsEngine();
}
