/*
 * Field-only attribute that records an asset path, an optional child path and a load-async flag.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class DynamicAsset : Attribute
{
    public string assetPath;
    public string childPath;
    public bool loadAsync;

    public DynamicAsset(string AssetPath, string ChildPath = "")
    {
        assetPath = AssetPath;
        childPath = ChildPath;
        // The constructor always leaves this false; as a public field it can still be set by a
        // named attribute argument.
        loadAsync = false;
    }
}
