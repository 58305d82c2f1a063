/*
 * External resources that IPathsService.GetPathTo resolves; documentation is the only member.
 */
using System.Runtime.Serialization;

namespace Fiddler.WebUi.Services.Paths
{
    public enum ExternalResource
    {
        [EnumMember(Value = "documentation")]
        Documentation,
    }
}
