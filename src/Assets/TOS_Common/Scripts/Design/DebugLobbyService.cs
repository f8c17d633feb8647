/*
 * Lobby service subclass that only forwards its network service to LobbyService.
 */
using UnityEngine;

public class DebugLobbyService : LobbyService {
    public DebugLobbyService(INetworkService networkService) : base(networkService)
    {}
}
