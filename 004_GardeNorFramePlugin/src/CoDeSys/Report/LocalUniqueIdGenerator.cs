/*
 * Implements IUniqueIdGenerator explicitly on top of DefaultUniqueIdGenerator, forwarding every
 * member unchanged to the base class, so the inherited generator is usable through that interface.
 */
namespace GardeNor.Frame.Plugin.CoDeSys.Report
{
	using _3S.CoDeSys.Core.Objects;
	using _3S.CoDeSys.Utilities;

	internal class LocalUniqueIdGenerator : DefaultUniqueIdGenerator, IUniqueIdGenerator
	{
		void IUniqueIdGenerator.Reset()
		{
			 base.Reset();
		}

		long IUniqueIdGenerator.GetNext( bool remember )
		{
			 return base.GetNext( remember );
		}

		void IUniqueIdGenerator.Use( long id )
		{
			 base.Use( id );
		}

		bool IUniqueIdGenerator.IsUsed( long id )
		{
			 return base.IsUsed( id );
		}

		void IUniqueIdGenerator.RestoreFromString( string data )
		{
			 base.RestoreFromString( data );
		}

		string IUniqueIdGenerator.StoreToString()
		{
			 return base.StoreToString();
		}
	}
}
