/*
 * Sets up the app's root navigation and provides lazily created, shared data objects. The contest
 * and feed managers both get the single database from Database, so the first access to either
 * manager also opens the local database file. Back navigation pops pages from the same static
 * NavigationPage that the constructor installs as the main page.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

using UnifiedMap;

namespace Peltabex.Parade
{
    public partial class App : Application
    {
        /// <summary>
        /// Set only in the constructor and null until then, so OnBackButtonPressed needs an App to
        /// have been built first.
        /// </summary>
        public static NavigationPage Navigation;

        public static int ScreenWidth;
        public static int ScreenHeight;

        #region Data Service Stuff

        private static ContestEntryManager mContestManager;
        public static ContestEntryManager ContestManager
        {
            get
            {
                if (mContestManager == null)
                {
                    // If construction throws, the exception is discarded and null is returned. The
                    // next access tries again.
                    try
                    {
                        mContestManager = new ContestEntryManager(new ContestService(), Database);
                    }
                    catch (Exception e)
                    {
                        
                    }
                }
                return mContestManager;
            }
        }

        private static FeedManager mFeedManager;
        public static FeedManager FeedManager
        {
            get
            { 
                if (mFeedManager == null)
                    mFeedManager = new FeedManager(new FeedService(), Database);
                return mFeedManager;
            }
        }

        private static ParadeDatabase mDatabase;
        public static ParadeDatabase Database
        {
            get
            {
                if (mDatabase == null)
                {
                    try
                    {
                        // The file path comes from the platform's IFileHelper through
                        // DependencyService. If opening fails, this stays null and the managers
                        // are handed null.
                        mDatabase = new ParadeDatabase(DependencyService.Get<IFileHelper>().GetLocalFilePath("PeltabexParade.db3"));
                    }
                    catch (Exception e)
                    {
                    }
                }
                return mDatabase;
            }
        }

        #endregion

        public App()
        {
            InitializeComponent();

            BindingContext = new UnifiedMapViewModel();

            Navigation = new NavigationPage(new MainPageCarousel());

            MainPage = Navigation;
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnSleep()
        {
            base.OnSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        public async void OnBackButtonPressed(object sender, EventArgs e)
        {
            // Removes the top page from the shared NavigationPage.
            await Navigation.PopAsync();
        }
    }
}
