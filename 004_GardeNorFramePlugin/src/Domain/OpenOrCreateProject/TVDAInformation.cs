/*
 * Loads a question-and-answer matrix from TVDAInformation.xml in a given directory and returns it
 * as a list of questions. ReadTVDAMatrix opens the file. ParseXmlFile then walks the root's
 * "Strings" and "TVDAQuestion" children with a forward-only XmlReader, and ReplaceIdentifiers
 * swaps the identifiers held in question and answer texts for the localized strings gathered from
 * the matching "Language" block. ReadQuestion and ReadAnswer call each other, so a question nested
 * under an answer records that question and answer as its dependency. The parsed questions and the
 * string table live in instance fields, so each read overwrites them and the returned list is that
 * shared field.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Logging;

namespace GardeNor.Frame.Plugin.Domain.OpenOrCreateProject
{
    public class TVDAInformation
    {
        /// <summary>
        /// This file name is looked up inside the directory passed to ReadTVDAMatrix.
        /// </summary>
        private static string TVDA_INFORMATION_FILE = "TVDAInformation.xml";

        /// <summary>
        /// Holds the namespace of the "Strings" block being read; ReadString prefixes each
        /// identifier with it.
        /// </summary>
        private string currentNamespace;
        /// <summary>
        /// Questions in document order, with nested ones placed after the question that contains
        /// them; ReadTVDAMatrix returns this list.
        /// </summary>
        private IList<ITVDAQuestion> _questionsList = null;
        /// <summary>
        /// Maps "namespace:identifier" keys to the localized text for the requested language.
        /// </summary>
        private Dictionary<String, String> _questionsAndAnswers = null;

        #region Read TVDA matrix

        /// <summary>
        /// When the file is missing, nothing is parsed and the list from an earlier call is
        /// returned, or null on a new instance. Parse errors, including a wrong root element or a
        /// repeated string key, are caught and logged. ReplaceIdentifiers is then skipped, so texts
        /// stay as raw identifiers, but the partly filled list is still returned.
        /// </summary>
        public IList<ITVDAQuestion> ReadTVDAMatrix(String directory, String language)
        {
            // filename for file with TVDA information
            string fileName = directory + Path.DirectorySeparatorChar + TVDA_INFORMATION_FILE;
            FileInfo tvdaInformationFileInfo = new FileInfo(fileName);

            if(tvdaInformationFileInfo.Exists)
            {
                // Declared outside the try so the finally block can close it even when parsing
                // fails.
                FileStream fileStream = null;
                try
                {
                    fileStream = tvdaInformationFileInfo.OpenRead();
                    try
                    {
                        // parse TVDA file (including localized strings)
                        ParseXmlFile(fileStream, language);

                        // replace string identifiers for questions and answers by
                        // localized strings
                        ReplaceIdentifiers();
                    }
                    catch(Exception e)
                    {
                        Log.Error(e);
                        Log.Error("Failed to parse " + TVDA_INFORMATION_FILE, e);
                    }
                }
                finally
                {
                    if(fileStream != null)
                        fileStream.Close();
                }
            }

            // questions information
            return _questionsList;

        }

        #region Parse TVDA XML file

        /// <summary>
        /// Reads and parses the XMl file with the TVDA information.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="language"></param>
        private void ParseXmlFile(Stream stream, String language)
        {
            // create XmlReader
            XmlReader xmlReader = new XmlTextReader(stream) { XmlResolver = null };

            // read opening tag
            xmlReader.MoveToContent();
            // Captured before ReadStartElement, because that call moves the reader past the root
            // and changes what IsEmptyElement reports.
            bool isEmptyRoot = xmlReader.IsEmptyElement;
            // Throws XmlException if the root is not "TVDASelectionRules"; ReadTVDAMatrix catches
            // and logs it.
            xmlReader.ReadStartElement("TVDASelectionRules");

            // On early return for an empty root the lists keep their previous contents, which may
            // be null.
            if(isEmptyRoot)
                return;

            // initialize lists
            _questionsList = new List<ITVDAQuestion>();
            // Recreated for each parse so strings from an earlier file don't mix in.
            _questionsAndAnswers = new Dictionary<String, String>();

            // walk through XML tags
            while(xmlReader.IsStartElement("Strings") || xmlReader.IsStartElement("TVDAQuestion"))
            {

                // read "Strings" tag
                if(xmlReader.IsStartElement("Strings"))
                {
                    // A "Strings" block may come before or after the questions that use it, since
                    // identifiers are only resolved after the whole file is read.
                    ReadStrings(xmlReader, language);
                }

                // read "TVDAQuestion" tag
                if(xmlReader.IsStartElement("TVDAQuestion"))
                {
                    // Top-level questions have no parent question or answer.
                    ReadQuestion(xmlReader, null, null);
                }

                // read unknown tags
                while( !xmlReader.IsStartElement("Strings")
                    && !xmlReader.IsStartElement("TVDAQuestion")
                    && !xmlReader.EOF)
                {
                    // Unknown start elements are skipped whole; other nodes such as end tags,
                    // whitespace or text are read one at a time until the next known element or
                    // the end of the file.
                    if(xmlReader.IsStartElement())
                    {
                        xmlReader.Skip();
                    }
                    else
                    {
                        xmlReader.Read();
                    }
                }
            }
        }

        /// <summary>
        /// Reads the "Strings" tags with localized strings.
        /// </summary>
        /// <param name="xmlReader"></param>
        /// <param name="language"></param>
        private void ReadStrings(XmlReader xmlReader, String language)
        {
            // Reset for each block so a block without a namespace never reuses the previous one.
            currentNamespace = null;
            if(0 < xmlReader.AttributeCount)
            {
                try
                {
                    currentNamespace = xmlReader.GetAttribute("namespace");
                }
                catch
                {
                };
            }

            // If the namespace is missing or the element is empty, the whole block is skipped and
            // logged, so none of its strings become available.
            if(!xmlReader.IsEmptyElement && !string.IsNullOrEmpty(currentNamespace))
            {
                xmlReader.ReadStartElement("Strings");

                // read "Language" tags
                while(xmlReader.IsStartElement("Language"))
                {

                    // After this returns, the reader may rest on a "</Language>" end tag, which
                    // the loop below consumes with Read.
                    ReadLocalizedStrings(xmlReader, language);

                    // read unknown tags
                    while( !xmlReader.IsStartElement("Strings")
                        && !xmlReader.IsStartElement("TVDAQuestion")
                        && !xmlReader.IsStartElement("Language")
                        && !xmlReader.EOF)
                    {
                        if(xmlReader.IsStartElement())
                        {
                            xmlReader.Skip();
                        }
                        else
                        {
                            xmlReader.Read();
                        }
                    }
                }
            }
            else
            {
                xmlReader.Skip();
                Log.Error("Failed to parse (Namespace missing or empty string list) " + TVDA_INFORMATION_FILE);
            }
        }

        private void ReadLocalizedStrings(XmlReader xmlReader, String language)
        {
            String readLanguage = null;
            if(0 < xmlReader.AttributeCount)
            {
                try
                {
                    readLanguage = xmlReader.GetAttribute("language");
                }
                catch
                {
                }
            }

            // Only the block whose "language" attribute equals the requested language exactly is
            // read; the comparison is case-sensitive, so "de" does not match "DE".
            if(!xmlReader.IsEmptyElement && !string.IsNullOrEmpty(readLanguage) && readLanguage == language)
            {
                xmlReader.ReadStartElement("Language");

                // read "String" tags
                while(xmlReader.IsStartElement("String"))
                {
                    ReadString(xmlReader);
                }
            }
            else
            {
                // Blocks for other languages are skipped without logging; only a missing attribute
                // or an empty element counts as an error.
                if(xmlReader.IsEmptyElement || string.IsNullOrEmpty(readLanguage))
                {
                    Log.Error("Failed to parse (Language missing or empty string list) " + TVDA_INFORMATION_FILE);
                }
                xmlReader.Skip();
            }
        }

        private void ReadString(XmlReader xmlReader)
        {
            String identifier = null;
            if(0 < xmlReader.AttributeCount)
            {
                try
                {
                    identifier = xmlReader.GetAttribute("identifier");
                }
                catch
                {
                }
            }

            if(!xmlReader.IsEmptyElement && !string.IsNullOrEmpty(identifier))
            {
                // Reads the text and moves the reader past the end tag of "String".
                String text = xmlReader.ReadElementContentAsString();
                if(!string.IsNullOrEmpty(text))
                {
                    // string has namespace and identifier
                    identifier = currentNamespace + ":" + identifier;
                    // With namespace "Project" and identifier "Q1" the key is "Project:Q1". Add
                    // throws on a repeated key, which aborts the whole parse through the catch in
                    // ReadTVDAMatrix.
                    _questionsAndAnswers.Add(identifier, text);
                }
                else
                {
                    // The element was already consumed by the read above, so no Skip is needed
                    // here.
                    Log.Error("Failed to parse (Empty string) " + TVDA_INFORMATION_FILE); 
                }
            }
            else
            {
                xmlReader.Skip();
                Log.Error("Failed to parse (Identifier missing or empty string) " + TVDA_INFORMATION_FILE);
            }
        }

        private void ReadQuestion(XmlReader xmlReader, ITVDAQuestion dependsOnQuestion,
            ITVDAAnswer dependsOnAnswer)
        {
            String questionText = null;
            if(0 < xmlReader.AttributeCount)
            {
                try
                {
                    // The attribute holds a string identifier, which ReplaceIdentifiers later
                    // replaces.
                    questionText = xmlReader.GetAttribute("Text");
                }
                catch
                {
                }
            }

            if(!xmlReader.IsEmptyElement && !string.IsNullOrEmpty(questionText))
            {
                // create question object
                ITVDAQuestion question = new TVDAQuestion(questionText);
                // flag for loop-end
                bool endQuestionElement = false;
                // Both are null for top-level questions; a nested question gets the parent
                // question and the answer that includes it.
                question.DependsOnQuestionAndAnswer(dependsOnQuestion, dependsOnAnswer);

                // Added before its answers are read, so nested questions read during ReadAnswer
                // land after it in the list.
                _questionsList.Add(question);

                // read opening "TVDAQuestion" tag
                xmlReader.ReadStartElement("TVDAQuestion");

                // read"TVDAAnswer" tags
                while(!endQuestionElement && xmlReader.IsStartElement("TVDAAnswer"))
                {
                    // ReadAnswer may recurse into ReadQuestion for nested questions.
                    ReadAnswer(xmlReader, question);

                    // read unknown tags
                    while( !xmlReader.IsStartElement("Strings")
                        && !xmlReader.IsStartElement("TVDAQuestion")
                        && !xmlReader.IsStartElement("TVDAAnswer")
                        && !xmlReader.EOF)
                    {

                        // end element?
                        if(IsEndElement("TVDAQuestion", xmlReader))
                        {
                            // The reader stays on the question's end tag, and the caller's loop
                            // reads past it.
                            endQuestionElement = true;
                            break;
                        }
                        else if(xmlReader.IsStartElement())
                        {
                            xmlReader.Skip();
                        }
                        else
                        {
                            xmlReader.Read();
                        }
                    }
                }

                // remove question, if only one answer is added
                if(question.Answers.Count == 1)
                {
                    // A question with exactly one answer is dropped from the list, while one with
                    // none or with two or more is kept; nested questions already read under that
                    // answer stay in the list and still point to it.
                    _questionsList.Remove(question);
                }
            }

            else
            {
                // Empty elements and questions without a Text attribute are skipped along with all
                // their content, including any nested questions.
                Log.Error("Failed to parse (Question text missing or empty question) " + TVDA_INFORMATION_FILE);
                // skip element
                xmlReader.Skip();

            }
        }

        private void ReadAnswer(XmlReader xmlReader, ITVDAQuestion belongsToQuestion)
        {
            String answerText = null;
            if(0 < xmlReader.AttributeCount)
            {
                try
                {
                    answerText = xmlReader.GetAttribute("Text");
                }
                catch
                {
                }
            }

            // Unlike a question, an answer is accepted even as an empty element, as long as it has
            // text.
            if(!string.IsNullOrEmpty(answerText))
            {

                // create answer object
                ITVDAAnswer answer = new TVDAAnswer(answerText);
                // flag for loop-end
                bool endAnswerElement = false;

                // assign answer to question
                belongsToQuestion.AddAnswer(answer);

                // An empty answer element has no children, so the Skip below consumes it.
                if(!xmlReader.IsEmptyElement)
                {
                    // read "TVDAAnswer" tag
                    xmlReader.ReadStartElement("TVDAAnswer");

                    // read "ExcludesTVDA"- or "IncludesTVDAQuestion" tags
                    while(!endAnswerElement &&
                          (xmlReader.IsStartElement("ExcludesTVDA") ||
                           xmlReader.IsStartElement("IncludesTVDAQuestion")))
                    {
                        // ... "ExcludesTVDA" tag
                        if(xmlReader.IsStartElement("ExcludesTVDA"))
                        {
                            // The Name is added to the answer's excluded list; a missing or empty
                            // Name is ignored without logging.
                            if(0 < xmlReader.AttributeCount)
                            {
                                String tvdaName = null;
                                try
                                {
                                    tvdaName = xmlReader.GetAttribute("Name");
                                }
                                catch
                                {
                                }

                                if(!string.IsNullOrEmpty(tvdaName))
                                {
                                    answer.AddExcludedTVDA(tvdaName);
                                }
                            }
                            // Consumes the start tag, or the whole element when it is empty; any
                            // content is left for the skip loop below.
                            xmlReader.ReadStartElement("ExcludesTVDA");
                        }

                        // ... or "IncludesTVDAQuestion" tag
                        else
                        {
                            xmlReader.ReadStartElement("IncludesTVDAQuestion");
                            // Only a question placed directly inside the include element is read
                            // as depending on this answer.
                            if(xmlReader.IsStartElement("TVDAQuestion"))
                            {
                                // The current question and answer become the dependency of the
                                // nested question.
                                ReadQuestion(xmlReader, belongsToQuestion, answer);
                            }
                        }

                        // read unknown tags
                        while( !xmlReader.IsStartElement("Strings")
                            && !xmlReader.IsStartElement("TVDAQuestion")
                            && !xmlReader.IsStartElement("TVDAAnswer")
                            && !xmlReader.IsStartElement("ExcludesTVDA")
                            && !xmlReader.IsStartElement("IncludesTVDAQuestion")
                            && !xmlReader.EOF)
                        {

                            // end element?
                            if(IsEndElement("TVDAAnswer", xmlReader))
                            {
                                // The reader stays on the answer's end tag, and the skip loop in
                                // ReadQuestion reads past it.
                                endAnswerElement = true;
                                break;
                            }
                            else if(xmlReader.IsStartElement())
                            {
                                xmlReader.Skip();
                            }
                            else
                            {
                                xmlReader.Read();
                            }
                        }
                    }
                }
                else
                {
                    // skip element
                    xmlReader.Skip();
                }
            }

            else
            {
                Log.Error("Failed to parse (Answer text missing) " + TVDA_INFORMATION_FILE);
                // skip element
                xmlReader.Skip();
            }

        }

        /// <summary>
        /// Determines, if a XML tag is an end tag.
        /// </summary>
        /// <param name="name">Tag name</param>
        /// <param name="xmlReader">reader instance</param>
        /// <returns>true, if the tag is an end tag</returns>
        private bool IsEndElement(String name, XmlReader xmlReader)
        {
            // Name is the qualified name, so a tag with a namespace prefix would not match.
            if(xmlReader.Name == name && xmlReader.NodeType == XmlNodeType.EndElement)
            {
                return true;
            }
            else
                return false;
        }



        #endregion

        /// <summary>
        /// Replaces the string identifier by localized strings.
        /// </summary>
        private void ReplaceIdentifiers()
        {
            // Answers whose text equals this localized "please select" text are left as they are
            // rather than looked up.
            string plsSelect = new Loc("Project:PI_PLEASE_SELECT").Text;

            // The loop casts each item to TVDAQuestion, which holds because ReadQuestion only
            // creates that type.
            foreach(TVDAQuestion question in _questionsList)
            {
                if(question != null && question.QuestionText != null)
                {
                    String localizedQuestionText = null;
                    // The question text is still the identifier from the Text attribute, e.g.
                    // "Project:Q1", which resolves through the key built in ReadString.
                    if(_questionsAndAnswers.TryGetValue(question.QuestionText, out localizedQuestionText))
                    {
                        question.QuestionText = localizedQuestionText;

                        foreach(TVDAAnswer answer in question.Answers)
                        {
                            if(answer != null && answer.AnswerText != null && answer.AnswerText != plsSelect)
                            {
                                String localizedAnswerText = null;
                                if(_questionsAndAnswers.TryGetValue(answer.AnswerText, out localizedAnswerText))
                                {
                                    answer.AnswerText = localizedAnswerText;
                                }
                                else
                                {
                                    Log.Error("Failed to parse (Undefined identifier) " + TVDA_INFORMATION_FILE);
                                }
                            }

                        }
                    }
                    else
                    {
                        // When the question identifier is unknown, its answers are not translated
                        // either.
                        Log.Error("Failed to parse (Undefined identifier) " + TVDA_INFORMATION_FILE);
                    }
                }
            }
        }

        #endregion
    }
}
