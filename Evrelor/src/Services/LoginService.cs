/*
 * Signs a user in against an account-specific server and checks whether an account's domain
 * answers. Login appends a path built from the user name and password to the account's base URL
 * and deserializes the reply into a LoginResponse.
 */
using System;
using System.Threading.Tasks;
using Evrelor.Constants;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.Models.Response;
using Evrelor.Models.SetSync;

namespace Evrelor.Services
{
    public class LoginService : BaseService, ILoginService
    {

        public async Task<LoginResponse> Login(String account, string userName, string password)
        {
            LoginResponse response = await restClient.GetStringAsync<LoginResponse>(ApiURI.URL_BASE(account) + ApiURI.URL_GET_LOGIN(userName, password));
            return await Task.FromResult(response);
        }

        /// <summary>
        /// Returns the raw HTTP reply, so the caller decides what the status code means.
        /// </summary>
        public async Task<System.Net.Http.HttpResponseMessage> CheckDomain(string account)
        {
            var response = await restClient.GetAsync(ApiURI.URL_CHECK_DOMAIN(account));
            return response;
        }
    }
}
