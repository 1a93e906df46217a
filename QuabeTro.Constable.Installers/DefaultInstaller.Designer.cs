namespace QuabeTro.Constable.Installers
{
	[System.ComponentModel.RunInstaller(true)]
	[Microsoft.VisualBasic.CompilerServices.OptionText()]
	public partial class DefaultInstaller
	{

		//Installer overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		//Required by the Component Designer
		private System.ComponentModel.IContainer components = null;

		//NOTE: The following procedure is required by the Component Designer
		//It can be modified using the Component Designer.  
		//Do not modify it using the code editor.
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
	}
}
