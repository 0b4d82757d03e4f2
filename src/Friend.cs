/// <summary>
/// Pairs a friend's display name with their identifier string.
/// </summary>
public class Friend
{
    public string name;
    public string id;
}
