/*
 * Holds a shared user list and raises OnStateChange whenever SetValue replaces it, so subscribers
 * can react.
 */
using Telnorex.CoffreFort.Portail.Model;

namespace Telnorex.CoffreFort.PortailWeb.StateContainer
{
    public class UsersStateContainerService
    {
        /// <summary>
        /// Assigning this property directly raises no event; only SetValue notifies subscribers.
        /// </summary>
        public List<UserModel> ListUsers { get; set; }

        public event Action OnStateChange;

        public void SetValue(List<UserModel> value)
        {
            this.ListUsers = value;
            NotifyStateChanged();
        }

        /// <summary>
        /// With no subscribers the event is null, and the null-conditional call then does nothing.
        /// </summary>
        private void NotifyStateChanged() => OnStateChange?.Invoke();
    }
}
