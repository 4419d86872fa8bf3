/*
 * Declares linked question and answer contracts. A question holds observable answers with a
 * selected index and a selected answer, can depend on another question's answer, and raises
 * selection and visibility events. Each answer carries text, a text-change event and excluded
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
	public delegate void SelectionChange();
	public delegate void VisibilityChange();

	public interface ITVDAQuestion
	{
		void AddAnswer(ITVDAAnswer answer);

		string QuestionText { get; set; }

		ObservableCollection<ITVDAAnswer> Answers { get; }

		int SelectedAnswerIndex { get; set; }

		ITVDAAnswer SelectedAnswer { get; }

		/// <summary>
		/// Makes this question depend on a given question and answer pair; IsVisible is get-only,
		/// so visibility comes from the implementation.
		/// </summary>
		void DependsOnQuestionAndAnswer(ITVDAQuestion question,ITVDAAnswer answer);

		bool IsVisible { get; }

        event SelectionChange SelectionChangedEvent;

		event VisibilityChange VisibilityChangedEvent;
	}

    public interface ITVDAAnswer
	{
		void AddExcludedTVDA(string excluededTVDA);

		string AnswerText { get; set; }

		IList<string> ExcludedTVDAs { get; }

        event Action AnswerTextChanged;
	}
}
