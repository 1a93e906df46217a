/*
 * Provides static argument checks that throw ArgumentNullException or ArgumentException, plus
 * helpers that turn null strings into empty ones and build NotSupportedException objects.
 */
using System;

/// <summary>
/// Provides validation helpers.
/// </summary>
internal sealed class ValidationHelper
{
	#region Ctor

	private ValidationHelper()
	{
	}

	#endregion

	#region Validations

	public static void ValidateNotNullArgument(object arg, string argName)
	{
		// argName is checked first, so a null name throws for "argName" even when arg is set.
		if (argName == null)
		{
			throw new ArgumentNullException("argName");
		}
		if (arg == null)
		{
			throw new ArgumentNullException(argName);
		}
	}

	public static void ValidateRequiredArgumentType(Type requiredType, Type currentType)
	{
		if (!requiredType.IsAssignableFrom(currentType))
		{
			throw new ArgumentException(requiredType.FullName + " compatibility required.");
		}
	}

	public static void ValidateRequiredArgumentType(object o, Type t)
	{
		if (!t.IsAssignableFrom(o.GetType()))
		{
			throw new ArgumentException(t.FullName + " compatibility required.");
		}
	}

	#endregion

	public static string EnsureNonNullString(string value)
	{
		if (value != null)
		{
			return value;
		}
		return string.Empty;
	}

	/// <summary>
	/// Builds the exception without throwing it, so the caller writes throw with the returned
	/// object.
	/// </summary>
	public static NotSupportedException GetNotSupportedException()
	{
		return GetNotSupportedException(null);
	}

	public static NotSupportedException GetNotSupportedException(string message)
	{
		return new NotSupportedException(message);
	}
}
