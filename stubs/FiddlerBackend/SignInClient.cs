// Stand-in for the outside cloud client's sign-in: the signed-in user is this machine's account.

using System;
using System.Threading.Tasks;
using FiddlerBackend.Contracts;

namespace FiddlerBackendSDK.Users
{
    public class SignInClient
    {
        /// <summary>
        /// The current operating system user: user name and name as the system gives them, e-mail
        /// "&lt;lower-case user name&gt;@localhost".
        /// </summary>
        public Task<BaseUserDTO> GetSignedInUserAsync()
        {
            string userName = Environment.UserName;
            var user = new BaseUserDTO
            {
                Username = userName,
                Name = userName,
                Email = $"{userName.ToLowerInvariant()}@localhost"
            };

            return Task.FromResult(user);
        }
    }
}
