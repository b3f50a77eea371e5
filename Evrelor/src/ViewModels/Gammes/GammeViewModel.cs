/*
 * Holds a Gamme for binding, filled once from navigation parameters when InitAsync runs. The
 * setter goes through SetProperty, and any failure while reading the parameter is logged to the
 * device instead of being thrown.
 */
using System;
using Evrelor.Helpers;
using Evrelor.Models;
using TinyMVVM;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Gammes
{
    public class GammeViewModel : BaseViewModel
    {

        #region Properties

        /// <summary>
        /// Property representing the Gamme
        /// </summary>
        private Gamme gamme;
        public Gamme Gamme
        {
            get { return gamme; }
            set { SetProperty(ref gamme, value); }
        }

        #endregion

        #region Constructors

        public GammeViewModel() { }

        #endregion


        #region Methods

        /// <summary>
        /// Init the View Model
        /// </summary>
        /// <param name="parameters">Parameters sended by navigation</param>
        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            try
            {
                // If parameters is null, Gamme becomes null; the result is copied with DeepCopy
                // before assignment.
                Gamme = parameters?.GetValue<Gamme>(Constants.ContentKey.SELECTED_GAMME)?.DeepCopy();
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so Gamme keeps its previous value and only the stack
                // trace is logged.
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
        }

        #endregion
    }

}
