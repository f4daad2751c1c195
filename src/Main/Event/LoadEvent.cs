/*
 * Holds the string keys for the load-complete and load-error events.
 */
namespace Game.Main.Event {
	public class LoadEvent {

		public LoadEvent() {
		}

		public static string LOAD_COMPLETE = "load.load_complete";

		public static string LOAD_ERROR = "load.load_error";

	}
}
