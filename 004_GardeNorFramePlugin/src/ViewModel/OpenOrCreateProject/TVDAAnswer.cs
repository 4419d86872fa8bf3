/*
 * Holds an answer text that reports every change through AnswerTextChanged, together with a
 * growing list of excluded TVDA names.
 */
using System;
using System.Collections.Generic;
using GardeNor.Frame.Plugin.CoDeSys;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
    public class TVDAAnswer : ITVDAAnswer
    {
        private string _answerText;
        private readonly IList<string> _excludedTVDAs;

        public event Action AnswerTextChanged;

        public TVDAAnswer(string answerText)
        {
            _answerText = answerText;
            _excludedTVDAs = new List<string>();
        }

        public void AddExcludedTVDA(string excluededTVDA)
        {
           _excludedTVDAs.Add(excluededTVDA);
        }

        public string AnswerText
        {
            get
            {
                return _answerText;
            }
            // The event fires on every assignment, even when the value is unchanged.
            set
            {
                _answerText = value;

                if (AnswerTextChanged != null)
                {
                    AnswerTextChanged();
                }
            }
        }

        /// <summary>
        /// The live list is returned, so callers see additions from AddExcludedTVDA and can change
        /// it themselves; duplicates are kept.
        /// </summary>
        public IList<string> ExcludedTVDAs
        {
            get
            {
                return _excludedTVDAs;
            }
        }

    }
}
