/*
 * Turns an AuthorizationPolicy into an XML document and back. SaveToFile writes a root element for
 * the policy, then the sections Roles, States, Actions, Properties, ActionRules and PropertyRules
 * in that order. LoadFromFile reads the four named sections into the new policy's collections
 * first, so that each rule element can find the objects it joins by their Ids. Every object, the
 * policy included, is built by CreateObject from its Type attribute and constructor arguments, and
 * SetProperties then copies the remaining attributes onto its properties. The static resolver is
 * shared by every call, so a load uses whatever resolver is set when it runs.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Xml;
using QuabeTro.Constable.Model;
using Action = QuabeTro.Constable.Model.Action;

namespace QuabeTro.Constable
{
	/// <summary>
	/// Reads and writes policy (.caze) files. Each object is an element with its type, its
	/// constructor arguments (the Id, or for a rule the Ids of the objects it joins) and its saved
	/// properties as attributes; the named objects come before the rules that refer to them.
	/// Static and meant for one thread: the designer swaps TypeResolver around each load.
	/// </summary>
	public sealed class AuthorizationPolicyLoader
	{
		internal const string TypeAttribute = "Type";
		private const string IdAttribute = "Id";
		/// <summary>
		/// NamedSections, NamedBaseTypes and the collections arrays in LoadFromFile and SaveToFile
		/// are matched by index: entry 1 is the States section, the State type and policy.States.
		/// Reordering one of them alone puts objects into the wrong collection.
		/// </summary>
		private static readonly string[] NamedSections = { "Roles", "States", "Actions", "Properties" };
		private static readonly Type[] NamedBaseTypes = { typeof(Role), typeof(State), typeof(Action), typeof(Property) };
		private static readonly Type[] IdArgumentTypes = { typeof(string) };
		/// <summary>
		/// The order must match both the ActionRule constructor, which GetConstructor finds by
		/// these types, and the order of the values built in LoadFromFile.
		/// </summary>
		private static readonly Type[] ActionRuleArgumentTypes = { typeof(Action), typeof(Role), typeof(State), typeof(State) };
		private static readonly Type[] PropertyRuleArgumentTypes = { typeof(Property), typeof(Role), typeof(State) };

		private static IPolicyLoaderTypeResolver _typeResolver;

		private AuthorizationPolicyLoader()
		{
		}

		/// <summary>
		/// Asked first for every object, and for a fallback when an object cannot be created.
		/// </summary>
		public static IPolicyLoaderTypeResolver TypeResolver
		{
			get { return _typeResolver; }
			set { _typeResolver = value; }
		}

		/// <summary>
		/// False for the constructor arguments, which are marked Hidden, and for properties that
		/// are not browsable.
		/// </summary>
		public static bool IsPropertySerializable(PropertyDescriptor property)
		{
			return property.IsBrowsable && property.SerializationVisibility != DesignerSerializationVisibility.Hidden;
		}

		public static AuthorizationPolicy LoadFromFile(string fileName)
		{
			XmlDocument document = new XmlDocument();
			document.Load(fileName);
			XmlElement root = document.DocumentElement;
			// The policy itself goes through CreateObject, so a resolver or a saved subclass type
			// can supply it; its collections are filled only afterwards.
			AuthorizationPolicy policy = (AuthorizationPolicy)CreateObject(root, typeof(AuthorizationPolicy),
				IdArgumentTypes, new object[] { root.GetAttribute(IdAttribute) });
			IList[] collections = { policy.Roles, policy.States, policy.Actions, policy.Properties };
			for (int i = 0; i < NamedSections.Length; i++)
			{
				foreach (XmlElement element in Elements(root, NamedSections[i]))
				{
					// Ids are not checked for uniqueness; a duplicate is added anyway, and later
					// Id lookups return the first object that has it.
					collections[i].Add(CreateObject(element, NamedBaseTypes[i], IdArgumentTypes, new object[] { element.GetAttribute(IdAttribute) }));
				}
			}
			foreach (XmlElement element in Elements(root, "ActionRules"))
			{
				// Lookup returns null for an Id that no object has, and that null is passed on to
				// the constructor, so a rule may load with a missing action, role or state.
				policy.ActionRules.Add(CreateObject(element, typeof(ActionRule), ActionRuleArgumentTypes, new object[] {
					Lookup(policy.Actions, element, "Action"), Lookup(policy.Roles, element, "Role"),
					Lookup(policy.States, element, "State"), Lookup(policy.States, element, "TargetState") }));
			}
			foreach (XmlElement element in Elements(root, "PropertyRules"))
			{
				policy.PropertyRules.Add(CreateObject(element, typeof(PropertyRule), PropertyRuleArgumentTypes, new object[] {
					Lookup(policy.Properties, element, "Property"), Lookup(policy.Roles, element, "Role"),
					Lookup(policy.States, element, "State") }));
			}
			return policy;
		}

		public static void SaveToFile(AuthorizationPolicy policy, string fileName)
		{
			XmlDocument document = new XmlDocument();
			// The arguments after the instance are attribute name and value pairs. IdOf gives null
			// for a missing reference, and WriteObject writes no attribute for a null value, so
			// such a rule loads back with null there.
			XmlElement root = WriteObject(document, document, "AuthorizationPolicy", policy, IdAttribute, policy.Id);
			IList[] collections = { policy.Roles, policy.States, policy.Actions, policy.Properties };
			for (int i = 0; i < NamedSections.Length; i++)
			{
				XmlElement section = WriteSection(root, NamedSections[i]);
				foreach (NamedObjectBase item in collections[i])
				{
					WriteObject(document, section, NamedBaseTypes[i].Name, item, IdAttribute, item.Id);
				}
			}
			XmlElement actionRules = WriteSection(root, "ActionRules");
			foreach (ActionRule rule in policy.ActionRules)
			{
				WriteObject(document, actionRules, "ActionRule", rule, "Action", IdOf(rule.Action), "Role", IdOf(rule.Role),
					"State", IdOf(rule.State), "TargetState", IdOf(rule.TargetState));
			}
			XmlElement propertyRules = WriteSection(root, "PropertyRules");
			foreach (PropertyRule rule in policy.PropertyRules)
			{
				WriteObject(document, propertyRules, "PropertyRule", rule, "Property", IdOf(rule.Property), "Role", IdOf(rule.Role),
					"State", IdOf(rule.State));
			}
			document.Save(fileName);
		}

		/// <summary>
		/// Creates the object through the resolver or its saved type, falls back through the
		/// resolver when that fails, and sets its saved properties.
		/// </summary>
		private static object CreateObject(XmlElement element, Type baseType, Type[] argumentTypes, object[] argumentValues)
		{
			// Keys are compared case-insensitively, so "type" and "Type" are the same entry, which
			// matches the case-insensitive property search in SetProperties.
			Hashtable values = new Hashtable(StringComparer.OrdinalIgnoreCase);
			foreach (XmlAttribute attribute in element.Attributes)
			{
				values[attribute.Name] = attribute.Value;
			}
			PolicyLoaderContext context = new PolicyLoaderContext(values, baseType, argumentTypes, argumentValues);
			// A resolver that returns null hands creation back to the normal path below.
			object instance = (_typeResolver == null) ? null : _typeResolver.CreateInstance(context);
			if (instance == null)
			{
				try
				{
					Type type = Type.GetType(context.AssemblyQualifiedTypeName, true);
					ConstructorInfo constructor = type.GetConstructor(argumentTypes);
					// A type that is not the expected model type, or has no constructor with these
					// argument types, is reported as a MissingMethodException so it reaches the
					// same catch as a type that fails to load.
					if (constructor == null || !baseType.IsAssignableFrom(type))
					{
						throw new MissingMethodException(type.FullName, ".ctor");
					}
					instance = constructor.Invoke(argumentValues);
				}
				catch (Exception ex)
				{
					// Without a resolver the exception propagates and the whole load stops. With
					// one, the cause is stored on the context first, so the fallback can see why
					// creation failed.
					if (_typeResolver == null)
					{
						throw;
					}
					context.Exception = ex;
					instance = _typeResolver.CreateFallbackInstance(context);
				}
			}
			// The constructor arguments are in values too, but SetProperties skips them because
			// their properties are Hidden.
			SetProperties(instance, values);
			return instance;
		}

		/// <summary>
		/// Sets each saved value on the writable, saved property of that name; others are skipped.
		/// </summary>
		private static void SetProperties(object instance, Hashtable values)
		{
			ISupportInitialize initialize = instance as ISupportInitialize;
			if (initialize != null)
			{
				// Wrapping the sets in BeginInit and EndInit lets an ISupportInitialize object
				// defer its own work until every saved property is set.
				initialize.BeginInit();
			}
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(instance);
			foreach (DictionaryEntry entry in values)
			{
				PropertyDescriptor property = properties.Find((string)entry.Key, true);
				// The Type attribute names the class, not a property, so it is excluded even if
				// the object has a writable property called Type.
				if (property != null && !property.IsReadOnly && IsPropertySerializable(property)
					&& !string.Equals(property.Name, TypeAttribute, StringComparison.OrdinalIgnoreCase))
				{
					// Values are written with invariant-culture conversion, so reading them back
					// the same way keeps numbers and dates independent of the machine's culture.
					property.SetValue(instance, property.Converter.ConvertFromInvariantString((string)entry.Value));
				}
			}
			if (initialize != null)
			{
				initialize.EndInit();
			}
		}

		private static XmlElement WriteObject(XmlDocument document, XmlNode parent, string name, object instance, params string[] arguments)
		{
			XmlElement element = document.CreateElement(name);
			parent.AppendChild(element);
			Type type = instance.GetType();
			// Only the simple assembly name is written, without version or key, so Type.GetType on
			// load binds to whatever version of that assembly it resolves.
			element.SetAttribute(TypeAttribute, type.FullName + ", " + type.Assembly.GetName().Name);
			for (int i = 0; i < arguments.Length; i += 2)
			{
				if (arguments[i + 1] != null)
				{
					element.SetAttribute(arguments[i], arguments[i + 1]);
				}
			}
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(instance))
			{
				object value = property.GetValue(instance);
				// A property is written only if its converter can turn a string back into a value,
				// since SetProperties restores it that way; others would not survive a save and
				// load.
				if (value != null && IsPropertySerializable(property) && property.Converter.CanConvertFrom(typeof(string)))
				{
					element.SetAttribute(property.Name, property.Converter.ConvertToInvariantString(value));
				}
			}
			return element;
		}

		private static XmlElement WriteSection(XmlElement root, string name)
		{
			// AppendChild returns the node it appended, so the new section is created, attached
			// and returned in one step.
			return (XmlElement)root.AppendChild(root.OwnerDocument.CreateElement(name));
		}

		private static IEnumerable Elements(XmlElement root, string section)
		{
			return root.SelectNodes(section + "/*");
		}

		private static object Lookup(NamedObjectCollectionBase collection, XmlElement element, string attribute)
		{
			return collection.LookupItemById(element.GetAttribute(attribute), false);
		}

		private static string IdOf(NamedObjectBase item)
		{
			return (item == null) ? null : item.Id;
		}
	}
}
