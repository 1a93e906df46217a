/*
 * Designer for each Command that gets the host's IComponentChangeService in Initialize and
 * subscribes to its adding, added and changed events, then removes those handlers when disposed.
 * The Command property gives the designed component as a Command.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.VisualBasic.CompilerServices;

namespace QuabeTro.Windows.Forms.CommandManagement.Design
{
	public class CommandDesigner : ComponentDesigner
	{
		private IComponentChangeService _changeService;

		private Command Command
		{
			get
			{
				return (Command) Component;
			}
		}

		public CommandDesigner()
		{
		}

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// The service can be absent, so subscribing is conditional, and Dispose checks the
			// same field before unsubscribing.
			_changeService = (IComponentChangeService) GetService(typeof(IComponentChangeService));
			if ((_changeService != null))
			{
				_changeService.ComponentAdding += OnComponentAdding;
				_changeService.ComponentAdded += OnComponentAdded;
				_changeService.ComponentChanged += OnComponentChanged;
			}
		}

		private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
		}

		private void OnComponentAdding(object sender, ComponentEventArgs e)
		{
		}

		private void OnComponentAdded(object sender, ComponentEventArgs e)
		{
		}

		/// <summary>
		/// The service's event lists reference this designer until the handlers are removed, which
		/// happens only on an explicit dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing && (_changeService != null))
			{
				_changeService.ComponentAdding -= OnComponentAdding;
				_changeService.ComponentAdded -= OnComponentAdded;
				_changeService.ComponentChanged -= OnComponentChanged;
			}
		}
	}
}
