/*
 * Provides a uniquely named temporary folder under the system temp path, created on the first read
 * of Directory and deleted recursively on Dispose. Before deleting, Dispose clears the read-only
 * flag on the folder's top-level files, since Directory.Delete can fail on read-only files, and IO
 * errors are logged rather than thrown.
 */
using System;
using System.Linq;
using System.Security;
using GardeNor.Frame.Plugin.Logging;
using System.IO;

namespace GardeNor.Frame.Plugin.Util
{
    public class DisposableFolder : IDisposable
    {
        private string path = string.Empty;

        public string Directory
        {
            get
            {
                // An empty path means the folder has not been created yet.
                if( path.Length == 0 )
                {
                    // The trailing separator lets callers append a file name directly.
                    this.path = Path.GetTempPath() + @"DisposableDirectory_" + Guid.NewGuid() + Path.DirectorySeparatorChar;
                    System.IO.Directory.CreateDirectory( path );
                }
                return path;
            }
        }

        public void Dispose()
        {
            try
            {
                // If Directory was never read, nothing exists and Dispose does nothing.
                if( path.Length > 0 )
                {
                    string[] files = System.IO.Directory.GetFiles( path );
                    files.ToList().ForEach( file => new FileInfo( file ).IsReadOnly = false );
                    System.IO.Directory.Delete( path, true );
                }
            }
            catch( IOException e )
            {
                // Path is non-empty here, so reading Directory returns the existing folder instead
                // of creating a new one.
                Log.Error( "Could not delete temporary folder: " + Directory, e );
            }
        }
    }
}
