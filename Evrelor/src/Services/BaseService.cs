using Evrelor.Models.Response;

namespace Evrelor.Services
{
    /// <summary>
    /// Base of the services: the REST client and the signed-in account and user.
    /// </summary>
    public class BaseService
    {
        protected readonly RestClient restClient = new RestClient();

        protected LoginResponse CurrentUser => Settings.CurrentUser;

        protected string CurrentAccount => Settings.CurrentAccount;

        protected string CurrentUserName => Settings.CurrentUserName;

        protected string CurrentPassword => Settings.CurrentPassword;
    }
}
