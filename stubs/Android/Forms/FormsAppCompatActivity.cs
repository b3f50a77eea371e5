// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: hosts the Xamarin.Forms
// application in the activity and drives its lifecycle; the page is shown on the text Screen.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        Xamarin.Forms.Application _application;
        bool _started;
        bool _stopped;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Screen.Show(this, application);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!_started && _application != null)
            {
                _started = true;
                XFInternals.SendStart(_application);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_stopped && _application != null)
            {
                _stopped = false;
                XFInternals.SendResume(_application);
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (_application != null && !_stopped)
            {
                _stopped = true;
                XFInternals.SendSleep(_application);
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>The toolbar's up arrow goes back like the back button, but never closes the app.</summary>
        public override bool OnOptionsItemSelected(global::Android.Views.IMenuItem item)
        {
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                GoBack();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Back: the top modal page (or the main page) handles it first; a NavigationPage pops its stack;
        /// a modal page that does not handle it is popped; otherwise the app closes.
        /// </summary>
        public override void OnBackPressed()
        {
            if (!GoBack())
            {
                base.OnBackPressed();
            }
        }

        bool GoBack()
        {
            if (_application?.MainPage == null)
            {
                return false;
            }
            var modals = _application.MainPage.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                var top = modals[modals.Count - 1];
                if (!top.SendBackButtonPressed())
                {
                    _application.MainPage.Navigation.PopModalAsync();
                }
                return true;
            }
            return _application.MainPage.SendBackButtonPressed();
        }
    }
}
