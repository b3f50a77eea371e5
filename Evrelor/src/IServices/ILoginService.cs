/*
 * Sign-in contract: CheckDomain gives the raw HTTP response for an account, while Login gives a
 * parsed LoginResponse.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Evrelor.Models.Response;

namespace Evrelor.IServices
{
    public interface ILoginService
    {
        Task<HttpResponseMessage> CheckDomain(string account);

        Task<LoginResponse> Login(string account, string userName, string password);
    }
}
