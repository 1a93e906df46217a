/*
 * Stores authorization policies as files. Open and PromptForMoniker ask the user for a path
 * through file dialogs and wrap it in a FileMoniker. Load reads the policy named by a moniker
 * through a PolicyLoader, and Save writes a policy back to the moniker's path. Both dialogs return
 * null when the user does not confirm, so callers must handle a null moniker before calling Load
 * or Save. Load reports through loadedCleanly whether any part of the policy had to be replaced by
 * a fallback object.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using QuabeTro.Constable;
using QuabeTro.Design.Persistence;

namespace QuabeTro.Constable.Design.Persistence
{
    /// <summary>
    ///		Persistent storage of a Code Access Security Policy using system files.
    /// </summary>
    [Serializable]
    public class FilePolicyStore : PersistentStore
    {
        public override object Load(PersistentMoniker moniker, ref bool loadedCleanly)
        {
            ValidationHelper.ValidateNotNullArgument(moniker, "moniker");
            ValidationHelper.ValidateRequiredArgumentType(typeof(FileMoniker), moniker.GetType());

            PolicyLoader loader = new PolicyLoader();
            // The loader invokes the delegate with moniker.Name as its only argument, so the
            // moniker's name is used as the file path. While the file is read, the loader prompts
            // the user for any custom assembly it cannot find.
            object policy = loader.Load(new LoadFromFileMethodDelegate(AuthorizationPolicyLoader.LoadFromFile), moniker.Name);
            // Becomes false when the user declined to supply an assembly for some type and a
            // placeholder object stands in for it.
            loadedCleanly = !loader.LoadFallbacked;
            return policy;
        }

        private System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;

            string canonicalizedName = args.Name.ToLower(inv).Trim();
            canonicalizedName = canonicalizedName.Replace(" ", "");

			if (inv.CompareInfo.IsPrefix(canonicalizedName, "quabetro.common")) {
				return typeof(QuabeTro.Remoting.IRemoteServer).Assembly;
			}
			else if (inv.CompareInfo.IsPrefix(canonicalizedName, "quabetro.constable")) {
				return typeof(QuabeTro.Constable.AuthorizationPolicy).Assembly;
			}

            return null;
        }

        /// <summary>
        /// Matches the signature of AuthorizationPolicyLoader.LoadFromFile, so PolicyLoader can
        /// call it through Delegate.DynamicInvoke with a single file-name argument.
        /// </summary>
        private delegate AuthorizationPolicy LoadFromFileMethodDelegate(string fileName);

        public override PersistentMoniker Open(IWin32Window dialogOwner)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = ResHelper.GetString("Info.OpenPolicyFileFilter");
                dialog.DefaultExt = ".caze";
                // When the user picks a shortcut, the dialog returns the path of its target rather
                // than of the shortcut file itself.
                dialog.DereferenceLinks = true;
                dialog.Title = ResHelper.GetString("Info.OpenPolicyFileTitle");

                if (dialog.ShowDialog(dialogOwner) == DialogResult.OK)
                {
                    return CreateMoniker(dialog.FileName);
                }
                else
                {
                    // A cancelled dialog yields no moniker instead of throwing.
                    return null;
                }
            }
        }

        public override PersistentMoniker PromptForMoniker(IWin32Window dialogOwner, object instance)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = ResHelper.GetString("Info.SavePolicyFileFilter");
                dialog.DefaultExt = ".caze";
                dialog.DereferenceLinks = true;
                dialog.Title = ResHelper.GetString("Info.SavePolicyFileTitle");
                if (dialog.ShowDialog(dialogOwner) == DialogResult.OK)
                {
                    return CreateMoniker(dialog.FileName);
                }
                else
                {
                    return null;
                }
            }
        }

        public override void Save(object instance, PersistentMoniker moniker)
        {
            ValidationHelper.ValidateNotNullArgument(instance, "instance");
            // The type check guards the cast to AuthorizationPolicy made when the file is written.
            ValidationHelper.ValidateRequiredArgumentType(typeof(AuthorizationPolicy), instance.GetType());
            ValidationHelper.ValidateNotNullArgument(moniker, "moniker");
            ValidationHelper.ValidateRequiredArgumentType(typeof(FileMoniker), moniker.GetType());

            // Refuses a moniker that reports itself empty before anything is written.
            if (moniker.IsEmpty == true)
            {
                throw new System.InvalidOperationException(ResHelper.GetString("Err.EmptyFileMoniker"));
            }

            AuthorizationPolicyLoader.SaveToFile((AuthorizationPolicy)instance, moniker.Name);
        }

        public override PersistentMoniker CreateMoniker(string name)
        {
            return new FileMoniker(name);
        }

        public override PersistentMoniker CreateEmptyMoniker()
        {
            return new FileMoniker();
        }
    }
}
