/*
 * Controller base that runs the overridable BindGlobalEvents hook from its constructor.
 */
using Game.Core;

namespace Game.Main.Controller
{
	public class BaseController : EventObject
	{
		public BaseController ()
		{
			BindGlobalEvents();
		}

		protected virtual void BindGlobalEvents () { }
	}
}
