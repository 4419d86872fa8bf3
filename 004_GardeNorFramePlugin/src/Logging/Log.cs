/*
 * Static facade that forwards error logging and disposal to one shared ILogging set through
 * SetLogger; while no logger is set, every call does nothing.
 */
namespace GardeNor.Frame.Plugin.Logging
{
    public class Log
    {
        /// <summary>
        /// SetLogger overwrites this without disposing the previous logger.
        /// </summary>
        private static ILogging logger;

        public static void SetLogger( ILogging theLogger )
        {
            logger = theLogger;
        }

        public static void Error( string message )
        {
            if( logger != null )
                logger.Error( message );
        }

        public static void Error( System.Exception ex )
        {
            if( logger != null )
                logger.Error( ex );
        }

        public static void Dispose()
        {
            if( logger != null )
                logger.Dispose();
        }

        public static void Error( string message, System.Exception exception )
        {
            if( logger != null )
                logger.Error( message, exception );
        }
    }
}
