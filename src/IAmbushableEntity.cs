/// <summary>
/// Marks an entity whose ambushed state can be both read and set.
/// </summary>
public interface IAmbushableEntity
{
    bool IsAmbushed { get; set; }
}
