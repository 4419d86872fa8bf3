using System.Collections.Generic;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    public interface ITitlePage
    {
        /// <summary>
        /// Creates/Displays the title, in the main font used in the print out.
        /// </summary>
        void AppendTitle(string title);

        /// <summary>
        /// Appends a bit of meta data (e.g. version) to the title page.
        /// </summary>
        /// <param name="metaData">A collection of meta data descriptors and their data</param>
        /// <remarks>
        /// <para>Meta data is displayed with descriptor in normal font weight (and -size?) above the actual descriptions in bold.</para>
        /// </remarks>
        void AppendMetaData(IDictionary<string,string> metaData);
    }
}
