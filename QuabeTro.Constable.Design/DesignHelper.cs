using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Reflection;

using System.Runtime.Serialization.Formatters.Binary;

using QuabeTro.Constable.Design.Cloning;

using QuabeTro.Design;
using QuabeTro.Design.Clipboard;
using QuabeTro.Design.Persistence;

using System.Drawing;

using QuabeTro.Constable.Design.Fallback;
using QuabeTro.Constable.Model;

using QuabeTro.Constable.Design.Forms;

using QuabeTro.ComponentModel;
using QuabeTro.Constable;
using QuabeTro.Constable.Design.TypeInfos;
using QuabeTro.Constable.Design.Clipboard;
using QuabeTro.Constable.Design.Persistence;

namespace QuabeTro.Constable.Design
{
  /// <summary>
  /// Provides helper methods for constable designers.
  /// </summary>
  public sealed class DesignHelper
  {
    /// <summary>
    /// Filled lazily on the first GetCloningHandler call, keyed by exact model type; lookups walk
    /// base types to find a match.
    /// </summary>
    private static Hashtable _cloningNamedObjectHandlers;
    private static PersistentStore _defaultStore;
    private static readonly object[] EmptyObjectArray = new object[] { };
    private static PropertyInfo _ownerInternalPropertyInfo;

    /// <summary>
    /// Runs once before first use of DesignHelper, so every type info and clipboard handler is
    /// registered before any designer asks for them.
    /// </summary>
    static DesignHelper()
    {
      Context.Registry.RegisterTypeInfo(new PolicyTypeInfo());
      Context.Registry.RegisterTypeInfo(new ActionTypeInfo());
      Context.Registry.RegisterTypeInfo(new ActionCollectionTypeInfo());
      Context.Registry.RegisterTypeInfo(new ActionRuleTypeInfo());
      Context.Registry.RegisterTypeInfo(new ActionRuleCollectionTypeInfo());
      Context.Registry.RegisterTypeInfo(new PropertyTypeInfo());
      Context.Registry.RegisterTypeInfo(new PropertyCollectionTypeInfo());
      Context.Registry.RegisterTypeInfo(new PropertyRuleTypeInfo());
      Context.Registry.RegisterTypeInfo(new PropertyRuleCollectionTypeInfo());
      Context.Registry.RegisterTypeInfo(new RoleTypeInfo());
      Context.Registry.RegisterTypeInfo(new RoleCollectionTypeInfo());
      Context.Registry.RegisterTypeInfo(new StateTypeInfo());
      Context.Registry.RegisterTypeInfo(new StateCollectionTypeInfo());

      AppClipboard.RegisterHandler(typeof(Role), new RoleClipboardHandler());
      AppClipboard.RegisterHandler(typeof(State), new StateClipboardHandler());
      AppClipboard.RegisterHandler(typeof(Model.Action), new ActionClipboardHandler());
      AppClipboard.RegisterHandler(typeof(Property), new PropertyClipboardHandler());
      AppClipboard.RegisterHandler(typeof(ActionRule), new ActionRuleClipboardHandler());
      // Each model type maps to one handler; registering a second handler for the same type goes
      // through AppClipboard's own rules.
      AppClipboard.RegisterHandler(typeof(PropertyRule), new PropertyRuleClipboardHandler());
      AppClipboard.RegisterHandler(typeof(AuthorizationPolicy), new PolicyClipboardHandler());
    }

    /// <summary>
    /// Creates new instance of DesignHelper.
    /// </summary>
    private DesignHelper() { }

    /// <summary>
    /// Registers intrisic extension methods, such as converters or data generators for Constable design types.
    /// This method should be called at the beginning of every application to make sure the Constable design types are displayed correctly.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void RegisterIntrinsicExtensions()
    {
    }

    /// <summary>
    /// Shows given url in the Internet browser.
    /// Does not throw exceptions, but displays error messages in case the url is invalid etc.
    /// </summary>
    public static bool ShowUrl(string url)
    {
      ValidationHelper.ValidateNotNullArgument(url, "url");

      try
      {
        // The wait cursor is reset in the finally block, so a failed start still restores the
        // default cursor.
        Cursor.Current = Cursors.WaitCursor;

        ProcessStartInfo startInfo = new ProcessStartInfo(url);
        startInfo.UseShellExecute = true;
        // Mono's shell execute finds the desktop's url handler but never runs it, so on Unix
        // the url goes to that handler, xdg-open, directly.
        if (Environment.OSVersion.Platform == PlatformID.Unix)
        {
          startInfo = new ProcessStartInfo("xdg-open", "\"" + url + "\"");
          startInfo.UseShellExecute = false;
        }
        // Shell execute lets the system pick the handler for the url; any failure is reported
        // through ShowError and turned into a false result.
        Process.Start(startInfo);

        return true;
      }
      catch (Exception ex)
      {
        ShowError(ex);
        return false;
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// Returns pretty display name (e.g. custom naming conventions are applied) for the given instance.
    /// </summary>
    public static string GetTypeDisplayName(object instance)
    {
      if (instance == null)
        return String.Empty;

      return GetTypeDisplayName(instance.GetType());
    }

    /// <summary>
    /// Returns pretty display name (e.g. custom naming conventions are applied) for the given type.
    /// </summary>
    public static string GetTypeDisplayName(Type type)
    {
      if (type == null)
        return String.Empty;

      return DesignHelper.GetTypeDisplayName(type.Name);
    }

    /// <summary>
    /// Converts the given literal C# identifier to a more readable form.
    /// </summary>
    public static string GetTypeDisplayName(string typeName)
    {
      if (typeName == null)
        return String.Empty;

      // Inserts a space before every upper-case letter except the first. For example,
      // "ActionRuleCollection" becomes "Action Rule Collection", and "ABC" becomes "A B C".
      StringBuilder result = new StringBuilder(typeName.Length);

      for (int n = 0; n < typeName.Length; n++)
      {
        char ch = typeName[n];

        if (n > 0 && char.IsUpper(ch))
          result.Append(' ');
        result.Append(ch);
      }

      return result.ToString();
    }

    /// <summary>
    /// Gets a small class image, from the application or (as default) from the designer library.
    /// </summary>
    internal static Image GetSmallResourceImage(string resourceId)
    {
      return Context.SmallImageList.Images[GetSmallResourceImageIndex(resourceId)];
    }

    /// <summary>
    /// Gets the small class image index in Context.SmallImageList, for the application or (as default) designer library resource.
    /// </summary>
    internal static int GetSmallResourceImageIndex(string resourceId)
    {
      ValidationHelper.ValidateNotNullArgument(resourceId, "resourceId");

      int index = Context.GetSmallImageIndex(resourceId);
      // An unknown id is loaded from the designer's own resources and added to the shared list, so
      // later calls find it by index.
      if (index < 0)
        index = Context.AddSmallImage(GetPrivateResourceImage(resourceId), resourceId);

      return index;
    }

    /// <summary>
    /// Gets a private designer resource.
    /// </summary>
    internal static Image GetPrivateResourceImage(string resourceId)
    {
      string qualifiedResourceId = "Images." + resourceId;
      return Context.GetResourceImage(qualifiedResourceId);
    }

    /// <summary>
    /// Copies all writable, serializable properties of the source model
    /// to the matching properties of the target model.
    /// </summary>
    public static void CopyProperties(object source, object target)
    {
      ValidationHelper.ValidateNotNullArgument(source, "source");
      ValidationHelper.ValidateNotNullArgument(target, "target");

      PropertyDescriptorCollection sourceProperties = TypeDescriptor.GetProperties(source);
      PropertyDescriptorCollection targetProperties = TypeDescriptor.GetProperties(target);


      // Properties are matched by name, ignoring case, and copied only when the types are equal,
      // the target is writable and the target is serializable. Values are assigned as they are, so
      // reference values end up shared between source and target.
      foreach (PropertyDescriptor sourceProperty in sourceProperties)
      {
        // search for matching property
        PropertyDescriptor targetProperty = targetProperties.Find(sourceProperty.Name, true);
        if (targetProperty != null && CanCopyProperty(sourceProperty, targetProperty))
        {
          object value = sourceProperty.GetValue(source);
          targetProperty.SetValue(target, value);
        }
      }
    }

    private static bool CanCopyProperty(PropertyDescriptor source, PropertyDescriptor target)
    {
      return
            source.PropertyType.Equals(target.PropertyType) &&
            !target.IsReadOnly &&
            AuthorizationPolicyLoader.IsPropertySerializable(target);
    }

    /// <summary>
    /// Gets the cloning handler for the given instance. 
    /// <c>null</c> is returned if no handler can be found.
    /// </summary>
    public static CloningNamedObjectHandler GetCloningHandler(object instance)
    {
      NamedObjectBase namedObject = instance as NamedObjectBase;
      if (namedObject == null)
        return null;

      return GetCloningHandler(namedObject.GetType());
    }

    /// <summary>
    /// Gets the cloning handler for the given instance. 
    /// <c>null</c> is returned if no handler can be found.
    /// </summary>
    public static CloningNamedObjectHandler GetCloningHandler(Type namedObjectType)
    {
      if (_cloningNamedObjectHandlers == null)
      {
        _cloningNamedObjectHandlers = new Hashtable();

        _cloningNamedObjectHandlers.Add(typeof(Role), new CloningRoleHandler());
        _cloningNamedObjectHandlers.Add(typeof(State), new CloningStateHandler());
        _cloningNamedObjectHandlers.Add(typeof(Model.Action), new CloningActionHandler());
        _cloningNamedObjectHandlers.Add(typeof(Property), new CloningPropertyHandler());
      }

      Type type = namedObjectType;
      CloningNamedObjectHandler retValue = null;
      // The walk stops at the first abstract type, so a handler registered on an abstract base is
      // never found. It also stops at the first hit, so the most derived registered type wins.
      while (retValue == null && type != null && !type.IsAbstract)
      {
        retValue = _cloningNamedObjectHandlers[type] as CloningNamedObjectHandler;
        type = type.BaseType;
      }

      return retValue;
    }

    /// <summary>
    /// Shows the given policy to the user.
    /// </summary>
    public static void ShowNewPolicyWindow(AuthorizationPolicy policy, bool markDirty)
    {
      ValidationHelper.ValidateNotNullArgument(policy, "policy");

      PolicyDocument document = new PolicyDocument(DesignHelper.GetDefaultPolicyStore(), policy);

      if (markDirty)
        document.MarkDirty();

      PolicyDesignForm form = new PolicyDesignForm();
      form.Show();
      // The document is assigned after Show, so the form is already on screen when it receives the
      // policy.
      form.PolicyDocument = document;
    }

    /// <summary>
    /// Creates a clone of the specified policy, using serialization operations.
    /// </summary>
    public static AuthorizationPolicy ClonePolicy(AuthorizationPolicy policy)
    {
      ValidationHelper.ValidateNotNullArgument(policy, "policy");

      try
      {
        using (Stream stream = new MemoryStream())
        {
          // The policy graph must be fully serializable; any failure is rethrown as
          // InvalidOperationException with the original as the inner exception.
          BinaryFormatter formatter = new BinaryFormatter();
          formatter.Serialize(stream, policy);
          stream.Seek(0, SeekOrigin.Begin);
          return (AuthorizationPolicy)formatter.Deserialize(stream);
        }
      }
      catch (Exception ex)
      {
        throw new InvalidOperationException(ResHelper.GetString("Err.CannotClonePolicy", ex.Message), ex);
      }
    }

    internal static string DesignerWindowCaption
    {
      get { return ResHelper.GetString("Info.WindowCaption"); }
    }

    internal static object CreateFallbackPolicyObject(Type baseType, IPolicyLoaderContext context)
    {
      object retValue = null;

      // Works on a copy, so renaming the Type key below never alters the loader context's own
      // table.
      Hashtable propValues = (Hashtable)context.PropertyValues.Clone();
      // Rules take their model objects from the constructor arguments by type. The second State
      // argument of an action rule is the target state, found with occurrence 2.
      if (baseType.Equals(typeof(ActionRule)))
        retValue = new FallbackActionRule(
            context.AssemblyQualifiedTypeName, 
            propValues, 
            (Model.Action)DesignHelper.GetConstructorArgumentValueForType(typeof(Model.Action), context.ConstructorArgumentTypes, context.ConstructorArgumentValues),
            (Role)DesignHelper.GetConstructorArgumentValueForType(typeof(Role), context.ConstructorArgumentTypes, context.ConstructorArgumentValues),
            (State)DesignHelper.GetConstructorArgumentValueForType(typeof(State), context.ConstructorArgumentTypes, context.ConstructorArgumentValues),
            (State)DesignHelper.GetConstructorArgumentValueForType(typeof(State), context.ConstructorArgumentTypes, context.ConstructorArgumentValues, 2),
            true, true);
      else if (baseType.Equals(typeof(PropertyRule)))
        retValue = new FallbackPropertyRule(
            context.AssemblyQualifiedTypeName, 
            propValues, 
            (Property)DesignHelper.GetConstructorArgumentValueForType(typeof(Property), context.ConstructorArgumentTypes, context.ConstructorArgumentValues),
            (Role)DesignHelper.GetConstructorArgumentValueForType(typeof(Role), context.ConstructorArgumentTypes, context.ConstructorArgumentValues),
            (State)DesignHelper.GetConstructorArgumentValueForType(typeof(State), context.ConstructorArgumentTypes, context.ConstructorArgumentValues),
            true, true);
      else if (baseType.Equals(typeof(Role)))
        retValue = new FallbackRole(context.AssemblyQualifiedTypeName, propValues, (string)DesignHelper.GetConstructorArgumentValueForType(typeof(string), context.ConstructorArgumentTypes, context.ConstructorArgumentValues));
      else if (baseType.Equals(typeof(State)))
        retValue = new FallbackState(context.AssemblyQualifiedTypeName, propValues, (string)DesignHelper.GetConstructorArgumentValueForType(typeof(string), context.ConstructorArgumentTypes, context.ConstructorArgumentValues));
      else if (baseType.Equals(typeof(Model.Action)))
        retValue = new FallbackAction(context.AssemblyQualifiedTypeName, propValues, (string)DesignHelper.GetConstructorArgumentValueForType(typeof(string), context.ConstructorArgumentTypes, context.ConstructorArgumentValues));
      else if (baseType.Equals(typeof(Property)))
        retValue = new FallbackProperty(context.AssemblyQualifiedTypeName, propValues, (string)DesignHelper.GetConstructorArgumentValueForType(typeof(string), context.ConstructorArgumentTypes, context.ConstructorArgumentValues));
      else if (baseType.Equals(typeof(AuthorizationPolicy)))
        retValue = new FallbackPolicy(context.AssemblyQualifiedTypeName, propValues, (string)DesignHelper.GetConstructorArgumentValueForType(typeof(string), context.ConstructorArgumentTypes, context.ConstructorArgumentValues));

      // The fallback object already received propValues, so moving Type to OriginalType here
      // changes the table that object holds. An existing OriginalType is kept as it is.
      if (retValue != null)
      {
        // move the "Type" attribute to "OriginalType"
        if (propValues.ContainsKey(Names.Properties.Type) && !propValues.ContainsKey(Names.Properties.OriginalType))
        {
          string originalType = (string)propValues[Names.Properties.Type];
          propValues.Remove(Names.Properties.Type);
          propValues.Add(Names.Properties.OriginalType, originalType);
        }

        return retValue;
      }

      // Base types without a fallback class are built from the context's own constructor
      // arguments.
      return DesignHelper.CreateInstance(baseType, context.ConstructorArgumentTypes, context.ConstructorArgumentValues);
    }

    internal static object GetConstructorArgumentValueForType(Type type, Type[] ctorArgTypes, object[] ctorArgValues)
    {
      return GetConstructorArgumentValueForType(type, ctorArgTypes, ctorArgValues, 1);
    }

    internal static object GetConstructorArgumentValueForType(Type type, Type[] ctorArgTypes, object[] ctorArgValues, int occurrenceOrder)
    {
      ValidationHelper.ValidateNotNullArgument(type, "type");
      ValidationHelper.ValidateNotNullArgument(ctorArgTypes, "ctorArgTypes");
      ValidationHelper.ValidateNotNullArgument(ctorArgValues, "ctorArgValues");

      if (ctorArgTypes.Length != ctorArgValues.Length)
        throw new InvalidOperationException(ResHelper.GetString("Err.ArgumentTypesAndValuesArrayMismatch"));

      // occurrence counts matches from 1, so occurrenceOrder 1 means the first argument whose
      // type is assignable to type. Null entries in ctorArgTypes are skipped.
      int occurrence = 1;
      for (int index = 0; index < ctorArgTypes.Length; index++)
        if (ctorArgTypes[index] != null && type.IsAssignableFrom(ctorArgTypes[index]))
        {
          if (occurrence == occurrenceOrder)
            return ctorArgValues[index];

          occurrence++;
        }

      // Reached when fewer than occurrenceOrder arguments match.
      throw new InvalidOperationException(ResHelper.GetString("Err.NoFeasibleTypeFoundInTypeArray", type.FullName, DesignHelper.GetTypeNamesString(ctorArgTypes)));
    }

    /// <summary>
    /// Creates a new <see cref="ActionRule"/> instance of the given type, with the supplied constructor arguments.
    /// </summary>
    public static ActionRule CreateActionRuleInstance(Type type, Model.Action action, Role role, State state, State targetState)
    {
      ValidationHelper.ValidateNotNullArgument(type, "type");
      ValidationHelper.ValidateRequiredArgumentType(typeof(ActionRule), type);
      ValidationHelper.ValidateNotNullArgument(action, "action");
      ValidationHelper.ValidateNotNullArgument(role, "role");
      ValidationHelper.ValidateNotNullArgument(state, "state");
      ValidationHelper.ValidateNotNullArgument(targetState, "targetState");

      return (ActionRule)DesignHelper.CreateInstance(
          type,
          new Type[] { typeof(Model.Action), typeof(Role), typeof(State), typeof(State) },
          new object[] { action, role, state, targetState });
    }

    /// <summary>
    /// Creates a new <see cref="PropertyRule"/> instance of the given type, with the supplied constructor arguments.
    /// </summary>
    public static PropertyRule CreatePropertyRuleInstance(Type type, Property property, Role role, State state)
    {
      ValidationHelper.ValidateNotNullArgument(type, "type");
      ValidationHelper.ValidateRequiredArgumentType(typeof(PropertyRule), type);
      ValidationHelper.ValidateNotNullArgument(property, "property");
      ValidationHelper.ValidateNotNullArgument(role, "role");
      ValidationHelper.ValidateNotNullArgument(state, "state");

      return (PropertyRule)DesignHelper.CreateInstance(
          type,
          new Type[] { typeof(QuabeTro.Constable.Model.Property), typeof(Role), typeof(State) },
          new object[] { property, role, state });
    }

    /// <summary>
    /// Creates a new instance of the given type, with the supplied constructor arguments.
    /// </summary>
    public static object CreateInstance(Type type, Type[] ctorArgTypes, object[] ctorArgValues)
    {
      ConstructorInfo ctor = type.GetConstructor(ctorArgTypes);
      if (ctor == null)
        throw new InvalidOperationException(ResHelper.GetString("Err.RequiredConstructorNotFound", DesignHelper.GetTypeNamesString(ctorArgTypes), type.AssemblyQualifiedName));

      // Any exception thrown inside the constructor surfaces wrapped in TargetInvocationException.
      return ctor.Invoke(ctorArgValues);
    }

    private static string GetTypeNamesString(Type[] types)
    {
      if (types == null || types.Length == 0)
        return "()";

      StringBuilder retValue = new StringBuilder();
      foreach (Type type in types)
      {
        if (type == null)
          retValue.Append("(unknown)");
        else
          retValue.Append(type.FullName);

        retValue.Append(", ");
      }
      string s = retValue.ToString();
      // Removes the trailing ", ". For example, two types give "(System.String, System.Int32)".
      s = s.Substring(0, s.Length - 2);
      return "(" + s + ")";
    }

    #region type selection and registration

    /// <summary>
    /// Selects a type derived from <paramref name="baseType"/>.
    /// If multiple derived types are found, user is prompted with a selection dialog.
    /// </summary>
    public static Type SelectType(IWin32Window dialogOwner, Type baseType)
    {
      QuabeTro.Design.TypeInfo[] typeInfos = null;

      try
      {
        Cursor.Current = Cursors.WaitCursor;

        typeInfos = Context.GetAvailableTypeInfos(baseType, DesignHelper.GetAssemblyFilterUsedForSelectType(), DesignHelper.GetTypeFilterUsedForSelectType());
        if (typeInfos == null || typeInfos.Length == 0)
        {
          // The cursor is reset before the error dialog so the dialog does not show a wait cursor;
          // finally resets it again on every path.
          Cursor.Current = Cursors.Default;
          DesignHelper.ShowError(ResHelper.GetString("Info.NoTypesAvailable", baseType.FullName));
          return null;
        }
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }

      QuabeTro.Design.TypeInfo result = typeInfos[0];
      // A single candidate is returned without showing a dialog.
      if (typeInfos.Length > 1)
      {
        using (TypeInfoSelectorForm dlg = new TypeInfoSelectorForm(typeInfos))
        {
          if (dlg.ShowDialog(dialogOwner) != DialogResult.OK)
            return null;

          result = dlg.SelectedTypeInfo;
        }
      }

      return result.Type;
    }

    /// <summary>
    /// Gets the type filter <see cref="TypeFilterDelegate"/> used in <see cref="SelectType"/> method.
    /// </summary>
    public static QuabeTro.Design.Context.TypeFilterDelegate GetTypeFilterUsedForSelectType()
    {
      return IsPublicCreatableNonFallbackTypeFilter;
    }

    /// <summary>
    /// Gets the assembly filter <see cref="AssemblyFilterDelegate"/> used in <see cref="SelectType"/> method.
    /// </summary>
    public static Context.AssemblyFilterDelegate GetAssemblyFilterUsedForSelectType()
    {
      return Context.IsNonSystemAssemblyFilter;
    }

    private static bool IsPublicCreatableNonFallbackTypeFilter(Assembly assembly, Type baseType, Type currentType)
    {
      if (!Context.IsPublicCreatableTypeFilter(assembly, baseType, currentType))
        return false;

      // Fallback classes stand in for types that could not be loaded, so the user is never offered
      // them.
      return !typeof(IFallbackPropertyOwner).IsAssignableFrom(currentType);
    }

    #endregion

    #region new object creation stuff

    /// <summary>
    /// Creates a <see cref="QuabeTro.Constable.Model.NamedObjectBase"/> instance of a specific type.
    /// </summary>
    public static NamedObjectBase CreateNewNamedObjectNoPrompt(Type objectType)
    {
      ValidationHelper.ValidateNotNullArgument(objectType, "objectType");

      // The new object's name is the type's own Name.
      return (NamedObjectBase)CreateInstance(objectType, new Type[] { typeof(string) }, new object[] { objectType.Name });
    }

    /// <summary>
    /// Shows a selection dialog to user to select a type derived from <paramref name="objectType"/>, then
    /// creates a new <see cref="QuabeTro.Constable.Model.NamedObjectBase"/> instance of it.
    /// </summary>
    /// <param name="objectType">Type that is assignable from the selected type.</param>
    public static NamedObjectBase CreateNewNamedObject(IWin32Window dialogOwner, Type objectType)
    {
      ValidationHelper.ValidateNotNullArgument(objectType, "objectType");

      Type type = DesignHelper.SelectType(dialogOwner, objectType);
      if (type != null)
        return (NamedObjectBase)CreateInstance(type, new Type[] { typeof(string) }, new object[] { type.Name });

      return null;
    }

    /// <summary>
    /// Automatically generates a unique (within the scope of the given collection) id for a new object to be added to the collection.
    /// </summary>
    public static string GenerateUniqueNamedObjectId(QuabeTro.Constable.Model.NamedObjectCollectionBase collection)
    {
      return GenerateUniqueNamedObjectId(collection, null);
    }

    /// <summary>
    /// Automatically generates a unique (within the scope of the given collection) id for a new object to be added to the collection.
    /// </summary>
    public static string GenerateUniqueNamedObjectId(QuabeTro.Constable.Model.NamedObjectCollectionBase collection, string baseId)
    {
      if (baseId == null)
      {
        // The base id comes from the display name of the first item; for an empty collection it
        // comes from the collection's own display name without the suffix.
        if (collection.Count > 0)
          baseId = GetTypeDisplayName(collection[0]);
        else
        {
          // collection display names end with " Collection", so skip the suffix
          baseId = GetTypeDisplayName(collection);
          if (baseId.EndsWith(" Collection"))
            baseId = baseId.Substring(0, baseId.Length - " Collection".Length);
        }
      }

      string retValue = baseId;
      // The first free id wins. For example, with "Role" and "Role1" taken, the result is "Role2".
      for (int n = 1; collection.ContainsId(retValue); n++)
        retValue = baseId + n.ToString();

      return retValue;
    }

    #endregion new object creation stuff

    public static PolicyDocument CreateDefaultPolicyDocument()
    {
      return new PolicyDocument(GetDefaultPolicyStore(), LoadDefaultPolicy());
    }

    public static AuthorizationPolicy LoadDefaultPolicy()
    {
      try
      {
        Module module = typeof(DesignHelper).Module;
        Assembly asm = module.Assembly;
        string assemblyLocation = asm.Location;
        // The default policy file is looked for next to this assembly; a missing file gives an
        // empty policy.
        string defaultPolicyFile = Path.Combine(Path.GetDirectoryName(assemblyLocation), "DefaultPolicy.caze");
        if (File.Exists(defaultPolicyFile))
          return AuthorizationPolicyLoader.LoadFromFile(defaultPolicyFile);
        else
          return new AuthorizationPolicy();
      }
      catch (Exception ex)
      {
        // Any load error is only traced, and an empty policy is returned, so callers never see an
        // exception here.
        TraceHelper.TraceError(ex.ToString());
        return new AuthorizationPolicy();
      }
    }

    public static PersistentStore GetDefaultPolicyStore()
    {
      // Not synchronized; intended for use from the UI thread.
      if (_defaultStore == null)
        _defaultStore = new FilePolicyStore();

      return _defaultStore;
    }

    /// <summary>
    /// Attempts to get an observed version of the given perceived instance. The actual 
    /// logic to perform this conversion is encapsulated in the object model.
    /// </summary>
    public static object GetRealObservedInstance(object instance)
    {
      if (instance == null)
        return null;

      if (instance is ObjectBase)
        return (ObjectBase)instance;

      if (instance is ObjectCollectionBase)
        return (ObjectCollectionBase)instance;

      IChangeEventObserver observer = instance as IChangeEventObserver;
      // Only the first observed sender is used; the result is null unless that sender is an
      // ObjectBase.
      if (observer != null && observer.ObservedPropertyChangeSenders != null && observer.ObservedPropertyChangeSenders.Length > 0)
        instance = observer.ObservedPropertyChangeSenders[0];

      return instance as ObjectBase;
    }

    internal static object[] GetObjectArray(params object[] list)
    {
      return list;
    }

    /// <summary>
    /// Gets the owner collection for the given instance in a plain (not observed) object model.
    /// </summary>
    public static ObjectCollectionBase GetInternalOwner(ObjectBase instance)
    {
      if (instance == null)
        return null;

      if (_ownerInternalPropertyInfo == null)
        _ownerInternalPropertyInfo = typeof(ObjectBase).GetProperty("OwnerInternal", BindingFlags.NonPublic | BindingFlags.Instance);

      return _ownerInternalPropertyInfo.GetValue(instance, null) as ObjectCollectionBase;
    }

    public static void ShowError(Exception ex)
    {
      ValidationHelper.ValidateNotNullArgument(ex, "ex");
      ShowError(ex.Message, ex, null);
    }

    public static void ShowError(string message)
    {
      ShowError(message, null, null);
    }

    /// <summary>
    /// Shows an error message dialog where user can see the details of the exception.
    /// </summary>
    public static void ShowError(string message, Exception ex, IWin32Window dialogOwner)
    {
      if (ex == null)
        ex = new Exception(message);

      TraceHelper.TraceError(ex.ToString());
      
      using (ShowExceptionForm dlg = new ShowExceptionForm(message, ex))
        dlg.ShowDialog(dialogOwner);
    }
  }
}
