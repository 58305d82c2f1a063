/*
 * Holds two string constants, skipAngular and aspSkipAngular, for shared use.
 */
namespace Fiddler.WebUi.Constants
{
    internal static class AngularDevelopmentConstants
    {
        public const string SkipAngular = "skipAngular";
        public const string ASPSkipAngular = "aspSkipAngular";
    }
}
