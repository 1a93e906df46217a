using System;
using System.Collections;

namespace QuabeTro.Constable
{
	/// <summary>
	/// What the loader knows of one object it is about to create from a policy file.
	/// </summary>
	public interface IPolicyLoaderContext
	{
		string AssemblyName { get; }
		/// <summary>The full type name without the assembly.</summary>
		string TypeName { get; }
		string AssemblyQualifiedTypeName { get; }
		/// <summary>The model type the object must be: AuthorizationPolicy, Role, State, Action, Property, ActionRule or PropertyRule.</summary>
		Type BaseType { get; }
		Type[] ConstructorArgumentTypes { get; }
		object[] ConstructorArgumentValues { get; }
		/// <summary>Every attribute saved for the object, Type included, by case-insensitive name.</summary>
		Hashtable PropertyValues { get; }
		/// <summary>Why the object could not be created normally; null before that.</summary>
		Exception Exception { get; }
	}
}
