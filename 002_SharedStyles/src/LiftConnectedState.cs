/*
 * Names three connection states: none, connected to a server, or to a client.
 */
namespace SharedStyles
{
    public enum LiftConnectedState
    {
        NotConnectedToServer,
        ConnectedToServer,
        ConnectedToClient,
    }
}
