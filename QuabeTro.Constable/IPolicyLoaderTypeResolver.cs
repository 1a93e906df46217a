namespace QuabeTro.Constable
{
	/// <summary>
	/// Lets a host create the objects of a policy file: CreateInstance first, which may return
	/// null, and CreateFallbackInstance when the saved type cannot be created.
	/// </summary>
	public interface IPolicyLoaderTypeResolver
	{
		object CreateInstance(IPolicyLoaderContext context);
		object CreateFallbackInstance(IPolicyLoaderContext context);
	}
}
