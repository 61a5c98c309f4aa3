using System.Text.RegularExpressions;

/// <summary>
/// The parents' e-mail subscription: the key of the stored address, the address check and the
/// record of a subscription.
/// </summary>
public class ForParentsHelper {

	private static readonly ForParentsHelper _instance = new ForParentsHelper();

	public string PrefKeySubscribeEmail = "SubscribeEmail";

	public static ForParentsHelper Instance {
		get { return _instance; }
	}

	/// <summary>
	/// A plain check: a name, one @ and a dotted domain, with no spaces.
	/// </summary>
	public static bool IsValidEmail(string email) {
		return !string.IsNullOrEmpty(email) && Regex.IsMatch(email, @"^[^@\s]+@[^@\s.]+(\.[^@\s.]+)+$");
	}

	/// <summary>
	/// Records the subscription as an analytics event; the address stays in PlayerPrefs.
	/// </summary>
	public void Subscribe() {
		AssetsCore.EventTracker.Log("Parents Subscribed");
	}
}
