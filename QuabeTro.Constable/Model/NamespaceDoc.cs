namespace QuabeTro.Constable.Model
{
	/// <summary>
	/// <para>The objects a policy is made of: roles, states, actions, properties, rules and their collections.</para>
	/// </summary>
	internal sealed class NamespaceDoc
	{
		/// <summary>
		/// Documentation holder only; the private constructor keeps it from being instantiated.
		/// </summary>
		private NamespaceDoc() {}
	}
}
