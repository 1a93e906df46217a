using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using QuabeTro.Constable;
using QuabeTro.Constable.Design.Forms;
using QuabeTro.Design;

namespace QuabeTro.Constable.Design.Persistence
{
	// assumes only one instance of the class has been instantiated at any given moment
	// will fail in multiple threads when multiple instances of the class are inflating policy at the same time

	/// <summary>
	/// Wraps the policy loader functionality allowing the user to resolve assembly loading failures
	/// </summary>
	public sealed class PolicyLoader : IPolicyLoaderTypeResolver
	{
		public PolicyLoader() {}

		/// <summary>
		/// Loads policy
		/// </summary>
		public object Load(Delegate loadDelegate, params object[] loadDelegateArguments) {
			ValidationHelper.ValidateNotNullArgument(loadDelegate, "loadDelegate");

			// Saved so the previous resolver is restored in the finally block even when loading
			// fails or the user cancels.
			IPolicyLoaderTypeResolver originalTypeResolver = AuthorizationPolicyLoader.TypeResolver;

			// initialize state
			_loadFallbacked = false;
			// Per-load tables are recreated on every call so choices from an earlier load do not
			// carry over; only the static path cache survives between loads.
			_loadedCustomAssemblies = new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
			_fallbackedCustomAssemblyNames = new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());

			// hookup runtime assembly resolution handler
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(HandleAssemblyResolve);

			try {
				AuthorizationPolicyLoader.TypeResolver = this;
				// DynamicInvoke wraps exceptions from the target in TargetInvocationException; the
				// catch rethrows the inner one so callers see the loader's own error, such as
				// UserCancelledException.
				object loadedObject = loadDelegate.DynamicInvoke(loadDelegateArguments);
				return loadedObject;
			}
			catch (System.Reflection.TargetInvocationException e) {
				if (e.InnerException != null) {
					throw e.InnerException;
				}
				else {
					throw;
				}
			}
			finally {
				// unhookup runtime assembly resolution handler
				AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(HandleAssemblyResolve);
				AuthorizationPolicyLoader.TypeResolver = originalTypeResolver;

				// The selector form is kept open across prompts within one load and disposed here;
				// ShowAssemblySelector recreates it if it has been disposed.
				if (_selector != null) {
					_selector.Dispose();
				}
			}
		}

		/// <summary>
		/// Returns true if the policy loader was unable to resolve a type and fell back to using an import placeholder in its place, false otherwise
		/// </summary>
		public bool LoadFallbacked {
			get { return _loadFallbacked; }
		}

		/// <summary>
		/// The location where the user most recently put the assembly resolution dialog window
		/// </summary>
		private Point _recentSelectorLocation = Point.Empty;

		/// <summary>
		/// Custom assemblies that have already been loaded keyed by canonicalized assembly name
		/// </summary>
		private Hashtable _loadedCustomAssemblies;

		/// <summary>
		/// Paths to already loaded custom assemblies keyed by canonicalized assembly name
		/// </summary>
		private static Hashtable _cachedLoadedCustomAssemblyPaths = new Hashtable((new CaseInsensitiveHashCodeProvider()) as IHashCodeProvider, (new CaseInsensitiveComparer()) as IComparer);

		/// <summary>
		/// The assembly resolution dialog window
		/// </summary>
		private AssemblyFileSelectorForm _selector;

		/// <summary>
		/// Assemblies that could not be resolved and were fallbacked
		/// </summary>
		private Hashtable _fallbackedCustomAssemblyNames;

		/// <summary>
		/// True if load fallback had to be used, false otherwise
		/// </summary>
		private bool _loadFallbacked;

		/// <summary>
		/// Handles runtime assembly resolution for standard types in QuabeTro.Common.dll and QuabeTro.Constable.dll
		/// Use to avoid custom type load popups when loading unhosted policy files.
		/// </summary>
		private Assembly HandleAssemblyResolve(object sender, ResolveEventArgs args) {
			System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;

			string canonicalizedName = CanonicalizeName(args.Name);

			// The trailing comma limits the match to exactly these simple names, so names that
			// merely start with them are not redirected.
			if (inv.CompareInfo.IsPrefix(canonicalizedName, "quabetro.common,")) {
				return typeof(QuabeTro.Remoting.IRemoteServer).Assembly;
			}
			else if (inv.CompareInfo.IsPrefix(canonicalizedName, "quabetro.constable,")) {
				return typeof(QuabeTro.Constable.AuthorizationPolicy).Assembly;
			}

			return null;
		}

		/// <summary>
		/// Creates a fallback instance
		/// </summary>
		private object CreateFallbackInstance(IPolicyLoaderContext context) {
			// fall back
			return DesignHelper.CreateFallbackPolicyObject(context.BaseType, context);
		}

		/// <summary>
		/// Creates an instance
		/// </summary>
		private object CreateInstance(Type type, IPolicyLoaderContext context) {
			return DesignHelper.CreateInstance(type, context.ConstructorArgumentTypes, (object[])context.ConstructorArgumentValues);
		}

		/// <summary>
		/// Represents IPolicyLoaderTypeResolver.CreateInstance for interface stealth purposes.
		/// </summary>
		object IPolicyLoaderTypeResolver.CreateInstance(IPolicyLoaderContext context) {
			// load from cache if available
			Assembly asm = (Assembly)_loadedCustomAssemblies[CanonicalizeName(context.AssemblyName)];
			if (asm != null) {
				// Throws, ignoring case, if the cached assembly lacks the type rather than
				// returning null.
				Type type = asm.GetType(context.TypeName, true, true);
				return CreateInstance(type, context);
			}

			// auto fall back if assembly was fallbacked
			if (_fallbackedCustomAssemblyNames.ContainsKey(CanonicalizeName(context.AssemblyName))) {
				return CreateFallbackInstance(context);
			}

			return null;
		}

		/// <summary>
		/// Represents IPolicyLoaderTypeResolver.CreateFallbackInstance for interface stealth purposes.
		/// </summary>
		object IPolicyLoaderTypeResolver.CreateFallbackInstance(IPolicyLoaderContext context) {
			// show assembly selector dialog
			AssemblyFileSelectorForm selector = ShowAssemblySelector(context);
			if (selector.DialogResult == DialogResult.OK) {
				Type type = selector.LoadedCustomAssembly.GetType(context.TypeName, true, true);
				if (selector.ApplyToAll == true) {
					// Only with ApplyToAll is the choice remembered, so later types from the same
					// assembly skip the prompt; otherwise each type prompts again.
					_loadedCustomAssemblies[CanonicalizeName(context.AssemblyName)] = selector.LoadedCustomAssembly;
					_cachedLoadedCustomAssemblyPaths[CanonicalizeName(context.AssemblyName)] = selector.AssemblyPath;
				}
				return CreateInstance(type, context);
			}
			else {
				_loadFallbacked = true;

				object fallbackObject = CreateFallbackInstance(context);
				if (selector.ApplyToAll == true) {
					// Add throws on a duplicate key; this is only reached after CreateInstance
					// found no entry for this name.
					_fallbackedCustomAssemblyNames.Add(CanonicalizeName(context.AssemblyName), "");
				}

				return fallbackObject;
			}
		}

		/// <summary>
		/// Canonicalizes a string name, never returning null.
		/// </summary>
		private string CanonicalizeName(string name) {
			// Null maps to "" so it can be used as a hashtable key without throwing.
			if (name == null) {
				return "";
			}

			name = name.Trim().Replace(" ", "").ToLower(CultureInfo.InvariantCulture);
			return name;
		}

		/// <summary>
		/// Displays the assembly selector prompt
		/// </summary>
		private AssemblyFileSelectorForm ShowAssemblySelector(IPolicyLoaderContext context) {
			if (_selector == null || _selector.IsDisposed) {
				_selector = new AssemblyFileSelectorForm();
			}

			_selector.Context = context;

			if (_recentSelectorLocation.IsEmpty == false) {
				_selector.Location = _recentSelectorLocation;
			}

			_selector.AssemblyPath = (string)_cachedLoadedCustomAssemblyPaths[CanonicalizeName(context.AssemblyName)];
			_selector.ShowDialog();
			_recentSelectorLocation = _selector.Location;

			// Cancel aborts the whole load with UserCancelledException; any other non-OK result
			// falls back to a placeholder.
			if (_selector.DialogResult == DialogResult.Cancel) {
				throw new UserCancelledException(ResHelper.GetString("Err.AssemblyLoadCancelled", context.AssemblyQualifiedTypeName));
			}

			return _selector;
		}
	}
}
