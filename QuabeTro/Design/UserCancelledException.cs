using System;
using System.Runtime.Serialization;

namespace QuabeTro.Design
{
	/// <summary>
	/// The user cancelled a prompt, which aborts the whole operation; it is traced, not shown.
	/// </summary>
	[Serializable]
	public class UserCancelledException : OperationCanceledException
	{
		public UserCancelledException()
		{
		}

		public UserCancelledException(string message) : base(message)
		{
		}

		public UserCancelledException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected UserCancelledException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
