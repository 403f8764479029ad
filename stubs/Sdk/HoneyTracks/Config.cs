// Stand-in for the HoneyTracks analytics SDK (HoneyTracks.Config): the tracker's settings.
namespace HoneyTracks {
	public class Config {
		public string ApiKey;
		public string Language;
		public string UniqueCustomerIdentifier;
		public string Space;
		public long AutoCommitCycle;
	}
}
