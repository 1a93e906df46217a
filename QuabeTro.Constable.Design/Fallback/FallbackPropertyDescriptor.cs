/*
 * Exposes one entry of an IFallbackPropertyOwner's value table as a string-typed property that
 * designers can read and, while the owner is not read-only, write. Values are fetched and stored
 * by name through the owner, and only for the owner instance itself. Resetting and serialization
 * through this descriptor are turned off.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace QuabeTro.Constable.Design.Fallback
{
	public sealed class FallbackPropertyDescriptor : PropertyDescriptor
	{
        private IFallbackPropertyOwner _owner;
        private string _originalTypeName;
        private string _propertyName;

        /// <summary>
        /// The property name doubles as the descriptor name, and no attributes are attached.
        /// </summary>
        public FallbackPropertyDescriptor(IFallbackPropertyOwner owner, string propertyName, string originalTypeName) : base(propertyName, null)
        {
            ValidationHelper.ValidateNotNullArgument(owner, "owner");
            ValidationHelper.ValidateNotNullArgument(propertyName, "propertyName");
            ValidationHelper.ValidateNotNullArgument(originalTypeName, "originalTypeName");
            _owner = owner;
            _propertyName = propertyName;
            _originalTypeName = originalTypeName;
        }

		public override string Description
		{
			get
			{
                // The OriginalType entry gets its own fixed text; the name is compared ignoring
                // case in the invariant culture, so originaltype matches too.
                if (string.Compare(_propertyName, Names.Properties.OriginalType, true, CultureInfo.InvariantCulture) == 0)
                {
				return ResHelper.GetString("Info.FallbackOriginalTypePropertyDescription");
                    }
				// Any other entry gets a text built from its name and the original type name.
				return ResHelper.GetString("Info.FallbackPropertyDescription", _propertyName, _originalTypeName);
			}
		}

		public override Type ComponentType
		{
			get
			{
                // The owner's runtime type, such as FallbackRole, rather than one fixed type.
                return _owner.GetType();
			}
		}

		public override bool IsReadOnly
		{
            // Asked of the owner on every access, so it follows BeginInit and EndInit on the
            // owning object.
            get { return _owner.IsPropertyReadOnly(_propertyName); }
		}

		public override Type PropertyType
		{
			get
			{
				// String whatever object the table actually holds under this name.
				return typeof(string);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		public override bool CanResetValue(object component)
		{
			return false;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		public override void ResetValue(object component)
		{
			throw new NotSupportedException();
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		public override bool ShouldSerializeValue(object component)
		{
			// Returning false tells designer serializers not to write the value through this
			// descriptor.
			return false;
		}

		public override object GetValue(object component)
		{
            // Any other component, null included, reads as null instead of raising an error.
            return ReferenceEquals(component, _owner) ? _owner.GetPropertyValue(_propertyName) : null;
		}

		public override void SetValue(object component, object value)
		{
            ValidationHelper.ValidateNotNullArgument(component, "component");
            // Unlike GetValue, a write aimed at a different object throws.
            if (!ReferenceEquals(component, _owner))
            {
                throw new InvalidOperationException(ResHelper.GetString("Err.SetFallbackUnknownObject", component.GetType().AssemblyQualifiedName));
            }
            if (_owner.IsPropertyReadOnly(_propertyName))
            {
                throw new InvalidOperationException(ResHelper.GetString("Err.CannotSetReadonlyFallbackProperty", _propertyName, _originalTypeName));
            }
            _owner.SetPropertyValue(_propertyName, value);
		}
	}
}
