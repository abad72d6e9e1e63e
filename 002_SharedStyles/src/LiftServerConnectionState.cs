using System.Windows.Media;

namespace SharedStyles
{
    public class LiftServerConnectionState
    {
        /// <summary>
        /// Unknown states fall back to the same colour as NotConnectedToServer, so any new enum value shows
        /// as disconnected until it is mapped.
        /// </summary>
        public static Color GetStateColor(LiftConnectedState state)
        {
            switch (state)
            {
                // All colours are fully opaque (alpha 255).
                case LiftConnectedState.NotConnectedToServer: return Color.FromArgb(255, 255, 19, 0);
                case LiftConnectedState.ConnectedToServer: return Color.FromArgb(255, 0, 199, 255);
                case LiftConnectedState.ConnectedToClient: return Color.FromArgb(255, 72, 221, 0);
                default: return Color.FromArgb(255, 255, 19, 0);
            }
        }
    }
}
