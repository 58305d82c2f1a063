/*
 * Keeps one process-wide copy of the network information and keeps it current by listening to the
 * system's network change events. The single instance is built on first use of Instance. Its
 * constructor takes a snapshot through the provider before subscribing, so updates always apply to
 * an existing snapshot. Availability changes set the flag and raise NetworkAvailabilityUpdate;
 * address changes replace the address list and raise HostAddressesUpdate.
 */
using NetworkInformationModel = Fiddler.WebUi.Models.NetworkInformation;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Fiddler.WebUi.Services.NetworkInformation
{
    public class NetworkInformationService
    {
        public static NetworkInformationService Instance { get; } = new NetworkInformationService();

        NetworkInformationProvider networkInformationProvider;
        NetworkInformationModel currentNetworkInformation;

        public event EventHandler<bool> NetworkAvailabilityUpdate;
        public event EventHandler<IEnumerable<string>> HostAddressesUpdate;

        private NetworkInformationService()
        {
            networkInformationProvider = new NetworkInformationProvider();
            // Taken at construction; later only availability and addresses change. Host and domain
            // keep their first values, unless the network was unavailable then.
            currentNetworkInformation = networkInformationProvider.GetNetworkInfo();

            NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
            NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
        }

        public NetworkInformationModel GetNetworkInformation()
        {
            return currentNetworkInformation;
        }

        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            UpdateNetworkAvailability(e.IsAvailable);
        }

        private void OnNetworkAddressChanged(object sender, EventArgs e)
        {
            UpdateHostIPAddressCollection();
        }

        private void UpdateNetworkAvailability(bool isNetworkAvailable)
        {
            // A null host name means the snapshot was taken offline. On a change to available, the
            // whole snapshot is fetched again to fill in host, domain and addresses.
            if (isNetworkAvailable && currentNetworkInformation.hostName == null)
            {
                currentNetworkInformation = networkInformationProvider.GetNetworkInfo();
            }
            currentNetworkInformation.isNetworkAvailable = isNetworkAvailable;
            this.NetworkAvailabilityUpdate?.Invoke(this, currentNetworkInformation.isNetworkAvailable);
        }

        private void UpdateHostIPAddressCollection()
        {
            // The stored list is the provider's lazy query, so a subscriber that enumerates it
            // reads the interfaces as they are at that moment.
            currentNetworkInformation.hostAddresses = networkInformationProvider.GetLocalMachineIPAddresses();
            this.HostAddressesUpdate?.Invoke(this, currentNetworkInformation.hostAddresses);
        }
    }
}
