// Stand-in for the AdMob plug-in (namespace admob), an ad service that is not rebuilt here: no network and no ads.
// An interstitial is ready once loaded and a show uses it up; it counts what it loads and shows, for a run to read.
namespace admob {

	public enum AdSize { Banner }

	public enum AdPosition { TOP_CENTER }

	public class Admob {
		static Admob instance;
		bool interstitial_ready;
		public int interstitials_loaded, interstitials_shown, banners_shown;

		public static Admob Instance() {
			if (instance == null)
				instance = new Admob();
			return instance;
		}

		public void initAdmob(string banner_id, string interstitial_id) {
		}

		public void loadInterstitial() {
			interstitial_ready = true;
			interstitials_loaded++;
		}

		public bool isInterstitialReady() { return interstitial_ready; }

		public void showInterstitial() {
			if (!interstitial_ready)
				return;
			interstitial_ready = false;
			interstitials_shown++;
		}

		public void showBannerRelative(AdSize size, AdPosition position, int margin_y) { banners_shown++; }
	}
}
