using System.Windows.Forms;

using QuabeTro.Constable.Design.Forms;

namespace QuabeTro.Constable.Design
{
  /// <summary>
  /// Provides an application context for the Constable policy designer standalone application.
  /// </summary>
  public sealed class PolicyDesignApplicationContext : ApplicationContext
  {
    public PolicyDesignApplicationContext()
    {
      // The splash screen starts before the main form is built, so it is visible while the
      // designer loads.
      SplashForm.Start();

      PolicyDesignForm form = new PolicyDesignForm();
      // Shown without being set as MainForm, so closing it does not end this context by itself.
      form.Show();
    }
  }
}
