// Stand-in for Unity Gaming Services (Unity.Services.Core, .Core.Environments, .Authentication,
// .Friends): plain sign-in services on this machine. Every task is already completed.
using System;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public class InitializationOptions
    {
    }

    public static class UnityServices
    {
        public static Task InitializeAsync(InitializationOptions options = null)
        {
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Core.Environments
{
    public static class EnvironmentsOptionsExtensions
    {
        // One set of stand-in services serves every environment: nothing to keep.
        public static InitializationOptions SetEnvironmentName(this InitializationOptions options, string environmentName)
        {
            return options;
        }
    }
}

namespace Unity.Services.Authentication
{
    // Signing in anonymously makes a player id (once per process, as the session token keeps it)
    // and raises SignedIn.
    public sealed class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new AuthenticationService();

        public event Action SignedIn;

        public string PlayerId { get; private set; }

        public Task SignInAnonymouslyAsync()
        {
            PlayerId = PlayerId ?? Guid.NewGuid().ToString("N").Substring(0, 28);
            SignedIn?.Invoke();
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Friends
{
    public sealed class FriendsService
    {
        public static FriendsService Instance { get; } = new FriendsService();

        public Task InitializeAsync()
        {
            return Task.CompletedTask;
        }
    }
}
