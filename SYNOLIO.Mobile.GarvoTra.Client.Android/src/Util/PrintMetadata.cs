/*
 * Pairs a string key with a tuple of a string and an optional decimal, both fixed at construction.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util;

public class PrintMetadata
{
    public string Key { get; }

    public Tuple<string, decimal?> Metadata { get; }

    public PrintMetadata(string key, Tuple<string, decimal?> metadata)
    {
        Key = key;
        Metadata = metadata;
    }
}
