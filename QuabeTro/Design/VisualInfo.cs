/*
 * Holds a type's display name, description and its small and large images. A null string becomes
 * an empty string, and a null image becomes a default image.
 */
using DImage = System.Drawing.Image;
using DBitmap = System.Drawing.Bitmap;
using DSize = System.Drawing.Size;

namespace QuabeTro.Design
{
	/// <summary>
	/// Represents the visual information about a type.
	/// </summary>
	public class VisualInfo
	{
		#region Ctors

		/// <summary>
		/// Forwards every value as null to the four-argument constructor, so all the defaults
		/// apply.
		/// </summary>
		public VisualInfo() : this(null, null)
		{
		}

		public VisualInfo(string name) : this(name, null)
		{
		}

		public VisualInfo(string name, string description) : this(name, description, null)
		{
		}

		public VisualInfo(string name, string description, DImage smallImage) : this(name, description, smallImage, null)
		{
		}

		/// <summary>
		/// The small image falls back to Context.DefaultSmallTypeImage. Without a large image, the
		/// small image, possibly the default one, is stretched to 32x32 rather than loading the
		/// default large image that the LargeImage setter uses.
		/// </summary>
		public VisualInfo(string name, string description, DImage smallImage, DImage largeImage)
		{
			_name = ValidationHelper.EnsureNonNullString(name);
			_description = ValidationHelper.EnsureNonNullString(description);
			_smallImage = smallImage;
			if (_smallImage == null)
			{
				_smallImage = Context.DefaultSmallTypeImage;
			}
			_largeImage = largeImage;
			if (_largeImage == null)
			{
				DBitmap bmp = new DBitmap(_smallImage, new DSize(32, 32));
				_largeImage = bmp;
			}
		}

		#endregion

		#region Properties

		string _name;
		public virtual string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = ValidationHelper.EnsureNonNullString(value);
			}
		}

		string _description;
		public virtual string Description
		{
			get
			{
				return	_description;
			}
			set
			{
				_description = ValidationHelper.EnsureNonNullString(value);
			}
		}

		DImage _smallImage;
		public virtual DImage SmallImage
		{
			get
			{
				return _smallImage;
			}
			set
			{
				// Assigning null restores the default image instead of storing null, so the getter
				// never returns null.
				_smallImage = (value == null) ? Context.DefaultSmallTypeImage : value;
			}
		}

		DImage _largeImage;
		public virtual DImage LargeImage
		{
			get
			{
				return _largeImage;
			}
			set
			{
				_largeImage = (value == null) ? Context.DefaultLargeTypeImage : value;
			}
		}
		#endregion
	}
}
