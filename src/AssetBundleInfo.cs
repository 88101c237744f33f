/// <summary>
/// アセットバンドルの名前とサイズ
/// </summary>
public class AssetBundleInfo
{
    public string name;
    /// <summary>
    /// Left at 0 by the constructor; GettingBytes fills it from Content-Length.
    /// </summary>
    public ulong size;

    public AssetBundleInfo(string name)
    {
        this.name = name;
    }
}
