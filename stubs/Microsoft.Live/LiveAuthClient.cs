// Stand-in for the Live SDK's sign-in (LiveAuthClient and its types): no account service is asked.
// The login address is the desktop redirect itself, carrying a code that this client issued; the
// code gives a session and a new refresh token to the token handler, and InitializeAsync is
// connected whenever the handler has a refresh token. Not the real SDK.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Live
{
    public enum LiveConnectSessionStatus
    {
        Unknown,
        Connected
    }

    public class LiveConnectSession
    {
    }

    public class RefreshTokenInfo
    {
        public string RefreshToken { get; private set; }

        public RefreshTokenInfo(string refreshToken)
        {
            RefreshToken = refreshToken;
        }
    }

    public interface IRefreshTokenHandler
    {
        Task<RefreshTokenInfo> RetrieveRefreshTokenAsync();
        Task SaveRefreshTokenAsync(RefreshTokenInfo tokenInfo);
    }

    public class LiveLoginResult
    {
        public LiveConnectSessionStatus Status { get; private set; }
        public LiveConnectSession Session { get; private set; }

        internal LiveLoginResult(LiveConnectSessionStatus status, LiveConnectSession session)
        {
            Status = status;
            Session = session;
        }
    }

    public class LiveAuthClient
    {
        const string DesktopRedirect = "https://login.live.com/oauth20_desktop.srf";

        readonly IRefreshTokenHandler handler;
        readonly HashSet<string> issuedCodes = new HashSet<string>();

        public LiveAuthClient(string clientId, IRefreshTokenHandler handler)
        {
            this.handler = handler;
        }

        public string GetLoginUrl(IEnumerable<string> scopes)
        {
            string code = Guid.NewGuid().ToString("N");
            issuedCodes.Add(code);
            return DesktopRedirect + "?code=" + code;
        }

        public async Task<LiveLoginResult> InitializeAsync()
        {
            RefreshTokenInfo token = await handler.RetrieveRefreshTokenAsync();
            if (token == null || string.IsNullOrEmpty(token.RefreshToken))
            {
                return new LiveLoginResult(LiveConnectSessionStatus.Unknown, null);
            }
            return new LiveLoginResult(LiveConnectSessionStatus.Connected, new LiveConnectSession());
        }

        public async Task<LiveConnectSession> ExchangeAuthCodeAsync(string authorizationCode)
        {
            if (!issuedCodes.Remove(authorizationCode))
            {
                throw new InvalidOperationException("The authorization code was not issued by this client.");
            }
            await handler.SaveRefreshTokenAsync(new RefreshTokenInfo(Guid.NewGuid().ToString("N")));
            return new LiveConnectSession();
        }
    }
}
