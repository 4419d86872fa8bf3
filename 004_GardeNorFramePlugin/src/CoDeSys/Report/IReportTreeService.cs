/*
 * Builds an observable tree of project items for reports, and reads or writes named generic
 * properties of CoDeSys meta objects.
 */
using System.Collections.ObjectModel;
using _3S.CoDeSys.Core.Objects;
using GardeNor.Frame.Plugin.Domain;

namespace GardeNor.Frame.Plugin.CoDeSys.Report
{
	public interface IReportTreeService
	{
		object GetGenericPropertyValue(IMetaObject metaObject, string parameterName);
		void SetGenericPropertyValue(IMetaObject metaObject, string parameterName, object value);

		ObservableCollection<IProjectItem> CreateProjectTree(IProject project);
	}
}
