using System;

// Private Type

internal sealed class AppSettings
{
	/// <summary>
	/// A private constructor prevents instances of this holder type.
	/// </summary>
	private AppSettings()
	{}
}
