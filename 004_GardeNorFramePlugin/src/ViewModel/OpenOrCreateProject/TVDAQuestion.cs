using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{

    /// <summary>
    /// Contains the information for one question in TVDA
    /// </summary>
    public class TVDAQuestion : ITVDAQuestion, INotifyPropertyChanged
    {
        private string _questionText;
        private readonly ObservableCollection<ITVDAAnswer> _possibleAnswers;
        private readonly ObservableCollection<string> _answerTexts;
        private int _selectedAnswer;

        public TVDAQuestion(string questionText)
        {
            _questionText = questionText;
            _possibleAnswers = new ObservableCollection<ITVDAAnswer>();
            _answerTexts = new ObservableCollection<string>();
            _selectedAnswer = 0;

            AddAnswer(new TVDAAnswer(new Loc("Project:PI_PLEASE_SELECT").Text));
        }

        public void AddAnswer (ITVDAAnswer answer)
        {
            _possibleAnswers.Add(answer);
            answer.AnswerTextChanged += new Action(answer_AnswerTextChanged);
            _answerTexts.Add(answer.AnswerText);
        }

        private void answer_AnswerTextChanged()
        {
            RecreateAnswersList();
        }

        public string QuestionText
        {
            get { return _questionText; }
            set { _questionText = value; }
        }

        public ObservableCollection<ITVDAAnswer> Answers
        {
            get { return _possibleAnswers; }
        }

        public ObservableCollection<string> AnswerTexts
        {
            get { return _answerTexts; }
        }

        
        public int SelectedAnswerIndex
        {
            get { return _selectedAnswer; }
            set {
                _selectedAnswer = value;
                OnPropertyChanged("SelectedAnswerIndex");
                OnPropertyChanged("SelectedAnswer");

                if (null != SelectionChangedEvent)
                {
                    SelectionChangedEvent();
                }
            }
        }
        public ITVDAAnswer SelectedAnswer
        {
            get { 
                if (_selectedAnswer < 0 || _selectedAnswer >= _possibleAnswers.Count)
                {
                    return null;
                }
                return _possibleAnswers[_selectedAnswer];
            }
        }

        public event SelectionChange SelectionChangedEvent;
        public event VisibilityChange VisibilityChangedEvent;

        private ITVDAQuestion _dependsOnQuestion = null;
        private ITVDAAnswer _dependsOnAnswer = null;

        /// <summary>
        /// Defines that this question depends on the selection of a parent question
        /// </summary>
        /// <param name="question"></param>
        /// <param name="answer"></param>
        public void DependsOnQuestionAndAnswer(ITVDAQuestion question, ITVDAAnswer answer)
        {
            _dependsOnQuestion = question;
            _dependsOnAnswer = answer;

            if (null != _dependsOnQuestion)
            {
                _dependsOnQuestion.SelectionChangedEvent += new SelectionChange(_dependsOnQuestion_SelectionChangedEvent);
                _dependsOnQuestion.VisibilityChangedEvent += new VisibilityChange(_dependsOnQuestion_VisibilityChangedEvent);
            }
        }

        /// <summary>
        /// Reacts on a selection change change of the parent question
        /// </summary>
        void _dependsOnQuestion_SelectionChangedEvent()
        {
            if (!IsVisible)
            {
                this.SelectedAnswerIndex = 0;
            }
            if(null != VisibilityChangedEvent)
            {
                VisibilityChangedEvent();
            }
            OnPropertyChanged("IsVisible");
        }

        /// <summary>
        /// Reacts on a visibility change of the parent question
        /// </summary>
        void _dependsOnQuestion_VisibilityChangedEvent()
        {
            if(null != VisibilityChangedEvent)
            {
                VisibilityChangedEvent();
            }
            OnPropertyChanged("IsVisible");
        }

        /// <summary>
        /// Recreates the internal list of answers
        /// </summary>
        private void RecreateAnswersList()
        {
            _answerTexts.Clear();
            foreach(TVDAAnswer answer in _possibleAnswers)
            {
                _answerTexts.Add(null != answer ? answer.AnswerText : null);
            }
        }

        /// <summary>
        /// checks whether a question should be displayed on the answer dialog.
        /// this is only the case if either
        /// - the question has no parent  (depends on) question, or
        /// - the parent is visible and the correct answer has been selected
        /// </summary>
        public bool IsVisible
        {
            get
            {
                if ((null != _dependsOnQuestion) && (null != _dependsOnAnswer))
                {
                    if ((!_dependsOnQuestion.IsVisible) || (_dependsOnQuestion.SelectedAnswer != _dependsOnAnswer))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Support for the property changed interface 
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// sends the propertyChanged event
        /// </summary>
        /// <param name="name">the name of the changed property</param>
        public void OnPropertyChanged(string name)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
