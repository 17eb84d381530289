/// <summary>
/// Lets an implementer expose and replace its audio group identifier as a string.
/// </summary>
public interface IAudioGroupID
{
    string GetAudioGroupID();
    void SetAudioGroupID(string id);
}
