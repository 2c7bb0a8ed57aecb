namespace Fenberia.Data.Enums
{
    /// <summary>
    /// The updater's failures; each number picks the string NCUpdater{n}.
    /// </summary>
    public enum NCUpdaterError
    {
        DownloadFailed = 1,
        FileWriteFailed,
        InvalidFileInfoMap,
        InvalidFileHash,
    }
}
