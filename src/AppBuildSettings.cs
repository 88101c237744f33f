/// <summary>
/// ビルド設定
/// </summary>
public static class AppBuildSettings
{
    /// <summary>
    /// タイトル一覧 (スプライトやURLの添字に使うため順番を変えないこと)
    /// </summary>
    public enum AppTitleList
    {
        SagiriCasual,
        SagiriSwim,
        ElfSwim
    }

    /// <summary>
    /// ビルド対象のタイトル
    /// </summary>
    public static AppTitleList ActiveTitle = AppTitleList.SagiriCasual;
}
