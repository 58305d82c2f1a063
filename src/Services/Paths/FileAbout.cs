/*
 * Files accepted by IPathsService.GetPathTo and IFileStorage, each carrying its file name in an
 * EnumMember attribute.
 */
using System.Runtime.Serialization;

namespace Fiddler.WebUi.Services.Paths
{
    public enum FileAbout
    {
        [EnumMember(Value = "Versions.json")]
        Versions,

        [EnumMember(Value = "AppSettings.json")]
        AppSettings,

        [EnumMember(Value = "FiddlerRoot.cer")]
        RootCertificate,

        /// <summary>
        /// Its file name differs from RootCertificate's only by the "DO_NOT_TRUST_" prefix.
        /// </summary>
        [EnumMember(Value = "DO_NOT_TRUST_FiddlerRoot.cer")]
        ExportedRootCertificate,

        [EnumMember(Value = "AutoResponder.csv")]
        AutoResponderDefaultRules,

        [EnumMember(Value = "GridFilters.json")]
        GridFilters,

        [EnumMember(Value = "AdvancedFilters.json")]
        AdvancedFilters,

        [EnumMember(Value = "DataProcessing.json")]
        DataProcessing,
    }
}
