/*
 * Gets the signed-in user from the sign-in client, records that user in the store, and then
 * switches the user-specific folder to one derived from the user's email.
 */
using System.Threading.Tasks;
using Fiddler.WebUi.Models.Users;
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Store;
using Fiddler.WebUi.Store.Actions;
using FiddlerBackendSDK.Users;

namespace Fiddler.WebUi.Services.Users
{
    /// <summary>
    /// Signs the user in and points the per-user paths at that user's folder.
    /// </summary>
    public class UsersService
    {
        private readonly FiddlerStore store;
        private readonly IPathsService pathsService;
        private readonly SignInClient signInClient = new SignInClient();

        public UsersService(FiddlerStore store, IPathsService pathsService)
        {
            this.store = store;
            this.pathsService = pathsService;
        }

        public async Task<UserProfile> SignInAsync()
        {
            var user = new UserProfile(await this.signInClient.GetSignedInUserAsync());
            this.store.Dispatch(new SetUserStateAction(user));
            // The folder switch comes after the dispatch. From then on, anything that reads
            // user-specific paths uses the folder whose name Utils.Sha256 gives for this email.
            this.pathsService.SetUserSpecificDirName(Utils.Sha256(user.Email));
            return user;
        }
    }
}
