/// <summary>
/// Keys for database info entries; key_Version, valued zero, is the only key.
/// </summary>
public enum MCDBInfoKey
{
    key_Version = 0,
}
