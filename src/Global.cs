// Written for the missing project class Global, from its caller src/GameLib/BuildConfiguration.cs.
public static class Global
{
    /// <summary>
    /// Crowding of a game server, from few to many players. The value is an index into the status
    /// sprites of the server list (IntroGameServer, ItemServerModule), whose last sprite is kept for
    /// closed servers.
    /// </summary>
    public enum OccupancyDegree
    {
        CONNECTION,
        SMOOTH,
        CONGESTED,
        LOTS_OF,
    }
}
