using System.Collections.Generic;

namespace Fiddler.WebUi.Models
{
    /// <summary>
    /// Network availability, host name, domain and addresses of this machine, sent on /ws/uiState.
    /// </summary>
    public class NetworkInformation
    {
        public bool isNetworkAvailable;
        public string hostName;
        public string domainName;
        public IEnumerable<string> hostAddresses;

        public NetworkInformation(bool isNetworkAvailable, string hostName, string domainName, IEnumerable<string> hostAddresses)
        {
            this.isNetworkAvailable = isNetworkAvailable;
            this.hostName = hostName;
            this.domainName = domainName;
            this.hostAddresses = hostAddresses;
        }
    }
}
