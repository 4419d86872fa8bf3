/*
 * Expands one I/O point into every address form that overlaps it, and reports whether a given
 * address string matches any stored form. Add is called for each reserved point, and IsUsed is
 * queried later. IsUsed merges the usage lists and error flags of every matching row.
 */
using System;
using System.Text.RegularExpressions;
using Zallanex.Automation.OEM.IOSummary;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    internal class Entries : System.Collections.Generic.List<BuildConfiguration.Entry>
    {
        public void Add(string entry, ListOfEntryUsage listOfUsage)
        {
            // Each group takes a single character, so only one-digit indexes are read. For "I3.5",
            // letter is I, firstIndex is 3 and secondIndex is 5. If there is no match, the groups
            // are empty and TryParse leaves both indexes at 0.
            Regex regExp = new Regex(@"(?<letter>.)(?<firstIndex>.).(?<secondIndex>.)");
            Match match = regExp.Match(entry);
            string letter = match.Groups["letter"].Value;
            int firstIndex;
            Int32.TryParse(match.Groups["firstIndex"].Value, out firstIndex);

            int secondIndex;
            Int32.TryParse(match.Groups["secondIndex"].Value, out secondIndex);

            // The two bit forms are stored with the error flag set. The byte, word, double and
            // long forms are stored with it cleared.
            this.Add(new BuildConfiguration.Entry(string.Format("%{0}?{1}.{2}", letter, firstIndex.ToString(), secondIndex.ToString()), listOfUsage, true));
            this.Add(new BuildConfiguration.Entry(string.Format("%{0}X{1}.{2}", letter, firstIndex.ToString(), secondIndex.ToString()), listOfUsage, true));
            this.Add(new BuildConfiguration.Entry(string.Format("%{0}B{1}", letter, firstIndex.ToString()), listOfUsage, false));
            // Integer division truncates, so for byte 3 the word index is 1, and the double and
            // long indexes are both 0.
            this.Add(new BuildConfiguration.Entry(string.Format("%{0}W{1}", letter, Convert.ToInt32(firstIndex / 2).ToString()), listOfUsage, false));
            this.Add(new BuildConfiguration.Entry(string.Format("%{0}D{1}", letter, Convert.ToInt32(firstIndex / 4).ToString()), listOfUsage, false));
            this.Add(new BuildConfiguration.Entry(string.Format("%{0}L{1}", letter, Convert.ToInt32(firstIndex / 8).ToString()), listOfUsage, false));
        }

        public bool IsUsed(string entry, out ListOfEntryUsage listOfUsage, out bool isError)
        {
            // isError becomes true when any matching row has its error flag set. The result tells
            // whether the merged usage list holds anything.
            listOfUsage = new ListOfEntryUsage();
            isError = false;
            foreach (Entry detailedEntry in this)
            {
                if (detailedEntry.EntryAdress == entry)
                {
                    listOfUsage.Add(detailedEntry.ListOfUsage);
                    isError |= detailedEntry.IsError;
                }
            }

            return listOfUsage.Count > 0;
        }
    }
}
