/*
 * Declares a contract for any result object that can report its status.
 */
namespace Com.Google.Android.Gms.Common.Api {
	public interface Result {
		Status getStatus();
	}
}
