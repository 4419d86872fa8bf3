/*
 * Gives the plugin one static entry point for log messages and user prompts, and forwards each
 * call to a replaceable message store and a replaceable prompt implementation. Until
 * SetMessageSink and SetUserPromptSink are called, the private defaults discard every message and
 * answer prompts without showing anything. Code that runs before setup therefore keeps going with
 * fixed answers.
 */
using _3S.CoDeSys.Core;
using GardeNor.Frame.Plugin.Classic;

namespace GardeNor.Frame.Plugin
{
    public class UserMessage
    {
        /// <summary>
        /// The default store drops every info and error message.
        /// </summary>
        private class DefaultSink : ICoDeSysMessageStorage
        {
            public void AddInfo(string message) { }

            public void AddError(string message) { }
        }
        /// <summary>
        /// The default prompt shows nothing and returns fixed answers: OK for PromptWithCancel, Yes
        /// for PromptYesNoCancel, and index 0, the first option, for PromptMultipleChoice.
        /// </summary>
        private class DefaultUserPrompt : ICoDeSysUserPrompt
        {
            public void PromptError(string message)
            {
            }

            public PromptResult PromptWithCancel(string message)
            {
                return PromptResult.OK;
            }

            public PromptResult PromptYesNoCancel(string message)
            {
                return PromptResult.Yes;
            }

            public void PromptInformation(string message)
            {
            }

            public void PromptWarning(string message)
            {
            }

            public int PromptMultipleChoice(string message, string[] options)
            {
                return 0;
            }
        }

        /// <summary>
        /// Both fields are static and shared by every caller, with no locking. Replacing one
        /// affects every later call, and setting it to null makes the next forwarded call throw
        /// NullReferenceException.
        /// </summary>
        private static ICoDeSysMessageStorage sink = new DefaultSink();
        private static ICoDeSysUserPrompt userPrompt = new DefaultUserPrompt();

        public static void Info(string message)
        {
            sink.AddInfo(message);
        }

        public static void Error(string message)
        {
            sink.AddError(message);
        }

        public static void PromptError(string message)
        {
            userPrompt.PromptError(message);
        }

        public static void PromptInfo(string message)
        {
            userPrompt.PromptInformation(message);
        }

        public static void PromptWarning(string message)
        {
            userPrompt.PromptWarning(message);
        }

        public static PromptResult PromptWithCancel(string message)
        {
            return userPrompt.PromptWithCancel(message);
        }

        public static int PromptMultipleChoice(string message, string[] options)
        {
            return userPrompt.PromptMultipleChoice(message, options);
        }

        public static void SetMessageSink(ICoDeSysMessageStorage messageSink)
        {
            sink = messageSink;
        }

        public static void SetUserPromptSink(ICoDeSysUserPrompt userPromptSink)
        {
            userPrompt = userPromptSink;
        }

        /// <summary>
        /// Returns whichever prompt is current, including the silent default. A caller can keep it
        /// and restore it after swapping in a temporary prompt.
        /// </summary>
        public static ICoDeSysUserPrompt GetUserPromptSink()
        {
            return userPrompt;
        }

        public static PromptResult PromptYesNoCancel(string message)
        {
            return userPrompt.PromptYesNoCancel(message);
        }
    }
}
