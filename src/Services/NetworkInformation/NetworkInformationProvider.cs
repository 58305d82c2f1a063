/*
 * Reads the machine's network state through the .NET network APIs and packs it into the network
 * information model. GetNetworkInfo checks availability first and queries host name, domain and
 * addresses only when a network is up. The other public methods are the single queries it uses,
 * and callers can also use them on their own.
 */
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace Fiddler.WebUi.Services.NetworkInformation
{
    using NetworkInformationModel = Fiddler.WebUi.Models.NetworkInformation;

    internal class NetworkInformationProvider
    {
        const string NoDomainName = "(none)";

        public NetworkInformationModel GetNetworkInfo()
        {
            var isNetworkAvailable = GetNetworkAvailability();
            // Offline, host name, domain and addresses stay null, so a null host name marks a
            // snapshot taken without a network.
            if (!isNetworkAvailable)
            {
                return new NetworkInformationModel(isNetworkAvailable, null, null, null);
            }

            var hostName = GetHostName();
            var domainName = GetDomainName();
            var hostAddresses = GetLocalMachineIPAddresses();

            return new NetworkInformationModel(isNetworkAvailable, hostName, domainName, hostAddresses);
        }

        public bool GetNetworkAvailability()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        public string GetHostName()
        {
            return Dns.GetHostName();
        }

        public string GetDomainName()
        {
            var ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            if (ipGlobalProperties.DomainName == NoDomainName)
            {
                return string.Empty;
            }
            else
            {
                return ipGlobalProperties.DomainName;
            }
        }

        public System.Collections.Generic.IEnumerable<string> GetLocalMachineIPAddresses()
        {
            NetworkInterface[] availableNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            // The interface list is read at call time, but the loopback filter and address lookup
            // run lazily whenever the result is enumerated. Every unicast address of each
            // remaining interface, IPv4 or IPv6, comes out as text.
            return availableNetworkInterfaces
                .Where(i => i.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(i => i.GetIPProperties().UnicastAddresses)
                .Select(x => x.Address.ToString());
        }
    }
}
