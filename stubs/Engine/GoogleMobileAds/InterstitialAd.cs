// Stand-in for Google Mobile Ads interstitials (GoogleMobileAds.Api): loads at once and counts what is shown.
namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private AdRequest() { }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class InterstitialAd
    {
        // How many interstitials have been shown (stand-in only).
        public static int ShownCount;

        private bool m_loaded;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            m_loaded = request != null;
        }

        public bool IsLoaded()
        {
            return m_loaded;
        }

        public void Destroy()
        {
            m_loaded = false;
        }

        // An interstitial is shown once; it must be loaded again for the next show.
        public void Show()
        {
            if (!m_loaded) return;
            m_loaded = false;
            ShownCount++;
        }
    }
}
