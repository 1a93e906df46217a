namespace QuabeTro.ComponentModel
{
	/// <summary>
	/// A stand-in object that shows other objects; a view refreshes it when one of them changes.
	/// Element 0 of ObservedPropertyChangeSenders is the object it stands for. Either may be null.
	/// </summary>
	public interface IChangeEventObserver
	{
		object[] ObservedPropertyChangeSenders { get; }
		object[] ObservedCollectionChangeSenders { get; }
	}
}
