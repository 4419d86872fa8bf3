/*
 * A no-op IProgressCallback: it always reports itself as neither abortable nor aborting, ignores
 * attempts to set Abortable, and discards every task and progress notification.
 */
using _3S.CoDeSys.Core;

namespace GardeNor.Frame.Plugin.Classic
{
	public class CallbackDummy : IProgressCallback
	{
		bool IProgressCallback.Abortable
		{
			get { return false; }
			set { }
		}

		bool IProgressCallback.Aborting
		{
			get { return false; }
		}

		void IProgressCallback.Finish()
		{
		}


		void IProgressCallback.NextTask(string stTask, int nItemsTotal, string stItemsUnit)
		{
		}

		void IProgressCallback.TaskProgress(string stItem, int nItemsCompletedIncrement)
		{
		}

		void IProgressCallback.TaskProgress(string stItem)
		{
		}
	}
}
