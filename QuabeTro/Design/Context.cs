using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using QuabeTro.ComponentModel;
using DImage = System.Drawing.Image;
using DBitmap = System.Drawing.Bitmap;
using DSize = System.Drawing.Size;
using DColor = System.Drawing.Color;

namespace QuabeTro.Design
{
	/// <summary>
	/// Represents a designer context.
	/// </summary>
	/// <remarks>
	/// <para><strong>Context</strong> represents the design context in which objects are placed on a design surface or onto another object.</para>
	/// <para>The context contains information about the hosting application, visual information about the hosted object types, etc.</para>
	/// </remarks>
	public sealed class Context
	{
		#region Nested types

		/// <summary>
		/// Assembly filtering delegate.
		/// </summary>
		public delegate bool AssemblyFilterDelegate(Assembly assembly, Type baseType);
		/// <summary>
		/// Type filtering delegate.
		/// </summary>
		public delegate bool TypeFilterDelegate(Assembly assembly, Type baseType, Type currentType);
		/// <summary>
		/// Registers and exposes recognized type informations.
		/// </summary>
		public sealed class Registry
		{
			#region Ctor

			/// <summary>
			/// Static-only holder; the private constructor keeps it from being instantiated.
			/// </summary>
			private Registry()
			{
			}

			#endregion

			#region Public static members

			/// <summary>
			/// Registers the specified <see cref="TypeInfo"/> object.
			/// </summary>
			public static void RegisterTypeInfo(TypeInfo info)
			{
				ValidationHelper.ValidateNotNullArgument(info, "info");
				// Indexer assignment replaces any earlier info for the same type rather than
				// throwing on a duplicate.
				Context._typeInfos[info.Type] = info;
				// Pre-cache the small image (to avoid repeatedly going through the resources);
				// an image cached for an earlier info of the type is dropped first.
				RemoveSmallImage(info.Type);
				AddSmallImage(info.VisualInfo.SmallImage, info.Type);
			}

			/// <summary>
			/// Removes the type information for the specified type info.
			/// </summary>
			public static void UnregisterTypeInfo(TypeInfo info)
			{
				if (info == null)
				{
					return;
				}
				UnregisterTypeInfo(info.Type);
			}

			/// <summary>
			/// Removes the type information for the specified type.
			/// </summary>
			public static void UnregisterTypeInfo(Type type)
			{
				if (type == null)
				{
					return;
				}
				Context._typeInfos.Remove(type);
				RemoveSmallImage(type);
			}

			/// <summary>
			/// Gets all the registered type infos.
			/// </summary>
			/// <returns></returns>
			public static TypeInfo[] GetRegisteredTypeInfos()
			{
				// Values is an unordered view of the hashtable, so the returned array has no
				// defined order.
				ICollection infos = Context._typeInfos.Values;
				TypeInfo[] result = (TypeInfo[])Array.CreateInstance(typeof(TypeInfo), infos.Count);
				infos.CopyTo(result, 0);
				return result;
			}

			#endregion
		}

		#endregion

		#region Static members

		/// <summary>
		/// The root registration for object guarantees that the base-type walk in GetTypeInfo
		/// always ends on a registered info.
		/// </summary>
		static Context()
		{
			_smallImages = new ImageList();
			// Every image added to the list is scaled to 16 by 16 pixels.
			_smallImages.ImageSize = new DSize(16, 16);
			// Registers the main unknown type information
			Registry.RegisterTypeInfo(new TypeInfo(typeof(object), new VisualInfo(typeof(object).Name)));
		}

		/// <summary>
		/// Static-only holder; never instantiated.
		/// </summary>
		private Context()
		{
		}

		static ImageList _smallImages;
		/// <summary>
		/// Keys may be Type objects or resource ID strings; string keys compare without regard to
		/// case.
		/// </summary>
		static Hashtable _smallImageIndexes =
			new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
		static IDesignApplicationHost _host;
		static bool _baseDirectoryAssembliesPreloaded;

		static Hashtable _typeInfos = new Hashtable();

		/// <summary>
		/// Gets or sets the host of the designer context.
		/// </summary>
		/// <value>The host of the designer context.</value>
		public static IDesignApplicationHost DesignHost
		{
			get
			{
				return _host;
			}
			set
			{
				_host = value;
			}
		}

		/// <summary>
		/// Gets the small image list.
		/// </summary>
		public static ImageList SmallImageList
		{
			get
			{
				return _smallImages;
			}
		}

		/// <summary>
		/// Returns an image for the specified resource ID and resource assembly.
		/// </summary>
		/// <param name="resourceId"></param>
		/// <param name="resourceAssembly"></param>
		public static DImage GetResourceImage(string resourceId, Assembly resourceAssembly)
		{
			ValidationHelper.ValidateNotNullArgument(resourceId, "resourceId");
			ValidationHelper.ValidateNotNullArgument(resourceAssembly, "resourceAssembly");
			// GetManifestResourceStream returns null for an unknown ID, so FromStream then fails
			// instead of returning null.
			using(Stream stream = resourceAssembly.GetManifestResourceStream(resourceId))
			{
				// The bitmap stays tied to the stream until it is disposed, because FromStream
				// keeps reading from it.
				DBitmap bmp = (DBitmap)DImage.FromStream(stream, false);
				// Always assume white to be the transparent color
				bmp.MakeTransparent(DColor.White);
				return bmp;
			}
		}

		/// <summary>
		/// Returns an image for the specified resource ID in the calling assembly.
		/// </summary>
		/// <param name="resourceId"></param>
		public static DImage GetResourceImage(string resourceId)
		{
			// Must be called directly by the assembly that owns the resource, since
			// GetCallingAssembly resolves against the immediate caller.
			return GetResourceImage(resourceId, Assembly.GetCallingAssembly());
		}

		/// <summary>
		/// Returns a small image index in the image list for the specified resource ID in the calling assembly.
		/// </summary>
		/// <param name="resourceId"></param>
		public static int GetResourceSmallImageIndex(string resourceId)
		{
			int idx = GetSmallImageIndex(resourceId);
			if (idx < 0)
			{
				// The resource ID itself is used as the image key, so later calls with the same ID
				// reuse the cached index.
				idx = AddSmallImage(GetResourceImage(resourceId, Assembly.GetCallingAssembly()), resourceId);
			}
			return idx;
		}

		/// <summary>
		/// Adds a small image to the <see cref="SmallImageList"/>.
		/// </summary>
		/// <param name="image">Image.</param>
		/// <param name="imageKey">Image key.</param>
		/// <returns>The index of the added image in the image list.</returns>
		public static int AddSmallImage(DImage image, object imageKey)
		{
			ValidationHelper.ValidateNotNullArgument(image, "image");
			ValidationHelper.ValidateNotNullArgument(imageKey, "imageKey");
			// A duplicate key returns the existing index and the new image is ignored.
			object existingIdx = _smallImageIndexes[imageKey];
			if (existingIdx != null)
			{
				return (int)existingIdx;
			}

			SmallImageList.Images.Add(image);
			// The index is correct only because the image was just appended at the end of the
			// list.
			int newIdx = SmallImageList.Images.Count - 1;
			_smallImageIndexes.Add(imageKey, newIdx);
			return newIdx;
		}

		/// <summary>
		/// Removes the small image and its image list index.
		/// </summary>
		/// <param name="imageKey"></param>
		/// <returns>Image removed.</returns>
		public static DImage RemoveSmallImage(object imageKey)
		{
			ValidationHelper.ValidateNotNullArgument(imageKey, "imageKey");
			DImage image = null;
			object idx = _smallImageIndexes[imageKey];
			if (idx != null)
			{
				int idxInt = (int)idx;
				image = _smallImages.Images[idxInt];
				_smallImages.Images.RemoveAt(idxInt);
				_smallImageIndexes.Remove(imageKey);
				// Images after the removed one moved down by one position
				ArrayList keys = new ArrayList(_smallImageIndexes.Keys);
				foreach(object key in keys)
				{
					int keyIdx = (int)_smallImageIndexes[key];
					if (keyIdx > idxInt)
					{
						_smallImageIndexes[key] = keyIdx - 1;
					}
				}
			}
			return image;
		}

		/// <summary>
		/// Gets the small image list index for the specified image key.
		/// </summary>
		/// <remarks>
		/// To be accessed, an image must already have been added to the
		/// <see cref="SmallImageList"/> using the <see cref="AddSmallImage"/> method.
		/// </remarks>
		/// <param name="imageKey"></param>
		/// <returns>The index of the image in the <see cref="SmallImageList"/>.</returns>
		public static int GetSmallImageIndex(object imageKey)
		{
			// A null key is not validated here and reaches the hashtable indexer directly.
			object idx = _smallImageIndexes[imageKey];
			if (idx != null)
			{
				return (int)idx;
			}
			return -1;
		}

		/// <summary>
		/// Gets the type's or any of its base type's small image list index.
		/// </summary>
		/// <param name="type"></param>
		/// <returns>The index of the image in the <see cref="SmallImageList"/>.</returns>
		public static int GetSmallImageIndexForType(Type type)
		{
			if (type == null)
			{
				return -1;
			}
			// Called only for its side effect of registering, and so caching the small image for,
			// the type or its fallback.
			GetTypeInfo(type);
			object idx = null;
			while (idx == null && type != null)
			{
				// Walks up the base types until one has a cached image. The object root normally
				// has one, so -1 stays rare.
				idx = _smallImageIndexes[type];
				type = type.BaseType;
			}
			if (idx != null)
			{
				return (int)idx;
			}
			else
			{
				return -1;
			}
		}

		#region Types

		/// <summary>
		/// Filters assembly type which are not system types.
		/// </summary>
		/// <param name="assembly"></param>
		/// <param name="baseType"></param>
		/// <returns></returns>
		public static bool IsNonSystemAssemblyFilter(Assembly assembly, Type baseType)
		{
			ValidationHelper.ValidateNotNullArgument(assembly, "assembly");
			ValidationHelper.ValidateNotNullArgument(baseType, "baseType");
			CompareInfo comparer = CultureInfo.InvariantCulture.CompareInfo;
			// This is a prefix test on the full assembly name, so any assembly whose name starts
			// with "System" is excluded as well.
			return !comparer.IsPrefix(assembly.FullName, "System") &&
				!comparer.IsPrefix(assembly.FullName, "mscorlib");
		}

		/// <summary>
		/// Filters type creatable by user.
		/// </summary>
		/// <param name="assembly"></param>
		/// <param name="baseType"></param>
		/// <param name="currentType"></param>
		/// <returns></returns>
		public static bool IsPublicCreatableTypeFilter(Assembly assembly, Type baseType, Type currentType)
		{
			ValidationHelper.ValidateNotNullArgument(assembly, "assembly");
			ValidationHelper.ValidateNotNullArgument(baseType, "baseType");
			ValidationHelper.ValidateNotNullArgument(currentType, "currentType");
			return currentType.IsClass && currentType.IsPublic &&
				!currentType.IsAbstract && baseType.IsAssignableFrom(currentType);
		}

		/// <summary>
		/// Gets the available public creatable types in all loaded non-system assemblies.
		/// </summary>
		/// <param name="baseType"></param>
		/// <returns></returns>
		public static Type[] GetAvailablePublicCreatableTypes(Type baseType)
		{
			ValidationHelper.ValidateNotNullArgument(baseType, "baseType");
			return GetAvailableTypes(baseType,
				new AssemblyFilterDelegate(IsNonSystemAssemblyFilter),
				new TypeFilterDelegate(IsPublicCreatableTypeFilter));
		}

		/// <summary>
		/// Scans every assembly loaded in the current domain after preloading the base directory
		/// DLLs. Duplicates cannot occur because each type belongs to one assembly.
		/// </summary>
		public static Type[] GetAvailableTypes(Type baseType, AssemblyFilterDelegate assemblyFilter, TypeFilterDelegate typeFilter)
		{
			ValidationHelper.ValidateNotNullArgument(baseType, "baseType");
			ValidationHelper.ValidateNotNullArgument(assemblyFilter, "assemblyFilter");
			ValidationHelper.ValidateNotNullArgument(typeFilter, "typeFilter");
			ArrayList list = new ArrayList();
			PreloadBaseDirectoryAssemblies();
			Assembly[] allAssemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach(Assembly assembly in allAssemblies)
			{
				if (assemblyFilter(assembly, baseType))
				{
					// GetTypes throws ReflectionTypeLoadException when some types cannot load; the
					// types that did load are still scanned, and the failed ones are null.
					Type[] types;
					try
					{
						types = assembly.GetTypes();
					}
					catch (ReflectionTypeLoadException exception)
					{
						types = exception.Types;
					}
					foreach(Type type in types)
					{
						if (type != null && typeFilter(assembly, baseType, type))
						{
							list.Add(type);
						}
					}
				}
			}
			Type[] result = (Type[])Array.CreateInstance(typeof(Type), list.Count);
			list.CopyTo(result);
			return result;
		}

		/// <summary>
		/// Each type is resolved through GetTypeInfo, so this call also registers every returned
		/// type.
		/// </summary>
		public static TypeInfo[] GetAvailableTypeInfos(Type baseType, AssemblyFilterDelegate assemblyFilter, TypeFilterDelegate typeFilter)
		{
			ValidationHelper.ValidateNotNullArgument(baseType, "baseType");
			ValidationHelper.ValidateNotNullArgument(assemblyFilter, "assemblyFilter");
			ValidationHelper.ValidateNotNullArgument(typeFilter, "typeFilter");
			Type[] types = GetAvailableTypes(baseType, assemblyFilter, typeFilter);
			TypeInfo[] infos = (TypeInfo[])Array.CreateInstance(typeof(TypeInfo), types.Length);
			for(int i=0; i<types.Length; ++i)
			{
				infos[i] = GetTypeInfo(types[i]);
			}
			return infos;
		}

		/// <summary>
		/// Gets the available public creatable types in all loaded non-system assemblies.
		/// </summary>
		/// <param name="baseType"></param>
		/// <returns></returns>
		public static TypeInfo[] GetAvailablePublicCreatableTypeInfos(Type baseType)
		{
			return GetAvailableTypeInfos(baseType,
				new AssemblyFilterDelegate(IsNonSystemAssemblyFilter),
				new TypeFilterDelegate(IsPublicCreatableTypeFilter));
		}

		#endregion

		/// <summary>
		/// Each access decodes the image again, and the default is looked up in this assembly.
		/// </summary>
		public static DImage DefaultSmallTypeImage
		{
			get
			{
				return GetResourceImage("Images.type_small.bmp");
			}
		}

		public static DImage DefaultLargeTypeImage
		{
			get
			{
				return GetResourceImage("Images.type_large.bmp");
			}
		}

		/// <summary>
		/// Resolution order is: exact registration, then a TypeInfoAttribute, then the nearest
		/// registered base type, then a default. The result is always registered, so the next call
		/// for the same type hits the exact match.
		/// </summary>
		public static TypeInfo GetTypeInfo(Type type)
		{
			ValidationHelper.ValidateNotNullArgument(type, "type");
			TypeInfo typeInfo  = _typeInfos[type] as TypeInfo;
			if (typeInfo != null)
			{
				// We found an exact match, use it
				return typeInfo;
			}

			AttributeCollection attrs = TypeDescriptor.GetAttributes(type);
			if (attrs != null)
			{
				// We try to find a type info attribute on the type
				TypeInfoAttribute tia = attrs[typeof(TypeInfoAttribute)] as TypeInfoAttribute;
				if (tia != null)
				{
					// We found a type info attribute, we use this type info's type name
					// to instantiate a TypeInfo object to be registered
					typeInfo = System.Activator.CreateInstance(Type.GetType(tia.TypeInfoTypeName)) as TypeInfo;
				}
			}
			// A registered base type always matches here, because object is registered.
			if (typeInfo == null) 
			{
				// We did not find a type info attribute or it was wrongly
				// constructed, we try to search for a type info subclass down the hierarchy
				// starting with this type
				Type t = type;
				while(typeInfo == null && t != null)
				{
					typeInfo = _typeInfos[t] as TypeInfo;
					t = t.BaseType;
				}
			}

			if (typeInfo == null)
			{
				// Still did not find any type info, we create an unknown (stand-alone) info
				typeInfo = new TypeInfo(type, GetDefaultVisualInfoForType(type));
			}
			else 
			{
				// We had to fallback to a parent type info, so we create a stand-alone info
				// with the requested type name and base type info's visual info
				VisualInfo vi = typeInfo.VisualInfo;
				// When the attribute path produced the info, its visuals are also copied into a
				// fresh info for this type.
				typeInfo = new TypeInfo(type, new VisualInfo(type.Name, type.FullName, vi.SmallImage, vi.LargeImage));
			}
			Registry.RegisterTypeInfo(typeInfo);
			return typeInfo;
		}

		public static TypeInfo GetTypeInfo(object instance)
		{
			ValidationHelper.ValidateNotNullArgument(instance, "instance");
			return GetTypeInfo(instance.GetType());
		}

		internal static VisualInfo GetDefaultVisualInfoForType(Type type)
		{
			ValidationHelper.ValidateNotNullArgument(type, "type");
			return new VisualInfo(type.Name);
		}

		/// <summary>
		/// Runs at most once per process, and only after the whole loop completes. Any exception
		/// other than BadImageFormatException leaves the flag false, so the preload is retried on
		/// the next call.
		/// </summary>
		private static void PreloadBaseDirectoryAssemblies()
		{
			if (_baseDirectoryAssembliesPreloaded)
			{
				return;
			}
			// Load all base directory assemblies (they might be required by non-loaded away assemblies)
			string[] fileNames = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll");
			foreach(string fileName in fileNames)
			{
				try
				{
					PreloadAssembly(fileName);
				}
				catch(BadImageFormatException ex)
				{
					// Native or non-assembly DLLs in the base directory are traced and skipped.
					TraceHelper.TraceError(ex.ToString());
				}
			}
			_baseDirectoryAssembliesPreloaded = true;
		}

		public static Assembly PreloadAssembly(string dllPath)
		{
			ValidationHelper.ValidateNotNullArgument(dllPath, "dllPath");
			// Loading by AssemblyName, rather than from the file path, uses the normal load
			// context, so an assembly that is already loaded is not loaded twice.
			AssemblyName name = AssemblyName.GetAssemblyName(dllPath);
			return Assembly.Load(name);
		}

		#endregion
	}
}
