namespace QuabeTro.Design.Clipboard {
    /// <summary>
    /// Base class with permissive defaults: copy, cut and paste are allowed and CopyPerformed does
    /// nothing; subclasses must implement removing the source on cut and applying a paste.
    /// </summary>
    public abstract class ClipboardHandler : IClipboardHandler {
        /// <summary>„Responds to the cut operation of clipboard by removing the specific component from its site„.</summary>
        /// <param name="instance">„The instance to be cut from its site„.</param>
        public abstract void CutPerformed(object instance);

        public abstract void Paste(object instance, object target);

        public virtual bool CanCopy(object instance) {
            return true;
        }

        public virtual bool CanCut(object instance) {
            return true;
        }

        public virtual void CopyPerformed(object instance) {
		}

        /// <summary>
        /// The default leaves willPromptUser as it was, which AppClipboard has already set to
        /// false.
        /// </summary>
        public virtual bool CanPaste(object instance, object target, ref bool willPromptUser) {
            return true;
        }
    }
}
