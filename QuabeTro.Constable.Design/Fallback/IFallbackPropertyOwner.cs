/*
 * Declares a contract for objects whose properties are read, written and listed by name, with a
 * read-only check per name and a type name.
 */
namespace QuabeTro.Constable.Design.Fallback
{
	/// <summary>
	/// An owner of properties.
	/// </summary>
	public interface IFallbackPropertyOwner
	{
		void   SetPropertyValue( string propertyName, object propertyValue );
		object GetPropertyValue( string propertyName );
		bool   IsPropertyReadOnly( string propertyName );
		string[] GetPropertyNames();
		string OriginalTypeName
		{
			get;
		}
	}
}
