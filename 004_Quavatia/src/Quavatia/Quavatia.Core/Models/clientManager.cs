/*
 * Tracks BLE clients in two lists, active and inactive, and moves their records between the lists
 * as clients are started, stopped, disabled and restarted. Start aggregates any requested
 * characteristics, initializes the client, and records it as active only if initialization
 * succeeds. Stopping removes the record after StopClient completes. Disabling stops a client whose
 * record allows it and parks the record as inactive, keeping its characteristic IDs so a restart
 * repeats the same aggregation. The bulk methods loop over snapshot copies, because the per-client
 * calls change the lists while the loop runs.
 */
using Quavatia.Models.Devices.BLEClients;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Quavatia.Models
{
    class ClientManager
    {
        /// <summary>
        /// One record per started client: the client, the characteristic IDs it was asked to
        /// aggregate (null when none), and whether disabling may stop it.
        /// </summary>
        public class NetworkClient 
        {
            public BLEClientBase Client { get; set; }

            public IList<Guid> AggregatingCharacteristics { get; set; } //ids of aggregated characteristics

            public bool DisablingEnabled { get; set; }
        }

        /// <summary>
        /// The properties below hand out these same list instances, so callers see every change and
        /// can also modify them.
        /// </summary>
        IList<NetworkClient> _ActiveClients = new List<NetworkClient>();
        IList<NetworkClient> _InactiveClients = new List<NetworkClient>();

        public IList<NetworkClient> ActiveClients { get => _ActiveClients; }

        public IList<NetworkClient> InactiveClients { get => _InactiveClients; }

        /// <summary>
        /// Starts without aggregation.
        /// </summary>
        public async Task<bool> Start(BLEClientBase client, bool disablingEnabled=true) => await Start(client, null, disablingEnabled);

        public async Task<bool> Start(BLEClientBase client, IList<Guid> aggregatedCharacteristics, bool disablingEnabled = true)
        {
            // A client already in the active list is matched with == and reported as started
            // without a second InitClient. Its existing record is left unchanged.
            if (!ActiveClients.Any(netClient => netClient.Client == client))
            {
                // Aggregation is requested before InitClient. If InitClient then returns false, no
                // record is added and false is returned.
                if (aggregatedCharacteristics != null) await client.AggregateCharacteristics(aggregatedCharacteristics);

                if (await client.InitClient())
                {
                    // The record keeps the same characteristic list object that was passed in.
                    _ActiveClients.Add(new NetworkClient
                    {
                        Client = client,
                        AggregatingCharacteristics = aggregatedCharacteristics,
                        DisablingEnabled = disablingEnabled
                    }) ;
                    return true;
                }
                else return false;
            }
            else return true;
        }

        public async Task Stop(BLEClientBase client)
        {
            // A client with no active record is ignored.
            NetworkClient existingClient = ActiveClients.FirstOrDefault(networkClient => networkClient.Client == client);
            if(existingClient!=null && existingClient!=null) await Stop(existingClient);
        }

        public async Task StopAll()
        {
            // The snapshot is needed because Stop removes records from _ActiveClients, and
            // changing a List<T> while foreach walks it throws InvalidOperationException.
            var tempCopy = ActiveClients.ToList();
            foreach (NetworkClient client in tempCopy) await Stop(client);
        }

        public async Task StartNotificationsFromActive()
        {
            var tempCopy = ActiveClients.ToList();
            // Clients are handled one after another; an exception from one ends the loop before
            // the remaining clients are reached.
            foreach (NetworkClient netClient in tempCopy) await netClient.Client.StartNotifications();
        }

        public async Task StopNotificationsFromActive()
        {
            var tempCopy = ActiveClients.ToList();
            foreach (NetworkClient netClient in tempCopy) await netClient.Client.StopNotifications();
        }

        public async Task Disable(BLEClientBase client)
        {
            NetworkClient existingClient = ActiveClients.FirstOrDefault(networkClient => networkClient.Client == client);
            // A client whose record has DisablingEnabled false stays active. Any other active
            // client is stopped and its record moved to the inactive list.
            if (existingClient!=null && existingClient!=null && existingClient.DisablingEnabled)
            {
                await Stop(existingClient);
                _InactiveClients.Add(existingClient);
            }
        }

        public async Task DisableAll(IList<BLEClientBase> excludedClients=null)
        {
            if (excludedClients != null)
            {
                var tempCopy = ActiveClients.ToList();
                foreach (NetworkClient netClient in tempCopy)
                {
                    // Exclusion uses Contains on the client objects; an empty list excludes none,
                    // the same as null.
                    if (!excludedClients.Contains(netClient.Client)) await Disable(netClient);
                }
            }
            else
            {
                var tempCopy = ActiveClients.ToList();
                foreach (NetworkClient netClient in tempCopy) await Disable(netClient);   
            }
        }

        public async Task<bool> RestartDisabled(BLEClientBase client)
        {
            // Searches the inactive list only, so an active or unknown client gives false.
            NetworkClient existingClient = _InactiveClients.FirstOrDefault(networkClient => networkClient.Client == client);
            if (existingClient != null && existingClient!=null)
            {
                // The restart passes disablingEnabled true, so Start creates a new active record.
                // The inactive record is removed only on success, and otherwise stays for a later
                // retry.
                if (await Start(existingClient.Client, existingClient.AggregatingCharacteristics, true))
                {
                    _InactiveClients.Remove(existingClient);
                    return true;
                }
                else return false;
            }
            return false;
        }

        public async Task<bool> RestartAllDisabled(IList<BLEClientBase> excludedClients = null)
        {
            bool restartAllOk = true;
            if (excludedClients != null)
            {
                var tempCopy = InactiveClients.ToList();
                foreach (NetworkClient netClient in tempCopy)
                {
                    // The await sits to the left of &&, so every client is still tried after a
                    // failure. With results true, false, true, the flag goes true, false, false.
                    if (!excludedClients.Contains(netClient.Client)) restartAllOk = await RestartDisabled(netClient) && restartAllOk;
                }
            }
            else
            {
                var tempCopy = InactiveClients.ToList();
                foreach (NetworkClient netClient in tempCopy) restartAllOk = await RestartDisabled(netClient) && restartAllOk;
            }
            return restartAllOk;
        }

        private async Task Stop(NetworkClient netClient)
        {
            // StopClient is awaited before the record is removed, so if it throws, the record
            // stays in the active list.
            await netClient.Client.StopClient();
            _ActiveClients.Remove(netClient);
        }

        private async Task Disable(NetworkClient netClient)
        {
            // Checks membership and the flag again, because the bulk loops pass records taken from
            // a snapshot.
            if (ActiveClients.Contains(netClient) && netClient.DisablingEnabled)
            {
                await Stop(netClient);
                _InactiveClients.Add(netClient);
            }
        }

        private async Task<bool> RestartDisabled(NetworkClient netClient)
        {
            if (_InactiveClients.Contains(netClient))
            {
                // Same restart as the public overload, but found by record instead of by client.
                if (await Start(netClient.Client, netClient.AggregatingCharacteristics, true))
                {
                    _InactiveClients.Remove(netClient);
                    return true;
                }
                else return false;               
            }
            else return false;
        }
    }
}
