/*
 * Resource path prefixes joined to a name; for example, EFFECT + "efc_fire_1" gives
 * "assets/effect/efc_fire_1" for the pool's Spawn. The fields are static, not const, so they can
 * be reassigned at run time.
 */
namespace Game.Const
{
	public class PathConst
	{
		public static string UI = "assets/ui/";
		public static string EFFECT = "assets/effect/";
		public static string MODEL = "prefabs/model/";
		public static string AUDIO = "prefabs/audio/";
		public static string CONFIG = "prefabs/config/";
		public static string ORIGAMI = "prefabs/origami/";
		public static string PUZZLE = "prefabs/puzzle/";
	}
}
