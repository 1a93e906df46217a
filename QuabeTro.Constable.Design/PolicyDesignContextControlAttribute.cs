/*
 * Attribute that tags a class with a context name and description, at most once per class and
 * inherited by subclasses. Equals and GetHashCode both ignore case under the invariant culture, so
 * the attribute can serve as a dictionary key.
 */
using System;
using System.Globalization;

namespace QuabeTro.Constable.Design
{
	[AttributeUsage( AttributeTargets.Class, Inherited=true, AllowMultiple=false )]
	public sealed class PolicyDesignContextControlAttribute : Attribute
	{
		string _contextName;
		string _contextDescription;

		public PolicyDesignContextControlAttribute( string contextName, string contextDescription )
		{
			_contextName        = contextName;
			_contextDescription = contextDescription;
		}

		public string ContextName
		{
			get { return _contextName; }
		}
        
		public string ContextDescription
		{
			get { return _contextDescription; }
		}

		public override bool Equals(object obj)
		{
			PolicyDesignContextControlAttribute otherAttribute = obj as PolicyDesignContextControlAttribute;

			// The cast to object forces a reference check, so a null or non-attribute argument
			// returns false.
			if( (object)otherAttribute == null )
			{
				return false;
			}

			CultureInfo ci = CultureInfo.InvariantCulture;
            
			// String.Compare treats two nulls as equal and a null as less than any string, so a
			// null name matches only another null name.
			return 0==String.Compare( _contextName, otherAttribute._contextName, true, ci ) &&
				0==String.Compare( _contextDescription, otherAttribute._contextDescription, true, ci );
		}

		/// <summary>
		/// The hash ignores case as Equals does, so two equal attributes that differ in case
		/// produce the same hash.
		/// </summary>
		public override int GetHashCode()
		{
			return StringComparer.InvariantCultureIgnoreCase.GetHashCode(_contextName + _contextDescription);
		}
	}
}
