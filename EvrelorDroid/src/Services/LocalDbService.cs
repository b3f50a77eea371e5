using SQLite;

namespace Evrelor.Droid.Services
{
    /// <summary>
    /// The app's local database for the home-screen widget and the car's screen, which run in the
    /// app's process also when the app itself has not started.
    /// </summary>
    public class LocalDbService
    {
        public SQLiteConnection GetDbConnection()
        {
            return App.OpenLocalDb();
        }
    }
}
