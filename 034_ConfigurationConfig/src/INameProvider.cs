/// <summary>
/// Provides a name, such as the location of a help file.
/// </summary>
public interface INameProvider
{
    string GetName();
}
