namespace UnityGame.App.Network
{
    /// <summary>
    /// Events of the lobby: sent between clients as RPCs (Fadeout, Ready, Start) and raised to the
    /// Lobby scene (also Leave and Error).
    /// </summary>
    public enum LobbyEvent
    {
        Leave,      // the player left with the Leave button
        Fadeout,    // the match is starting: every client fades out
        Ready,      // a client finished fading out (carries its ID)
        Start,      // everyone is ready: the master loads Game
        Error,      // Start did not arrive in time: disconnected
    }
}
