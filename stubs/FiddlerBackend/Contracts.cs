// Stand-in for the outside cloud client: the user data types it hands to the program.

namespace FiddlerBackend.Contracts
{
    public class BaseUserDTO
    {
        public string Email { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }
    }

    public class UserAccountDTO : BaseUserDTO
    {
    }
}
