/// <summary>
/// Holds metadata associated with a localization entry.
/// </summary>
[System.Serializable]
public sealed class LocalizationMetadata
{
}
