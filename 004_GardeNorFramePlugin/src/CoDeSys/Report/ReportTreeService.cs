using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using GardeNor.Frame.Plugin.Domain;

namespace GardeNor.Frame.Plugin.CoDeSys.Report
{
    /// <summary>
    /// Builds the report's item tree from the project's object tree and keeps each item's print
    /// flag and position in the report settings of the option storage (ProjectItemReportService).
    /// </summary>
    public class ReportTreeService : IReportTreeService
    {
        /// <summary>
        /// The stored value of the object's report setting, or null when nothing is stored for it.
        /// </summary>
        public object GetGenericPropertyValue(IMetaObject metaObject, string parameterName)
        {
            ReportItemParameters parameters = ProjectItemReportService.GetProjectReportItemsParameters(metaObject.ObjectGuid);
            return parameters == null ? null : parameters.GetSerializableValue(parameterName);
        }

        public void SetGenericPropertyValue(IMetaObject metaObject, string parameterName, object value)
        {
            ReportItemParameters parameters = ProjectItemReportService.GetProjectReportItemsParameters(metaObject.ObjectGuid)
                                              ?? new ReportItemParameters { Guid = metaObject.ObjectGuid };
            parameters.SetSerializableValue(parameterName, value);
            ProjectItemReportService.SetProjectReportItemsParameters(parameters);
        }

        /// <summary>
        /// One item per object, children under their parent. Siblings are sorted by their stored
        /// position, those without one after them in the project's order, and their positions are
        /// then renumbered 0, 1, 2, ... as the report view expects.
        /// </summary>
        public ObservableCollection<IProjectItem> CreateProjectTree(Domain.IProject project)
        {
            IEnumerable<IMetaObject> topLevelObjects = SystemInstances.ObjectMgr.GetAllObjects(project.Handle)
                                                                      .Select(guid => SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, guid))
                                                                      .Where(metaObject => metaObject.ParentObjectGuid == Guid.Empty)
                                                                      .OrderBy(metaObject => metaObject.Index);
            return CreateItems(project, topLevelObjects, null);
        }

        private ObservableCollection<IProjectItem> CreateItems(Domain.IProject project, IEnumerable<IMetaObject> metaObjects, IProjectItem parent)
        {
            var items = new List<IProjectItem>();
            foreach (IMetaObject metaObject in metaObjects)
            {
                var item = new ProjectItem(project, metaObject, this) { Parent = parent };
                item.Children = CreateItems(project,
                                            metaObject.SubObjectGuids.Select(guid => SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, guid)),
                                            item);
                items.Add(item);
            }

            List<IProjectItem> ordered = items.Where(item => item.Order >= 0).OrderBy(item => item.Order)
                                              .Concat(items.Where(item => item.Order < 0))
                                              .ToList();
            for (int position = 0; position < ordered.Count; position++)
                ordered[position].Order = position;

            return new ObservableCollection<IProjectItem>(ordered);
        }
    }
}
