/*
 * Xamarin.Forms dependency service for photos and files. OpenGallery opens a system chooser for
 * image content with multi-select allowed, and its result goes to the current activity under
 * request code OPENGALLERYCODE. GetUriForFile turns a local path into a content URI through the
 * app's FileProvider, returning an empty string on any error.
 */
using System;

using Android.Content;
using Android.Widget;

using Xamarin.Forms;
using Xamarin.Forms.Extensions;

using AndroidX.Core.Content;

using System.IO;
using Evrelor.IServices;
using System.Runtime;

[assembly: Xamarin.Forms.Dependency(typeof(Evrelor.Droid.ImageHelpers.MediaService))]
namespace Evrelor.Droid.ImageHelpers
{
    public class MediaService : Java.Lang.Object,IMediaService
    {
        /// <summary>
        /// Request code that the chosen images come back with in the activity's result callback.
        /// </summary>
        public static int OPENGALLERYCODE = 100;

        public void OpenGallery()
        {
            try
            {
                var intent = new Intent(Intent.ActionPick);
                intent.SetType("image/*");
                intent.PutExtra(Intent.ExtraAllowMultiple, true);
                // SetAction replaces ActionPick with ActionGetContent, so the image type and the
                // multi-select extra go with a get-content request.
                intent.SetAction(Intent.ActionGetContent);
                ((Android.App.Activity)Xamarin.Forms.Forms.Context).StartActivityForResult(Intent.CreateChooser(intent, TranslateExtension.GetValue("label_text_media_select_photos", null)), OPENGALLERYCODE);

                Toast.MakeText(Xamarin.Forms.Forms.Context, TranslateExtension.GetValue("alert_message_select_multiple_photos", null), ToastLength.Short).Show();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.ToString());

                try
                {
                    Toast.MakeText(Xamarin.Forms.Forms.Context, "Error. Can not continue, try again.", ToastLength.Long).Show();
                }
                catch(Exception e3)
                {

                }

            }


        }

        public string GetUriForFile(string filePath)
        {
            try
            {
                var file = new Java.IO.File(filePath);
                var packageName = Xamarin.Forms.Forms.Context.PackageName;
                // The authority is the package name plus ".fileprovider". It has to match a
                // provider declared for the app, or GetUriForFile throws and the method returns an
                // empty string.
                var uri = FileProvider.GetUriForFile(Xamarin.Forms.Forms.Context, packageName + ".fileprovider", file);

                return uri.ToString();
            }
            catch(Exception ex)
            {
                return "";
            }

        }

    }
}
