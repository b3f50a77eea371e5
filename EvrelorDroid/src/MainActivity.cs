/*
 * Hosts the Xamarin.Forms app on Android. It initializes the plugins before loading App, then
 * hands notification intents and permission results to the libraries that need them. Gallery picks
 * come back as JPEG byte arrays sent through MessagingCenter. Toolbar up and hardware back presses
 * go first to a page's own back action.
 */
namespace Evrelor.Droid
{
    #region usings

    using Acr.UserDialogs;
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;
    using Android.Runtime;
    using FFImageLoading.Forms.Platform;
    using Messier16.Forms.Android.Controls;
    using NativeMedia;
    using Evrelor.ViewModels.Interventions;
    using Plugin.AppShortcuts;
    using Plugin.CurrentActivity;
    using Plugin.FirebasePushNotification;
    using Plugin.LocalNotification;
    using Plugin.Permissions;
    using Rg.Plugins.Popup;
    using Syncfusion.SfImageEditor.XForms.Droid;
    using Syncfusion.SfRangeSlider.Android;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Controls;
    using Xamarin.Forms.Extensions;
    using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
    using Application = Android.App.Application;
    using Platform = Xamarin.Forms.Platform.Android.FormsAppCompatActivity;

    #endregion

    /// <summary>
    /// SingleInstance means later intents, such as notification taps or links matching the filter
    /// below, reach the running instance through OnNewIntent instead of starting a new activity.
    /// The listed configuration changes do not recreate the activity.
    /// </summary>
    [Activity(Label = "Evrelor", Icon = "@drawable/icon", MainLauncher = true, Exported = true,
                ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.UiMode | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize,
                Theme = "@style/MainTheme", LaunchMode = LaunchMode.SingleInstance)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault }, DataScheme = "evrelorscheme", DataHost = "evrelorappshortcuts", AutoVerify = true)]
    public class MainActivity : Platform
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {


            // Set before base.OnCreate so the base activity uses these layouts.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);

            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Popup.Init(this, savedInstanceState);

            Forms.Init(this, savedInstanceState);

            UserDialogs.Init(this);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            ZXing.Mobile.MobileBarcodeScanner.Initialize(Application);

            CachedImageRenderer.Init(true);

            Xamarin.FormsMaps.Init(this, savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            CrossAppShortcuts.Current.Init();

            Messier16Controls.InitAll();
            NativeMedia.Platform.Init(this, savedInstanceState);

            // Comes after every Init call above, so pages built by App can use the initialized
            // plugins.
            LoadApplication(new App());

            // On a cold start from a tapped notification, its data is in the launching Intent.
            // Taps while the activity is alive arrive through OnNewIntent instead.
            LocalNotificationCenter.NotifyNotificationTapped(Intent);

            FirebasePushNotificationManager.ProcessIntent(this, Intent);

            // These settings apply to notifications the library builds later. ClearTop with
            // SingleTop brings a tap back to the existing activity.
            FirebasePushNotificationManager.NotificationActivityType = typeof(MainActivity);
            FirebasePushNotificationManager.NotificationActivityFlags = ActivityFlags.ClearTop | ActivityFlags.SingleTop;
            FirebasePushNotificationManager.IconResource = Resource.Drawable.roundlogo;

            // The window resizes when the soft keyboard opens instead of panning over content.
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
        }

        protected override void OnStart()
        {
            base.OnStart();
            string[] PERMISSION =
            {
                Android.Manifest.Permission.PostNotifications,
            };

            // PostNotifications is a runtime permission only from API 33 (Tiramisu), so older
            // versions skip the request.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Tiramisu)
            {
                return;
            }
            // Asked on every start until granted, with request code 0. The answer comes back
            // through OnRequestPermissionsResult.
            if (CheckSelfPermission(Android.Manifest.Permission.PostNotifications) != Permission.Granted)
            {
                RequestPermissions(PERMISSION, 0);
            }
        }

        // Reached for intents delivered to the already-running single instance, and handled the
        // same way as the launch intent in OnCreate.
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            LocalNotificationCenter.NotifyNotificationTapped(intent);

            FirebasePushNotificationManager.ProcessIntent(this, intent);
        }


        // Every library that may have issued a permission request gets the result, since any one
        // of them could be the requester.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        // Request code that callers must use when starting the gallery picker, or its result is
        // ignored below.
        public static int OPENGALLERYCODE = 100;

        // NativeMedia gets first chance at every result, then the gallery branch turns picked
        // images into CusFileData. Any exception is caught and ignored, so an error before the
        // Send call means no message is sent.
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            try
            {
                if (NativeMedia.Platform.CheckCanProcessResult(requestCode, resultCode, data))
                {
                    NativeMedia.Platform.OnActivityResult(requestCode, resultCode, data);
                }

                base.OnActivityResult(requestCode, resultCode, data);
                if (requestCode == OPENGALLERYCODE && resultCode == Result.Ok)
                {
                    List<CusFileData> cusFileDatas = new List<CusFileData>();
                    if (data != null)
                    {
                        ClipData mClipData = data.ClipData;
                        if (mClipData != null)
                        {
                            // Multi-selection is capped at five. Picking 6 shows the alert and
                            // returns without sending anything, while picking 5 goes on to the
                            // loop.
                            if (mClipData.ItemCount > 5)
                            {
                                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                                AlertDialog alert = builder.Create();
                                alert.SetTitle(TranslateExtension.GetValue("alert_title_error", null));
                                alert.SetMessage(TranslateExtension.GetValue("alert_message_select_much_photos", null));
                                // The empty handler just lets the button close the dialog.
                                alert.SetButton(TranslateExtension.GetValue("alert_message_ok", null), (c, ev) =>
                                {

                                });
                                alert.Show();
                                return;
                            }
                            // An item whose path cannot be resolved, because GetRealPathFromURI
                            // returned null, is skipped and the rest are still added.
                            for (int i = 0; i < mClipData.ItemCount; i++)
                            {
                                var uri = mClipData.GetItemAt(i);

                                var imgURI = uri.Uri;
                                string selectedImagePath = GetRealPathFromURI(imgURI);
                                if (selectedImagePath != null)
                                {
                                    // Each image is decoded and re-encoded as JPEG at quality 100
                                    // whatever its source format. FileName is the last '/' segment
                                    // of the path, so "/storage/emulated/0/DCIM/a.png" gives
                                    // FileName "a.png" holding JPEG bytes.
                                    byte[] imgarray = System.IO.File.ReadAllBytes(selectedImagePath);
                                    Android.Graphics.Bitmap bitmap = Android.Graphics.BitmapFactory.DecodeByteArray(imgarray, 0, imgarray.Length);
                                    MemoryStream stream = new MemoryStream();
                                    bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, stream);
                                    imgarray = stream.ToArray();
                                    string[] pathvalue = selectedImagePath.Split('/');
                                    CusFileData data1 = new CusFileData { DataArray = imgarray, FileName = pathvalue[pathvalue.Length - 1], FilePath = selectedImagePath };
                                    cusFileDatas.Add(data1);
                                }
                            }
                        }
                        else
                        {
                            // A single pick has no ClipData, and its URI is in data.Data.
                            var imgURI = data.Data;
                            string selectedImagePath = GetRealPathFromURI(imgURI);
                            if (selectedImagePath != null)
                            {
                                byte[] imgarray = System.IO.File.ReadAllBytes(selectedImagePath);
                                Android.Graphics.Bitmap bitmap = Android.Graphics.BitmapFactory.DecodeByteArray(imgarray, 0, imgarray.Length);
                                MemoryStream stream = new MemoryStream();
                                bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, stream);
                                imgarray = stream.ToArray();
                                string[] pathvalue = selectedImagePath.Split('/');
                                CusFileData data1 = new CusFileData { DataArray = imgarray, FileName = pathvalue[pathvalue.Length - 1], FilePath = selectedImagePath };
                                cusFileDatas.Add(data1);
                            }
                        }
                        // Subscribers must listen on "ImagesSelectedAndroid" with sender type
                        // Evrelor.App; the message is sent even when the list is empty.
                        Xamarin.Forms.MessagingCenter.Send<Evrelor.App, List<CusFileData>>((Evrelor.App)Xamarin.Forms.Application.Current, "ImagesSelectedAndroid", cusFileDatas);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        // Resolves a content URI to a file path through the media store. It first reads the data
        // column of the URI itself. If that column is missing, it treats the URI as a document URI
        // and takes the part after ':' of the document id as the image id, so "image:42" gives
        // "42". It looks that id up in internal, then external, images. On any exception it shows
        // a toast and returns null.
        public string GetRealPathFromURI(Android.Net.Uri contentURI)
        {
            try
            {
                Android.Database.ICursor cursor = null;
                string picturePath = "";
                cursor = this.ContentResolver.Query(contentURI, null, null, null, null);
                cursor.MoveToFirst();
                int count = cursor.GetColumnIndex(Android.Provider.MediaStore.Images.Media.InterfaceConsts.Data);
                // GetColumnIndex returns -1 when the provider has no data column, which is the
                // case that needs the document-id lookup.
                if (count != -1)
                {
                    picturePath = cursor.GetString(count);
                }
                else
                {
                    Android.Database.ICursor cursor1 = null;
                    var contentPath = Android.Provider.DocumentsContract.GetDocumentId(contentURI);
                    var id = contentPath.Split(':')[1];
                    var sel = Android.Provider.MediaStore.Images.Media.InterfaceConsts.Id + "=?";
                    string[] projection = { Android.Provider.MediaStore.Images.Media.InterfaceConsts.Data };
                    cursor1 = ContentResolver.Query(Android.Provider.MediaStore.Images.Media.InternalContentUri, projection, sel, new string[] { id }, null);
                    // External storage is searched only when the internal query found no rows.
                    if (cursor1.Count == 0)
                    {
                        cursor1 = ContentResolver.Query(Android.Provider.MediaStore.Images.Media.ExternalContentUri, projection, sel, new string[] { id }, null);
                    }
                    int columnIndex = cursor1.GetColumnIndexOrThrow(Android.Provider.MediaStore.Images.Media.InterfaceConsts.Data);
                    cursor1.MoveToFirst();
                    picturePath = cursor1.GetString(columnIndex);
                }
                return picturePath;
            }
            catch (Exception e)
            {
                try
                {
                    Android.Widget.Toast.MakeText(Xamarin.Forms.Forms.Context, "Unable to get path", Android.Widget.ToastLength.Long).Show();
                }
                catch (Exception ex)
                {

                }
            }
            return null;
        }

        // For the toolbar up button, a page's CustomBackButtonAction takes priority and the method
        // returns false. On a root page with an icon, the menu opens instead. Every other case,
        // and any other menu item, goes to the base handling.
        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                var _page = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                if (_page is Xamarin.Forms.Controls.ExtendContentPage _extendContentPage && _extendContentPage.CustomBackButtonAction != null)
                {
                    _extendContentPage?.CustomBackButtonAction.Invoke();
                    return false;
                }
                else if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count == 1 && _page?.IconImageSource != null)
                {
                    // A module's root page shows its menu icon in place of the up arrow.
                    Evrelor.MenuUtils.OpenMenu();
                    return true;
                }
                else
                {
                    return base.OnOptionsItemSelected(item);
                }
            }
            else
            {
                return base.OnOptionsItemSelected(item);
            }
        }

        // Hardware back follows the same priority as the up button. A page's
        // CustomBackButtonAction replaces the default back behavior entirely.
        public override void OnBackPressed()
        {
            var _page = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
            if (_page is Xamarin.Forms.Controls.ExtendContentPage _extendContentPage && _extendContentPage.CustomBackButtonAction != null)
            {
                _extendContentPage?.CustomBackButtonAction.Invoke();
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
