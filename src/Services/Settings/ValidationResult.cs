/*
 * Immutable outcome of a settings validation. The constructors are private, so instances only come
 * from Success or Failure. A success leaves Errors null.
 */
using MessagePack;

namespace Fiddler.WebUi.Services.Settings
{
    [MessagePackObject]
    public class ValidationResult
    {
        private ValidationResult()
        {
            IsSuccessful = true;
        }

        private ValidationResult(string[] errors)
        {
            IsSuccessful = false;
            Errors = errors;
        }

        [Key("isSuccessful")]
        public bool IsSuccessful { get; }

        [Key("errors")]
        public string[] Errors { get; }

        public static ValidationResult Success() => new ValidationResult();

        /// <summary>
        /// The array is stored as given and is not checked for being empty.
        /// </summary>
        public static ValidationResult Failure(string[] errors) => new ValidationResult(errors);
    }
}
