// Stand-in for the host's API: the attributes a project is opened with.
using System;

namespace _3S.CoDeSys.Core
{
    public static class ProjectAttributes
    {
        public static readonly Guid Primary = new Guid("{5C3AB2B4-6F6B-4C2D-9C80-01A0B9F1E001}");
        public static readonly Guid ReadOnly = new Guid("{5C3AB2B4-6F6B-4C2D-9C80-01A0B9F1E002}");
        public static readonly Guid Library = new Guid("{5C3AB2B4-6F6B-4C2D-9C80-01A0B9F1E003}");
        public static readonly Guid CompiledLibrary = new Guid("{5C3AB2B4-6F6B-4C2D-9C80-01A0B9F1E004}");
        public static readonly Guid ProvidesLanguageModel = new Guid("{5C3AB2B4-6F6B-4C2D-9C80-01A0B9F1E005}");
    }
}
