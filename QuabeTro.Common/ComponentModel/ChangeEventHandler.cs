namespace QuabeTro.ComponentModel
{
	/// <summary>
	/// Handles InstanceChanging and InstanceChanged; sender is the object that actually changed.
	/// </summary>
	public delegate void ChangeEventHandler(object sender, ChangeEventArgs e);
}
