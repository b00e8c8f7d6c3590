using Sitecore.MobileSDK.API;
using System.Threading.Tasks;

namespace RalroRex.Services.Sitecore.Login
{
    public class LoginSitecore
    {
        /// <summary>
        /// Signs in with the app's guest account.
        /// </summary>
        public Task<bool> DoLoginAnonymous()
        {
            return DoLogin(Constants._AnDomain, Constants._AnName, Constants._AnKey);
        }

        /// <summary>
        /// The guest pair signs in to the guest domain, any other pair to the users' domain.
        /// </summary>
        public Task<bool> DoLoginOnSitecore(string user, string password)
        {
            return DoLogin(IsAnonymous(user, password) ? Constants._AnDomain : Constants._UserDomain, user, password);
        }

        public bool IsAnonymous(string user, string password)
        {
            return user == Constants._AnName && password == Constants._AnKey;
        }

        /// <summary>
        /// Keeps a valid session; else signs in again with the stored pair, or as the guest when
        /// none is stored yet.
        /// </summary>
        public async Task CheckSession(string user, string password)
        {
            if (SitecoreSession.Session != null && await SitecoreSession.Session.AuthenticateAsync())
            {
                return;
            }

            if (user != null && password != null)
            {
                await DoLoginOnSitecore(user, password);
            }
            else
            {
                await DoLoginAnonymous();
            }
        }

        private async Task<bool> DoLogin(string domain, string user, string password)
        {
            try
            {
                var session = SitecoreSSCSessionBuilder
                    .AuthenticatedSessionWithHost(Constants._Website)
                    .Credentials(domain, user, password)
                    .BuildSession();

                if (await session.AuthenticateAsync())
                {
                    SitecoreSession.Session = session;
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
