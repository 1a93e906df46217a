/*
 * Static argument checks that throw ArgumentNullException or ArgumentException, plus helpers that
 * turn a null string into an empty one and build a NotSupportedException.
 */
using System;

internal sealed class ValidationHelper
{
	internal static void ValidateNotNullArgument (object arg, string argName)
	{
		// The name is checked first, so a call without a name reports "argName" rather than a null
		// parameter name.
		if (argName == null)
			throw new ArgumentNullException ("argName");

		if (arg == null)
			throw new ArgumentNullException (argName);
	}

	internal static void ValidateRequiredArgumentType( Type requiredType, Type currentType )
	{
		// Passes when currentType equals requiredType, derives from it or implements it; a null
		// currentType fails.
		if (!requiredType.IsAssignableFrom( currentType ) )
		{
			throw new ArgumentException( requiredType.FullName + " compatibility required." );
		}
	}

	internal static void ValidateRequiredArgumentType( object o, Type t )
	{
		// The object must not be null, since GetType is called on it.
		if (!t.IsAssignableFrom( o.GetType() ))
		{
			throw new ArgumentException( t.FullName + " compatibility required." );
		}
	}                        

	internal static string EnsureNonNullString( string value )
	{
		if( value != null )
		{
			return value;
		}

		return string.Empty;
	}

	internal static NotSupportedException GetNotSupportedException()
	{
		return GetNotSupportedException((string)null);
	}

	internal static NotSupportedException GetNotSupportedException(string message)
	{
		return new NotSupportedException(message);
	}

	private ValidationHelper()
	{
	}
}
