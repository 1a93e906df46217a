using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Resources;

namespace QuabeTro.Design.Clipboard {
    /// <summary>„<b>Not for end users</b>„Holds static methods for providing clipboard services„.</summary>
    public sealed class AppClipboard {
        /// <summary>
        /// Private constructor: the class exposes only static members and is never instantiated.
        /// </summary>
        private AppClipboard() {
        }

        /// <summary>„Gets a value indicating whether the copy operation is allowed„.</summary>
        /// <param name="instance">„The source instance that would be copied„.</param>
        /// <returns>
        ///		<c>true</c> if the source instace can be copied; otherwise, <c>false</c>.
        /// </returns>
        public static bool CanCopy(object instance) {

            // The handler is looked up before the serializable check, so a null instance returns
            // false here instead of throwing.
            IClipboardHandler handler = GetHandler(instance);
            // All three conditions must hold; PerformCopy throws when the first two fail, so this
            // keeps CanCopy in line with Copy.
            return handler != null && instance.GetType().IsSerializable && handler.CanCopy(instance);
        }

        /// <summary>„Gets a value indicating whether the source instance can be cut„.</summary>
        /// <param name="instance">„The instance to be cut„.</param>
        /// <returns>„<c>true</c> if the source instance can be cut; otherwise, <c>false</c>„.</returns>
        public static bool CanCut(object instance) {
            IClipboardHandler handler = GetHandler(instance);
            // Same gate as CanCopy, but the handler's own CanCut decides the last step.
            return handler != null && instance.GetType().IsSerializable && handler.CanCut(instance);
        }


        /// <summary>„Copies the specified object to the clipboard„.</summary>
        /// <param name="instance">„The object to copy„.</param>
        /// <permission cref="SecurityPermission">„Demand value: <see cref="SecurityPermissionFlag.UnmanagedCode"/>„.</permission>
        public static void Copy(object instance) {
            // PerformCopy throws on null, non-serializable or unhandled instances, so handler is
            // never null here.
            IClipboardHandler handler = PerformCopy(instance);
            // The handler is notified only after the entry has been placed on the clipboard.
            handler.CopyPerformed(instance);
        }

        /// <summary>„Cuts the specific object to the clipboard„.</summary>
        /// <param name="instance">„The object to be cut„.</param>
        /// <permission cref="SecurityPermission">„Demand value: <see cref="SecurityPermissionFlag.UnmanagedCode"/>„.</permission>
        public static void Cut(object instance) {
            IClipboardHandler handler = PerformCopy(instance);
            // For a cut, the handler removes the source only after the copy has reached the
            // clipboard, so a failed copy leaves the source untouched.
            handler.CutPerformed(instance);
        }

        /// <summary>„Gets a value indicating whether the data currently in the clipboard can be pasted into the specified object„.</summary>
        /// <param name="target">„The target of the paste operation„.</param>
        /// <returns>
        ///		<c>true</c> if data in the clipboard can be pasted to the specified target, otherwise, <c>false</c>.
        /// </returns>
        public static bool CanPaste(object target) {
            // The prompt flag is discarded; this overload only answers yes or no.
            bool willPromptUser = false;
            return CanPaste(target, ref willPromptUser);
        }

        /// <summary>„Gets a value indicating whether the data currently in the clipboard can be pasted into the specified object„.</summary>
        /// <param name="target">„The target of the paste operation„.</param>
        /// <param name="willPromptUser">„Returns a value indicating whether a confirmation dialog prompts before deleting the source„
        ///		„(in case of cut operation).„.</param>
        /// <returns>
        ///		<c>true</c> if data in the clipboard can be pasted to the specified target, otherwise, <c>false</c>.
        /// </returns>
        public static bool CanPaste(object target, ref bool willPromptUser) {
            // Reset first so that every early false return leaves the flag false.
            willPromptUser = false;
            System.Windows.Forms.IDataObject ido = System.Windows.Forms.Clipboard.GetDataObject();
            if (ido == null)
                return false;

            // Any clipboard data that is not a ClipboardEntry, such as text placed by another
            // program, reads as nothing to paste.
            ClipboardEntry entry = ido.GetData(typeof(ClipboardEntry)) as ClipboardEntry;
            if (entry == null || entry.Instance == null)
                return false;
            // The handler is resolved from the type of the stored instance, not from the target.
            IClipboardHandler handler = GetHandler(entry.Instance);
            if (handler == null)
                return false;

            // The decision, including whether the user will be prompted, belongs to the handler of
            // the pasted object.
            return handler.CanPaste(entry.Instance, target, ref willPromptUser);
        }

        /// <summary>„Pastes the contents of the clipboard to the specified object„.</summary>
        /// <permission cref="SecurityPermission">„Demand value: <see cref="SecurityPermissionFlag.UnmanagedCode"/>„.</permission>
        public static object Paste(object target) {
            // Unlike CanPaste, Paste throws on a null target rather than returning.
            ValidationHelper.ValidateNotNullArgument(target, "target");

            System.Windows.Forms.IDataObject ido = System.Windows.Forms.Clipboard.GetDataObject();
            if (ido == null) {
                throw new InvalidOperationException(ResHelper.GetString("Err.ClipboardNoDataToPaste"));
            }
            ClipboardEntry entry = ido.GetData(typeof(ClipboardEntry)) as ClipboardEntry;
            if (entry == null || entry.Instance == null) {
                throw new InvalidOperationException(ResHelper.GetString("Err.ClipboardNoDataToPaste"));
            }
            IClipboardHandler handler = GetHandler(entry.Instance);
            if (handler == null)
                throw GetHandlerUnavailableException(entry.Instance.GetType());

            handler.Paste(entry.Instance, target);								// handler is responsible for confirming the paste operation
            // Returns the instance that was read from the clipboard, which may be a deserialized
            // copy rather than the original object.
            return entry.Instance;
        }

        /// <summary>„Gets a description of the data currently in the clipboard (suitable for paste)„.</summary>
		public static string GetDescriptionForPaste() {
			System.Windows.Forms.IDataObject ido = System.Windows.Forms.Clipboard.GetDataObject();
			if (ido == null) {
                return ResHelper.GetString("Info.ClipboardNoData");
			}
			ClipboardEntry entry = ido.GetData(typeof(ClipboardEntry)) as ClipboardEntry;
			// An entry with no description is reported the same way as an empty clipboard.
			if (entry == null || entry.Description == null) {
				return ResHelper.GetString("Info.ClipboardNoData");
			}
			return entry.Description;
		}


        /// <summary>
        /// The entry is placed on the clipboard with copy set to true, so it must be serializable,
        /// and so must the instance it holds.
        /// </summary>
        [Serializable]
        private class ClipboardEntry {
            public readonly string Description;
            public readonly object Instance;

            public ClipboardEntry(object instance, string description) {
                this.Instance = instance;
                this.Description = description;
            }
        }




        /// <summary>„Registers the specified <see cref="IClipboardHandler"/> with a specified type as key.‚
        ///		‚Once registered, the specifed clipboard handler can be acquired by querying the clipboard with a type which is or derives from the specified type„.</summary>
        /// <param name="type">„The key to register the specified clipboard handler with„.</param>
        /// <param name="handler">„The <see cref="IClipboardHandler"/> to store„.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static void RegisterHandler(Type type, IClipboardHandler handler) {
            ValidationHelper.ValidateNotNullArgument(type, "type");
            ValidationHelper.ValidateNotNullArgument(handler, "handler");
            // Registering again for the same type replaces the earlier handler without an error.
            _handlers[type] = handler;
        }

        /// <summary>„Retieves the handler„.</summary>
        /// <param name="type">„The type of the object to retrieve its clipboard handler„.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static IClipboardHandler GetHandler(Type type) {
            if(type == null){
                return null;
            }

			IClipboardHandler handler = null;
            // Walks from the exact type up its base classes, so the nearest registered ancestor
            // wins; for example, a handler registered for Control serves a Button when Button has
            // none of its own.
            do {
                handler = (IClipboardHandler)_handlers[type];
                // Interfaces are not on the BaseType chain, so a handler registered for an
                // interface is never found here.
                type = type.BaseType;
			} while (type != null && handler == null); 
			return handler;

		}

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static IClipboardHandler GetHandler(object instance) {
            if(instance == null){
                return null;
            }

			Type type = instance.GetType();
            return GetHandler(type);
        }

        /// <summary>
        /// Keyed by Type; Hashtable returns null for a missing key, which the lookup loop depends
        /// on.
        /// </summary>
        private static readonly System.Collections.Hashtable _handlers = new System.Collections.Hashtable();

        private static IClipboardHandler PerformCopy(object instance) {
            ValidationHelper.ValidateNotNullArgument(instance, "instance");

            if (!instance.GetType().IsSerializable)
                throw GetInstanceNotSerializableException(instance.GetType());

            IClipboardHandler handler = GetHandler(instance);
            if (handler == null)
                throw GetHandlerUnavailableException(instance.GetType());

            TypeInfo info = Context.GetTypeInfo(instance);

            // The description stored with the entry is the name that GetDescriptionForPaste later
            // shows.
            ClipboardEntry entry = new ClipboardEntry(instance, info.VisualInfo.Name);
            // Passing true keeps the data on the clipboard after the application exits.
            // Wrapped in a DataObject, which Mono does not do for a plain object.
            System.Windows.Forms.Clipboard.SetDataObject(new System.Windows.Forms.DataObject(entry), true);
            return handler;
        }



		private static Exception GetHandlerUnavailableException(Type type) {
            return new InvalidOperationException(ResHelper.GetString("Err.ClipboardHandlerNotFound", type.FullName));
		}

		private static Exception GetInstanceNotSerializableException(Type type) {
			return new InvalidOperationException(ResHelper.GetString("Err.TypeNotSerializable", type.FullName));
		}
    }
}
