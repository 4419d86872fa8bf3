/*
 * Appends error messages, and exception text when one is given, as timestamped lines to a text
 * file. Every Error overload leads to Write, which skips an empty file name, creates the file if
 * it is missing, then opens, appends to and closes it for each line. Because no handle stays open
 * between calls, Dispose has nothing to release.
 */
using System;
using System.IO;

namespace GardeNor.Frame.Plugin.Logging
{
    public class DefaultLogger : ILogging, IDisposable
    {
        private readonly string fileName;

        public DefaultLogger( string fileName )
        {
            this.fileName = fileName;
        }

        public void Error( string message )
        {
            Error( message, null );
        }

        public void Error( string message, Exception exception )
        {
            Write( message );

            // The exception's full text goes on its own timestamped line, after the message.
            if( exception != null )
            {
                Write( exception.ToString() );
            }
        }

        public void Error( Exception exception )
        {
            Error( "Exception:", exception );
        }

        public void Dispose()
        {
        }

        private void Write( String message )
        {
            if( fileName.Length == 0 )
                return;

            CreateFile();

            using( StreamWriter w = File.AppendText( fileName ) )
            {
                // The local time is formatted with the current culture.
                string logMessage = String.Format( "{0} : {1}", DateTime.Now, message );

                w.WriteLine( logMessage );
                w.Flush();
            }
        }

        private void CreateFile()
        {
            if( !File.Exists( fileName ) )
            {
                using( File.Create( fileName ) )
                {
                }
            }
        }
    }
}
