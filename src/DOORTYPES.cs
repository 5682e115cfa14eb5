/// <summary>
/// Kind of a door; no value is read yet.
/// </summary>
public enum DOORTYPES
{
    NORMAL
}
