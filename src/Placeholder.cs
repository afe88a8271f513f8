/// <summary>
/// Name-value pair that Localisation replaces inside a localised text.
/// </summary>
public struct Placeholder
{
    public string Name;
    public string Value;
}
