/*
 * Declares one method that takes a commissioning model and a list of application selections and
 * returns a bool.
 */
using System.Collections.Generic;

namespace GardeNor.Frame.Plugin.ViewModel.Commissioning
{
	public interface IApplicationSelector
	{
		bool AskUserForApplications(ICommissioningModel model, List<OnlineApplicationSelection> applications);
	}
}
