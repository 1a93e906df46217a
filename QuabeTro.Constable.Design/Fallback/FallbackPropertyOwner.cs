/*
 * Holds the shared value table, the original type name and a single read-only flag for the
 * fallback model objects, which forward their IFallbackPropertyOwner calls here.
 */
using System;
using System.Collections;

namespace QuabeTro.Constable.Design.Fallback
{
    internal sealed class FallbackPropertyOwner : IFallbackPropertyOwner
    {
        private Hashtable _fallbackProperties;
        private string _originalTypeName;

        /// <summary>
        /// Starts read-only; the containing object's BeginInit and EndInit switch it.
        /// </summary>
        private bool _isReadOnly = true;

        public FallbackPropertyOwner(Hashtable fallbackProperties, string originalTypeName)
        {
            ValidationHelper.ValidateNotNullArgument(fallbackProperties, "fallbackProperties");
            ValidationHelper.ValidateNotNullArgument(originalTypeName, "originalTypeName");
            _fallbackProperties = fallbackProperties;
            _originalTypeName = originalTypeName;
        }

        public void SetPropertyValue(string propertyName, object propertyValue)
        {
            // Only keys already in the table can change, and an unknown name throws, so this
            // method never adds entries.
            if (!FallbackProperties.ContainsKey(propertyName))
            {
                throw new InvalidOperationException(ResHelper.GetString("Err.UnknownFallbackProperty", propertyName, _originalTypeName));
            }
            FallbackProperties[propertyName] = propertyValue;
        }

        public object GetPropertyValue(string propertyName)
        {
            // A name that is not in the table returns null, as the Hashtable indexer does.
            return FallbackProperties[propertyName];
        }

        public bool IsPropertyReadOnly(string propertyName)
        {
            // The name is ignored: one flag covers every entry.
            return _isReadOnly;
        }

        public string[] GetPropertyNames()
        {
            // Keys come out in whatever order the Hashtable keeps them; an empty table gives an
            // empty array.
            var names = new string[FallbackProperties.Count];
            FallbackProperties.Keys.CopyTo(names, 0);
            return names;
        }

        public string OriginalTypeName
        {
            get { return _originalTypeName; }
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set { _isReadOnly = value; }
        }

        internal Hashtable FallbackProperties
        {
            get { return _fallbackProperties; }
        }
    }
}
