// Stand-in for the HoneyTracks analytics SDK (HoneyTracks.Tracking): writes each event to the log
// (UnityEngine.Debug.Log) instead of sending it. Nothing leaves the machine.
using UnityEngine;

namespace HoneyTracks {
	/// <summary>
	/// Each Track method, and Create itself, formats its arguments into one log line prefixed with
	/// the config's UniqueCustomerIdentifier; the ApiKey and the GameCurrency argument are never
	/// written.
	/// </summary>
	public class Tracking {
		private readonly Config m_config;

		private Tracking(Config config) {
			m_config = config;
		}

		public static Tracking Create(Config config) {
			Tracking tracking = new Tracking(config);
			tracking.Event("Create", "language=" + config.Language + " customer=" + config.UniqueCustomerIdentifier + " space=" + config.Space + " autoCommitCycle=" + config.AutoCommitCycle);
			return tracking;
		}

		private void Event(string name, string details) {
			Debug.Log("HoneyTracks (stand-in) [" + m_config.UniqueCustomerIdentifier + "] " + name + ": " + details);
		}

		public void TrackLogin() {
			Event("Login", string.Empty);
		}

		public void TrackLogout() {
			Event("Logout", string.Empty);
		}

		public void TrackSignup(string marketingIdentifier, string landingPage) {
			Event("Signup", "marketingIdentifier=" + marketingIdentifier + " landingPage=" + landingPage);
		}

		public void TrackUserGender(string gender) {
			Event("UserGender", gender);
		}

		public void TrackUserBirthyear(int birthYear) {
			Event("UserBirthyear", birthYear.ToString());
		}

		public void TrackLevelup(int level) {
			Event("Levelup", level.ToString());
		}

		public void TrackFeatureUsage(string featureType, string featureSubType, string featureSubSubType, GameCurrency gameCurrency, int quantity) {
			Event("FeatureUsage", featureType + "|" + featureSubType + "|" + featureSubSubType + " quantity=" + quantity);
		}

		public void TrackViralityInvitation(string inviteType, string inviteMessageToken, int quantity) {
			Event("ViralityInvitation", "type=" + inviteType + " token=" + inviteMessageToken + " quantity=" + quantity);
		}

		public void TrackViralityInviteAcceptance(string inviteType, string inviteMessageToken, string sourceUniqueCustomerIdentifier) {
			Event("ViralityInviteAcceptance", "type=" + inviteType + " token=" + inviteMessageToken + " source=" + sourceUniqueCustomerIdentifier);
		}

		public void TrackVirtualCurrencyPurchase(double virtualCurrencyAmount, string virtualCurrencyName, string paymentType, double revenue, string revenueCurrency, double payout, string payoutCurrency) {
			Event("VirtualCurrencyPurchase", virtualCurrencyAmount + " " + virtualCurrencyName + " by " + paymentType + " revenue=" + revenue + " " + revenueCurrency + " payout=" + payout + " " + payoutCurrency);
		}

		public void TrackVirtualCurrencyChargeback(double virtualCurrencyAmount, string virtualCurrencyName, string paymentType, double revenue, string revenueCurrency, double payout, string payoutCurrency) {
			Event("VirtualCurrencyChargeback", virtualCurrencyAmount + " " + virtualCurrencyName + " by " + paymentType + " revenue=" + revenue + " " + revenueCurrency + " payout=" + payout + " " + payoutCurrency);
		}
	}
}
