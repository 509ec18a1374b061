/*
 * Declares the callback signatures for offer wall, brand engage, interstitial, currency delta,
 * native exception and error results, and the enums for user profile fields, connection type and
 * log level.
 */
namespace SponsorPay
{
public delegate void OfferWallResultHandler(string message);

public delegate void BrandEngageRequestResponseReceivedHandler(bool offersAvailable);

public delegate void BrandEngageRequestErrorReceivedHandler(string message);

public delegate void BrandEngageResultHandler(string message);

/// <summary>
/// Receives a coin delta as a double together with a transaction id string.
/// </summary>
public delegate void DeltaOfCoinsResponseReceivedHandler(double deltaOfCoins, string transactionId);

public delegate void ErrorHandler(RequestError error);

public delegate void InterstitialRequestResponseReceivedHandler(bool offersAvailable);
		
public delegate void InterstitialRequestErrorReceivedHandler(string message);
		
/// <summary>
/// Receives the close reason as a string.
/// </summary>
public delegate void InterstitialStatusCloseHandler(string closeReason);

public delegate void InterstitialStatusErrorHandler(string message);

public delegate void NativeExceptionHandler(string message);

public delegate void SuccessfulCurrencyResponseReceivedHandler(SuccessfulCurrencyResponse response);


public enum SPUserConnection {
	wifi,
	three_g
}

public enum SPUserEducation {
	other,
	none,
	high_school,
	in_college,
	some_college,
	associates,
	bachelors,
	masters,
	doctorate
}

public enum SPUserEthnicity {
	asian,
	black,
	hispanic,
	indian,
	middle_eastern,
	native_american,
	pacific_islander,
	white,
	other
}

public enum SPUserGender {
	male,
	female,
	other
}

public enum SPUserMaritalStatus {
	single,
	relationship,
	married,
	divorced,
	engaged
}

public enum SPUserSexualOrientation {
	straight,
	bisexual,
	gay,
	unknown
}

/// <summary>
/// Values rise from Verbose at 0 to Fatal at 5, and Off is 6, the highest.
/// </summary>
public enum SPLogLevel {
	Verbose,
	Debug,
	Info,
	Warn,
	Error,
	Fatal,
	Off
}

}
