/*
 * Internal contract for resolving directory paths as strings. Properties give fixed shared
 * folders, while most methods take a standard name and return that standard's folder for
 * calibrations, data, settings, patterns, images, examples and similar content.
 * GetStandardNameFromCalibrationPath works the other way, turning a path back into a standard
 * name.
 */
namespace TelbeRen.ValiFrame.Base
{
    internal interface IDirectories
    {
        string ProductRoot { get; }
        string EnvironmentalControl { get; }
        string Exception { get; }
        string Licensing { get; }
        string ResultsExcel { get; }
        string ResultsHtml { get; }
        string Calibrations();
        string Calibrations(string standardName);
        string CalibrationsOffline(string standardName);
        string Data(string standardName);
        string History();
        string History(string standardName);
        string Images(string standardName);
        string ImagesCommon();
        string Pattern(string standardName);
        string ProgramFilesDefault(string standardName);
        string Settings(string standardName);
        string SParameter(string standardName);
        string SettingsCommon();
        string GetStandardNameFromCalibrationPath(string path);
        string Examples(string standardName);
    }
}
