using UnityEngine;
using UnityEngine.Advertisements;

namespace CyvoNor.Management
{
    /// <summary>
    /// Ads is the interface to the advertisement plugins.
    /// It also saves the rating count to prevent to rate the game more than once.
    /// </summary>
    public class Ads : MonoBehaviour
    {
        /// <summary>
        /// Timer to the last ad that was shown.
        /// </summary>
        private float m_Timer = 0.0f;

        /// <summary>
        /// The rate counter.
        /// </summary>
        private int m_RateCounter = 0;

        /// <summary>
        /// Set to 1 when the player chose to rate.
        /// </summary>
        private int m_DidRate = 0;

        /// <summary>
        /// Time difference between two ads (in seconds) to disturb the player as less as possible.
        /// </summary>
        [SerializeField]
        private float m_AdTimeThreshold = 60.0f;

        /// <summary>
        /// The amount of game restarts until the player is re asked to to rate the app.
        /// </summary>
        [SerializeField]
        private int m_RateCountThreshold = 5;

        /// <summary>
        /// apple app id
        /// </summary>
        [SerializeField]
        private string m_AppleId = string.Empty;

        /// <summary>
        /// android market url.
        /// </summary>
        [SerializeField]
        private string m_AndroidUrl = string.Empty;

        /// <summary>
        /// The I O S Ad identifier.
        /// </summary>
        [SerializeField]
        private string m_IOSAdId = string.Empty;

        /// <summary>
        /// The Android Ad identifier.
        /// </summary>
        [SerializeField]
        private string m_AndroidAdId = string.Empty;

        /// <summary>
        /// The rate dialog.
        /// </summary>
        private MobileNativeRateUs rate = new MobileNativeRateUs("Enjoying the game?", "Please take a moment to give us a rating.");

        /// <summary>
        /// Initialize both the advertisment platform as well as the rate dialog.
        /// Settings the counter for restarts.
        /// </summary>
        private void Awake()
        {
            // Ads are always initialized with the Android ad id, whatever the platform.
            InitializeAds();
            InitializeRateDialog();

            // Get values from preference file
            m_RateCounter = PlayerPrefs.GetInt("RateThreshold", 0);
            // The counter is read, incremented and saved once per app launch, so it counts
            // launches rather than runs.
            m_DidRate = PlayerPrefs.GetInt("DidRate", 0);

            // Increment for newer game
            m_RateCounter++;
            // Set it to preferences
            PlayerPrefs.SetInt("RateThreshold", m_RateCounter);
        }


        /// <summary>
        /// Update the ad call time.
        /// </summary>
        private void Update()
        {
            // The timer keeps running in menus as well as during play.
            m_Timer += Time.deltaTime;
        }

        /// <summary>
        /// Show an ad if the rate dialog is not shown.
        /// </summary>
        public void ShowAd()
        {
            // If we did not rate, but counter is reached, we need to wait for the decision
            if (ShowRateDialog())
            {
                // When the rate dialog opens, no ad is shown on that call.
                return;
            }

            // Check if we should do ad stuff. No ad while rate dialog is visible.
            if (ShouldShowAd())
            {
                // The ad is shown only after more than m_AdTimeThreshold seconds since the last one.
                DisplayAnAd();
            }
        }

        /// <summary>
        /// Initialize the advertisment system.
        /// </summary>
        private void InitializeAds()
        {
            // Get settings
            bool testMode = AdTestmode();

            // Get plugin
            Advertisement.Initialize(m_AndroidAdId, testMode);
        }

        /// <summary>
        /// Determines whether the adtest mode is active.
        /// Enable when necessary (Development).
        /// </summary>
        private bool AdTestmode()
        {
            // Returns a fixed value; change it to true to initialize ads in test mode.
            return false;
        }

        /// <summary>
        /// Setup the rate dialog.
        /// </summary>
        private void InitializeRateDialog()
        {
            // Only the Android store address is passed to the dialog.
            rate.SetAndroidAppUrl(m_AndroidUrl);
        }

        /// <summary>
        /// Check if we should display the rate dialog.
        /// </summary>
        private bool ShowRateDialog()
        {
            // Check if we did rate and if we should show the dialog
            if (m_DidRate == 0 && m_RateCounter >= m_RateCountThreshold)
            {
                // Log the new rate state
                m_DidRate = 1;
                // Save this to preferences, will be read at next start
                PlayerPrefs.SetInt("DidRate", 1);

                // Start rate dialog
                rate.Start();
                // DidRate is saved before the dialog result is known, so the dialog appears at
                // most once per install, whatever the player chooses.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines if we should show an ad - Assumes that the rate dialog is closed.
        /// </summary>
        private bool ShouldShowAd()
        {
            // Check timer
            return m_Timer > m_AdTimeThreshold;
        }

        /// <summary>
        /// Shows the an advertisment on screen.
        /// </summary>
        private void DisplayAnAd()
        {
            // Check ready status
            if (Advertisement.IsReady())
            {
                // If no ad is ready, nothing is shown.
                Advertisement.Show();
            }

            // The timer is reset even when no ad was ready, so the next try waits a full
            // threshold.
            m_Timer = 0.0f;
        }
    }
}
