/*
 * Directories that IPathsService.GetPathTo resolves, each carrying a folder name in its EnumMember
 * attribute. The names vary in style: ".fiddler" has a leading dot, "Desktop" is capitalized,
 * "userSpecific" is camelCase, and the rest are kebab-case.
 */
using System.Runtime.Serialization;

namespace Fiddler.WebUi.Services.Paths
{
    public enum Directory
    {
        [EnumMember(Value = ".fiddler")]
        DotFiddler,

        [EnumMember(Value = "settings")]
        Settings,

        [EnumMember(Value = "certificates")]
        Certificates,

        [EnumMember(Value = "Desktop")]
        Desktop,

        [EnumMember(Value = "auto-responder")]
        AutoResponder,

        [EnumMember(Value = "filters")]
        Filters,

        [EnumMember(Value = "snapshots")]
        Snapshots,

        [EnumMember(Value = "userSpecific")]
        UserSpecific,

        [EnumMember(Value = "backend-cache")]
        BackendCache,

        [EnumMember(Value = "composer-collections")]
        ComposerCollections,
    }
}
