namespace AssetBundleSystem
{
    public enum AssetBundleUnloadMode
    {
        // Frees a bundle as soon as its objects are loaded.
        Early,
        // Keeps a bundle until nothing uses it.
        Late,
    }
}
