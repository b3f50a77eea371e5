/*
 * Registers a device push token with the server for the current account and user, tagging it as
 * firebase_android on Android and firebase_ios on every other platform. Any exception is logged to
 * the device and turned into an empty PutTokenResponse, so callers then see ok as false and error
 * as null.
 */
using System;
using System.Threading.Tasks;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.Models;
using Xamarin.Forms;

namespace Evrelor.Services
{
    public class PutTokenResponse
    {
        public bool ok { set; get; }
        public String error { set; get; }
    }
    public class NotificaionService : BaseService
    {

        public async Task<PutTokenResponse> putToken(string appId)
        {
            try
            {
                PutTokenResponse response = await restClient.GetStringAsync<PutTokenResponse>(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_SET_TOKEN(CurrentUserName, CurrentPassword, appId, Device.RuntimePlatform == Device.Android ? "firebase_android" : "firebase_ios"));
                return await Task.FromResult(response);
            }
            catch (Exception ex)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
                return await Task.FromResult(new PutTokenResponse());
            }
        }

    }
}
