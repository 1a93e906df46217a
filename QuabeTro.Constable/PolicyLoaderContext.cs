/*
 * Holds what the policy loader knows of one saved object: its property values as read, the
 * expected base type, and the constructor argument types and values. The type name is taken once
 * from the value stored under AuthorizationPolicyLoader.TypeAttribute, and AssemblyName and
 * TypeName split it at its first comma. Exception is the only writable member, and it records a
 * failure for this object.
 */
using System;
using System.Collections;

namespace QuabeTro.Constable
{
	/// <summary>
	/// The loader's description of one saved object.
	/// </summary>
	internal sealed class PolicyLoaderContext : IPolicyLoaderContext
	{
		private string _assemblyQualifiedTypeName;
		private Type _baseType;
		private Type[] _constructorArgumentTypes;
		private object[] _constructorArgumentValues;
		private Hashtable _propertyValues;
		private Exception _exception;

		public PolicyLoaderContext(Hashtable propertyValues, Type baseType, Type[] constructorArgumentTypes, object[] constructorArgumentValues)
		{
			_propertyValues = propertyValues;
			_assemblyQualifiedTypeName = (string)propertyValues[AuthorizationPolicyLoader.TypeAttribute];
			_baseType = baseType;
			_constructorArgumentTypes = constructorArgumentTypes;
			_constructorArgumentValues = constructorArgumentValues;
		}

		public string AssemblyName
		{
			get
			{
				// For "A.B, Asm" this gives "Asm", and a name without a comma gives an empty
				// string.
				int comma = _assemblyQualifiedTypeName.IndexOf(',');
				return (comma < 0) ? string.Empty : _assemblyQualifiedTypeName.Substring(comma + 1).Trim();
			}
		}

		public string TypeName
		{
			// Takes the text before the first comma, so both "A.B, Asm" and "A.B" give "A.B".
			get { return _assemblyQualifiedTypeName.Split(',')[0].Trim(); }
		}

		public string AssemblyQualifiedTypeName
		{
			get { return _assemblyQualifiedTypeName; }
		}

		public Type BaseType
		{
			get { return _baseType; }
		}

		public Type[] ConstructorArgumentTypes
		{
			get { return _constructorArgumentTypes; }
		}

		public object[] ConstructorArgumentValues
		{
			get { return _constructorArgumentValues; }
		}

		public Hashtable PropertyValues
		{
			get { return _propertyValues; }
		}

		public Exception Exception
		{
			get { return _exception; }
			set { _exception = value; }
		}
	}
}
