/*
 * Extends DesignerVerb so that a verb also carries the instance it acts on and, optionally, the
 * selected child objects. The two shorter constructors pass StandardCommands.VerbFirst as the
 * command ID to the full constructor.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace QuabeTro.Design
{
	/// <summary>
	/// Designer verb to manage instances.
	/// </summary>
	public sealed class InstanceDesignerVerb : DesignerVerb
	{
		#region Ctor

		/// <summary>
		/// Constructor.
		/// </summary>
		public InstanceDesignerVerb(string text, EventHandler handler,
			object instance, ICollection selectedChildren) : this(text, handler,
			StandardCommands.VerbFirst, instance, selectedChildren)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public InstanceDesignerVerb(string text, EventHandler handler,
			object instance) : this(text, handler,
			StandardCommands.VerbFirst, instance, null)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public InstanceDesignerVerb(string text, EventHandler handler,
			CommandID startCommandID, object instance, ICollection selectedChildren) : base(text, handler, startCommandID)
		{
			// The instance must not be null or ArgumentNullException is thrown, but
			// selectedChildren may be null, and the constructor that lacks it passes null.
			ValidationHelper.ValidateNotNullArgument(instance, "instance");
			_instance = instance;
			_selectedChildren = selectedChildren;
		}

		#endregion

		#region Public properties

		object _instance;
		public object Instance
		{
			get
			{
				return _instance;
			}
		}

		/// <summary>
		/// The collection reference is kept as given, so later changes to it show through this
		/// property.
		/// </summary>
		ICollection _selectedChildren;
		public ICollection SelectedChildren
		{
			get
			{
				return _selectedChildren;
			}
		}

		#endregion
	}
}
